using UnityEngine;
using System.Collections;

/// <summary>
/// Cones dropped behind the vehicle. They snap to the ground below and spin out whatever touches
/// them. For the first second after dropping, the owner's own collider is ignored.
/// </summary>
public class TrafficCones : Powerup
{

    public bool onLand;
    public LayerMask groundLayer;
    public Vector3 groundOffset;

    private RaycastHit hit;
    private bool dontSpinMeOut = true;

    public void OnTriggerEnter(Collider collider)
    {
        // While dontSpinMeOut is true, including the time the cones are held, only colliders other
        // than the owner's trigger; after the grace second, any collider does.
        if (!dontSpinMeOut || collider != this.vehicle.collider)
        {
            collider.BroadcastMessage("SpinOut", SendMessageOptions.DontRequireReceiver);
            KillItem();
        }

    }

    public override void Deploy()
    {
        transform.parent = null;

        transform.rotation = Quaternion.identity;

        // Casts straight down with no length limit against groundLayer only. If nothing is hit,
        // the cones stay where they were released.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, float.PositiveInfinity, groundLayer))
        {
            transform.position = hit.point + groundOffset;
        }

        vehicle.PlayTrafficConeAudio();
        StartCoroutine("TriggerWaitCoroutine");
    }

    public override void holdItem(Vehicle vehicle, Collider car)
    {
        this.vehicle = vehicle;
        carCollider = car;
        isHeld = true;
        // Zeroes the local rotation so the held cones line up with the vehicle they are attached
        // to.
        transform.localRotation = Quaternion.identity;
    }

    IEnumerator TriggerWaitCoroutine()
    {
        dontSpinMeOut = true;
        yield return new WaitForSeconds(1);
        dontSpinMeOut = false;
    }
}
