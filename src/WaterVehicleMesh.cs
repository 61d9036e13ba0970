/*
 * Tilts the boat mesh toward the normal of the ground layer beneath its parent, and banks the
 * inner child with the controller's turning angle. It also keeps the particle transform at the
 * child's position.
 */
using UnityEngine;

public class WaterVehicleMesh : HKBehaviour
{

    public LayerMask groundLayer;
    public float rotationSpeed;

    public WaterVehicleController vehicleController;

    public Transform child;
    public Transform particles;

    RaycastHit hit;

    private Transform cachedTransform;

    public void Start()
    {
        cachedTransform = transform;
    }

    protected override void OnUpdate()
    {
        // On a miss within 5 units, tilt and bank stay as they were, but the particles still
        // follow.
        if (Physics.Raycast(transform.parent.position, Vector3.down, out hit, 5f, groundLayer))
        {
            cachedTransform.rotation = Quaternion.Slerp(
                cachedTransform.rotation,
                Quaternion.LookRotation(Vector3.Cross(cachedTransform.right, hit.normal), hit.normal),
                Time.deltaTime * rotationSpeed
            );

            cachedTransform.localEulerAngles = new Vector3(cachedTransform.localEulerAngles.x, cachedTransform.localEulerAngles.y, cachedTransform.localEulerAngles.z);
            child.localEulerAngles = new Vector3(child.localEulerAngles.x,
                                                child.localEulerAngles.y,
                                                Mathf.LerpAngle(child.localEulerAngles.z, -vehicleController.GetTurningAngle() * 0.5f, Time.deltaTime));
        }

        particles.position = child.position;
    }
}
