/*
 * Runs in the editor as well as in play mode. Bounds gives a box at the origin, sized by the
 * transform's scale, with its depth scaled to the map sprite's pixel proportions. CreateMesh
 * builds a half-transparent unit quad.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MapGuide : MonoBehaviour
{
	public Bounds Bounds
	{
		get
		{
			UIAtlas.Sprite	sprite = map.GetAtlasSprite();
			var	uv			= NGUIMath.ConvertToTexCoords(sprite.outer, map.mainTexture.width, map.mainTexture.height);
			// uv.height/uv.width times the texture's height/width equals the sprite's pixel
			// height/width; for example, a 200 by 100 pixel sprite halves the depth.
			return new Bounds(Vector3.zero, transform.localScale.ScaleBy(new Vector3(1, 1, uv.height / uv.width)).ScaleBy(1, 1, (float)map.mainTexture.height / map.mainTexture.width));
		}
	}

	public UISprite map;

	Mesh mesh;

	void CreateMesh()
	{
		// A unit quad on the XZ plane centred at the origin, with normals pointing up, UVs
		// spanning 0 to 1 and white vertices at half alpha.
		mesh = new Mesh
		{
			vertices = new[]
			{
				new Vector3(-.5f, 0, -.5f), 
				new Vector3(.5f, 0, -.5f), 
				new Vector3(-.5f, 0, .5f), 
				new Vector3(.5f, 0, .5f)
			},
			triangles = new[]
			{
				0, 2, 1, 
				2, 3, 1
			},
			normals = new[]
			{
				Vector3.up,
				Vector3.up,
				Vector3.up,
				Vector3.up
			},
			uv = new[]
			{
				new Vector2(0, 0), 
				new Vector2(1, 0), 
				new Vector2(0, 1), 
				new Vector2(1, 1)
			},
			colors = new[]
			{
				new Color(1, 1, 1, .5f), 
				new Color(1, 1, 1, .5f), 
				new Color(1, 1, 1, .5f), 
				new Color(1, 1, 1, .5f)
			}
		};
	}
}
