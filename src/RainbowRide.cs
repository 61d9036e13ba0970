using UnityEngine;

/// <summary>
/// Deploy starts RainbowRideCoroutine on the owning vehicle for duration seconds.
/// </summary>
public class RainbowRide : Powerup
{
    public float duration;

    public override void Deploy()
    {
        vehicle.StartCoroutine("RainbowRideCoroutine", duration);
    }
}
