/*
 * Spins a propeller in proportion to its air vehicle's motion; if no vehicle is assigned, Start
 * finds one by walking up the parents.
 */
using UnityEngine;

public class Propeller : HKBehaviour {

    public AirVehicleController airVehicle;
    private Transform cachedTransform;
    private float distanceTraveled;
    private float wheelExtents;

    public void Start()
    {
        Transform parent = transform.parent;
        // Stops at the first ancestor that has an AirVehicleController. If there is none,
        // airVehicle stays null and OnUpdate does nothing.
        while (airVehicle == null&&parent != null)
        {
            AirVehicleController airV = parent.GetComponent<AirVehicleController>();
            if (airV)
            {
                airVehicle = airV;
            }
            else
            {
                parent = parent.parent;
            }
        }
        // Largest half-size of the rendered bounds, used as the radius in the spin rate.
        wheelExtents = renderer.bounds.extents.Largest();
        cachedTransform = transform;
    }

    protected override void OnUpdate()
    {

        if (airVehicle)
        {
            if (airVehicle.enabled)
            {
                distanceTraveled = airVehicle.DistanceTraveledLastFrame();
            }
            else
            {
                // While the vehicle is disabled, the propeller spins as if the vehicle covered
                // maxSpeed each frame.
                distanceTraveled = airVehicle.maxSpeed;
            }
            // Evaluated left to right as 2/wheelExtents*π*500/60. With extents 0.5 this is
            // 4*π*500/60 ≈ 104.7, so 0.2 travelled gives about 20.9, which is then scaled by
            // deltaTime below.
            distanceTraveled *= 2 / wheelExtents * Mathf.PI * Prefs.PROPELLER_RPM / 60;
            cachedTransform.RotateAround(cachedTransform.forward, -distanceTraveled * Time.deltaTime);
        }
    }
}
