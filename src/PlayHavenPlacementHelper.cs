/*
 * Requests PlayHaven placement content on Start, on enable, or both, as the flags choose. When
 * liteVersionOnly is set, it requests nothing.
 */
using UnityEngine;
using PlayHaven;

public class PlayHavenPlacementHelper : MonoBehaviour {
    public PlayHavenContentRequester contentRequester;
    public bool liteVersionOnly;
    public bool activateOnEnable;
    public bool activateOnStart;

    private void Start()
    {
        contentRequester = GetComponent<PlayHavenContentRequester>();
        if (!liteVersionOnly && activateOnStart)
            contentRequester.Request();
    }

    public void OnEnable()
    {
		// On the first enable this runs before Start, so it uses whatever contentRequester was
		// assigned in the inspector.
		if(!liteVersionOnly && activateOnEnable)
            contentRequester.Request();
    }
}
