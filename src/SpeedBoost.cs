using UnityEngine;

/// <summary>
/// The boost coroutine runs on the vehicle, so it keeps going after this item destroys itself
/// immediately.
/// </summary>
public class SpeedBoost : Powerup {

    public float duration = 2;

    public override void Deploy()
    {
        vehicle.StartCoroutine("BoostCoroutine", duration);
        KillItem();
    }
}
