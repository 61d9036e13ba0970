/*
 * Activates every listed object, then destroys its own GameObject, so it fires once.
 */
using UnityEngine;

public class TurnOnMenu : MonoBehaviour
{
    public GameObject[] objectsToTurnOn;

    public void TurnOn()
    {
        foreach(GameObject g in objectsToTurnOn)
        {
            g.SetActive(true);
        }
        Destroy(gameObject);
    }
}
