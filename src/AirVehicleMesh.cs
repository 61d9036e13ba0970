/*
 * Poses the air vehicle's mesh each fixed step. Pitch comes straight from the controller, yaw is
 * kept, and roll eases toward the negated turning angle clamped to ±90 degrees, so the mesh banks
 * into turns.
 */
using UnityEngine;

public class AirVehicleMesh : HKBehaviour
{
    public AirVehicleController vehicle;
    public float tiltSpeed = 1f;
    private Transform cachedTransform;

    public void Start()
    {
        cachedTransform = transform;
    }

    protected override void OnFixedUpdate()
    {
        cachedTransform.eulerAngles = new Vector3(vehicle.GetPitchingAngle(), cachedTransform.eulerAngles.y, Mathf.LerpAngle(cachedTransform.eulerAngles.z, Mathf.Clamp(-vehicle.GetTurningAngle(),-90,90), Time.deltaTime * tiltSpeed));
    }
}
