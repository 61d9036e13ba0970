/*
 * Holds an inspector-set grip value and returns it through GetGrip.
 */
using UnityEngine;

public class SlipperyObstacle : MonoBehaviour {

    public float grip;

    public float GetGrip()
    {
        return grip;
    }
}
