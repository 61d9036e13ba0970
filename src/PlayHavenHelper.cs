/*
 * On start, sets the sibling manager's opt-out status to true and opens notifications. It opens
 * them again whenever the app resumes from pause.
 */
using PlayHaven;
using UnityEngine;

public class PlayHavenHelper : MonoBehaviour
{
    public void Awake()
    {
    }

	public void Start() {
        var manager = GetComponent<PlayHavenManager>();
        manager.OptOutStatus = true;
        PlayHavenManager.instance.OpenNotification();
	}

    public void OnApplicationPause(bool pause)
    {
        if(!pause)
            PlayHavenManager.instance.OpenNotification();
    }
}
