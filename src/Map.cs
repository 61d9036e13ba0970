/*
 * Switches every child renderer's material to the Custom/Map shader. On each update it feeds the
 * shader an anchor point at the parent's position, shifted by offset on all three axes. SetRadius
 * sets _Radius on the same materials.
 */
using System.Collections.Generic;
using UnityEngine;

public class Map : HKBehaviour
{
	float							offset;
	public Vector3					rotationOffset;
	public Vector3					positionOffset;

	public void						Start()
	{
		cachedTransform = transform;
	}
	
	void							Awake ()
	{
		Shader	shader = Shader.Find(@"Custom/Map");

		foreach (var renderer in GetComponentsInChildren<Renderer>())
		{
			// renderer.material gives each renderer its own material instance, so the shader
			// change does not touch shared materials.
			materials.Add(renderer.material);
		}

		materials.ForEach(m => m.shader = shader);
	}

	public void						SetRadius(float radius)
	{
		materials.ForEach(m => m.SetFloat(@"_Radius", radius));
	}
	
	public void						SetOffset(float offset)
	{
		this.offset = offset;
	}

	List<Material>					materials = new List<Material>();
	Transform						cachedTransform;

	protected override void			OnUpdate()
	{
		// An offset of 2 adds (2, 2, 2). This relies on cachedTransform having been set in Start.
		materials.ForEach(m => m.SetVector(@"_AnchorPoint", cachedTransform.parent.position + offset * Vector3.one));
	}
}
