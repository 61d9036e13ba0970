/*
 * Tilts the vehicle's mesh to match the ground beneath it, using a downward ray cast each fixed
 * step.
 */
using UnityEngine;

public class LandVehicleMesh : HKBehaviour
{
    public LayerMask groundLayer;
    public float rotationSpeed;
    public Vehicle vehicle;
    private Transform cachedTransform;
    private RaycastHit hit;

    public void Start()
    {
        cachedTransform = transform;
    }

    protected override void OnFixedUpdate()
    {
        // The ray reaches 5 units straight down and tests groundLayer only; with no hit, the mesh
        // keeps its last tilt.
        if (Physics.Raycast(cachedTransform.position, Vector3.down, out hit, 5f, groundLayer))
        {
            // The target rotation has up along the surface normal and forward as right × normal,
            // which lies in the surface and keeps the current right axis.
            cachedTransform.rotation = Quaternion.Slerp(cachedTransform.rotation,
                Quaternion.LookRotation(Vector3.Cross(cachedTransform.right, hit.normal), hit.normal),
                Time.deltaTime * rotationSpeed);
            // Zeroes local yaw so the mesh only pitches and rolls, leaving heading to the parent.
            cachedTransform.localEulerAngles = new Vector3(cachedTransform.localEulerAngles.x, 0f, cachedTransform.localEulerAngles.z);
        }
    }
}
