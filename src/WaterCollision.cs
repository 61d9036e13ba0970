/*
 * Copies the mesh filter's current mesh into the mesh collider every frame, so collisions follow
 * changes to the mesh.
 */
using UnityEngine;

public class WaterCollision : HKBehaviour
{
    protected override void OnUpdate()
    {
        GetComponent<MeshCollider>().sharedMesh = GetComponent<MeshFilter>().mesh;
    }
}
