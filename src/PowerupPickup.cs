using UnityEngine;
using System.Collections;

/// <summary>
/// A pickup box that hides itself and disables its collider for respawnTime after a Player or
/// Computer Player touches it. It removes itself at start when player 0 has powerups turned off.
/// </summary>
public class PowerupPickup : MonoBehaviour {
    public float respawnTime;
    MeshRenderer meshRenderer;
    Collider myCollider;

    public void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        myCollider = GetComponent<Collider>();

        // Only player 0's setting is checked, and it is checked once at start.
        if (!PersistentData.Sing.players[0].powerupsEnabled)
            DestroyImmediate(gameObject);
    }

    public void OnTriggerEnter(Collider collider)
    {

        if (collider.CompareTag("Player") || (collider.CompareTag("Computer Player")))
        {
            StartCoroutine("Respawn");
        }
    }

    IEnumerator Respawn()
    {
        meshRenderer.enabled = false;
        // Disabling the collider stops repeat pickups until the box reappears.
        myCollider.enabled = false;
        yield return new WaitForSeconds(respawnTime);
        meshRenderer.enabled = true;
        myCollider.enabled = true;
    }
}
