using UnityEngine;

/// <summary>
/// Slows every other racer for duration seconds, then destroys itself. The racers are those found
/// when Start ran, so vehicles created later are not affected.
/// </summary>
public class TreacleTime : Powerup
{
    public float duration;

    public Vehicle[] racers;

    void Start()
    {
        racers = (Vehicle[])FindObjectsOfType(typeof(Vehicle));
    }

    public override void Deploy()
    {
        foreach (Vehicle r in racers)
        {
            if (r != vehicle)
            {
                // Each racer runs SlowDown itself, so it continues after this item is destroyed.
                r.StartCoroutine("SlowDown", duration);
            }

        }
        KillItem();
    }
}
