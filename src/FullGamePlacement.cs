/*
 * Each time the object is enabled, caches the sibling PlayHavenContentRequester; it never requests
 * content itself.
 */
using UnityEngine;
using PlayHaven;

public class FullGamePlacement : MonoBehaviour
{
    public PlayHavenContentRequester contentRequester;

    public void OnEnable()
    {
        contentRequester = GetComponent<PlayHavenContentRequester>();
    }
}
