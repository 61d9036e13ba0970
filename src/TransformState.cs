/*
 * Holds a transform's world position, world rotation and local scale as a read-only value, built
 * either from explicit values or by reading a Transform; ToString prints the rotation as Euler
 * angles.
 */
using UnityEngine;

[System.Serializable]
public struct TransformState
{
	public readonly Vector3 position;
	public readonly Quaternion rotation;
	public readonly Vector3 scale;

	public TransformState(Vector3 position, Quaternion rotation, Vector3 scale) {
		this.position = position;
		this.rotation = rotation;
		this.scale = scale;
	}
	
	public TransformState(Transform transform) {
		position = transform.position;
		rotation = transform.rotation;
		scale = transform.localScale;
	}

	public override string ToString() {
		return "Position: " + position + " Rotation: " + rotation.eulerAngles + " Scale: " + scale;
	}
}
