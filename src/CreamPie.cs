/*
 * A pie that spins out whatever it hits, spawns a particle and destroys itself. While held, it
 * reacts only to other Player-tagged colliders. Once thrown, it reacts to anything not tagged
 * Track, except the owner's collider.
 */
using UnityEngine;

public class CreamPie : Powerup
{
    public float throwVelocity;
    public GameObject particle;
    private Vector3 velocity;


    public void OnTriggerEnter(Collider collider)
    {
        if ((isHeld && collider.CompareTag("Player") 
            && collider != this.vehicle.collider) ||
            (!isHeld && !collider.CompareTag("Track") && collider != this.vehicle.collider))
        {
            collider.BroadcastMessage("SpinOut", SendMessageOptions.DontRequireReceiver);
            Instantiate(particle, transform.position, Quaternion.identity);
            KillItem();
        }
    }
    /// <summary>
    /// Saves the velocity and freezes the pie in the air without gravity; OnPlay restores both.
    /// </summary>
    protected override void OnPause(PauseController controller)
    {
        velocity = rigidbody.velocity;
        rigidbody.velocity = Vector3.zero;
        rigidbody.useGravity = false;
    }

    protected override void OnPlay(PauseController controller)
    {
        rigidbody.velocity = velocity;
        rigidbody.useGravity = true;
    }

    public override void Deploy()
    {
        isHeld = false;
        rigidbody.isKinematic = false;
        rigidbody.useGravity = true;
        // VelocityChange adds throwVelocity straight to the velocity, ignoring mass, along the
        // pie's forward direction.
        rigidbody.AddForce(transform.forward * throwVelocity, ForceMode.VelocityChange);
        vehicle.PlayCreamPieAudio();
        // Unparenting stops the pie from following the car after the throw.
        transform.parent = null;
    }
}
