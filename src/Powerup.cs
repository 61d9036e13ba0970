/*
 * Base for held and deployed items. holdItem records the owner vehicle and its collider and marks
 * the item held. Subclasses use that vehicle in Deploy, so holdItem must run first. KillItem
 * destroys the item.
 */
using UnityEngine;

public abstract class Powerup : HKBehaviour
{

    public int chanceOfPickup = 100;

    public float holdOffset = -1;

    public Vector3 deployOffset = Vector3.zero;

    public int weightBasedOnPosition = 1;

    public int uses = 0;

    public abstract void Deploy();
    protected Vehicle vehicle;

    protected Collider carCollider;

    protected bool isHeld = false;

    public virtual void KillItem()
    {
        Destroy(gameObject);
    }

    public virtual void holdItem(Vehicle vehicle, Collider car)
    {
        this.vehicle = vehicle;
        carCollider = car;
        isHeld = true;
    }

    /// <summary>
    /// The weight scales with race position: chanceOfPickup 100, position 3 and weight 1 give 103.
    /// </summary>
    public int GetChanceOfPickup(int position)
    {
        return chanceOfPickup + position * weightBasedOnPosition;
    }
}
