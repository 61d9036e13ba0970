/*
 * Exposes an inspector-set wind force and direction; it applies no force itself.
 */
using UnityEngine;

public class WindObstacle : MonoBehaviour {

    public float windForce;
    public Vector3 windDirection;

    public float GetWindForce()
    {
        return windForce;
    }

    public Vector3 GetWindDirection()
    {
        return windDirection;
    }
}
