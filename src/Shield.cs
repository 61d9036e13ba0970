using UnityEngine;

/// <summary>
/// A shield that marks its vehicle as shielded when deployed. Anything touching it other than the
/// owner's colliders spins out and destroys it. KillItem clears the vehicle's shield flag so the
/// flag never outlives the shield object.
/// </summary>
public class Shield : Powerup
{
    private Transform cachedTransform;
    public float rotationSpeed = 20;

    public void Start()
    {
        cachedTransform = transform;
    }
    public override void Deploy()
    {
        vehicle.setHasShield(true);
        vehicle.PlayShieldAudio();
    }

    public void OnTriggerEnter(Collider collider)
    {
        if (collider != carCollider && collider != this.vehicle.collider)
        {
            collider.BroadcastMessage("SpinOut", SendMessageOptions.DontRequireReceiver);
            KillItem();
        }
    }

    /// <summary>
    /// Each frame it faces along the vehicle's orientation and then spins by rotationSpeed degrees
    /// per second.
    /// </summary>
    protected override void OnUpdate()
    {
        cachedTransform.LookAt(cachedTransform.position + vehicle.transform.forward, vehicle.transform.up);
        cachedTransform.Rotate(cachedTransform.up, rotationSpeed * Time.deltaTime);
    }

    public override void KillItem()
    {
        vehicle.setHasShield(false);
        Destroy(gameObject);
    }
}
