/*
 * Wraps a FlurryAgent component that this script adds in Start. It opens a session at start and on
 * resume, and ends it on pause or quit. Start must run before any other method here, because every
 * method uses the agent created there.
 */
using UnityEngine;

public class Flurry : MonoBehaviour
{
    public string androidFlurryKey;
    public string iphoneFlurryKey;
    public string ipadFlurryKey;
    private FlurryAgent flurryAgent;

    private void Start()
    {
        flurryAgent = gameObject.AddComponent<FlurryAgent>();
        flurryAgent.StartSession(androidFlurryKey);
    }

    private void StartSession()
    {
        flurryAgent.StartSession(androidFlurryKey);
    }

    public void LogEvent(string eventId)
    {
        // The second argument is always false for events logged here.
        flurryAgent.LogEvent(eventId, false);
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            flurryAgent.EndSession();
        }
        else
        {
            flurryAgent.StartSession(androidFlurryKey);
        }
    }

    public void OnApplicationQuit()
    {
        flurryAgent.EndSession();
    }

    public void EndSession()
    {
        flurryAgent.EndSession();
    }
}
