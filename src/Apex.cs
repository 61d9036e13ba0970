using UnityEngine;

/// <summary>
/// Tracks progress through a corner. When a Player-tagged collider leaves the trigger, its movement
/// direction is compared with this apex's forward axis. A dot product of zero or more, including
/// moving exactly sideways, advances the vehicle's apex index. A negative one, such as reversing
/// back through, lowers it.
/// </summary>
public class Apex : MonoBehaviour {
    Vehicle vehicle;

    public void OnTriggerExit(Collider collider)
    {
        if (collider.CompareTag("Player"))
        {
            vehicle = collider.GetComponent<Vehicle>();
            if(Vector3.Dot(vehicle.GetMoveDirection().normalized,transform.forward) >= 0)
                vehicle.IncreaseApexIndex();
            else
                vehicle.DecreaseApexIndex();
        }
    }

}
