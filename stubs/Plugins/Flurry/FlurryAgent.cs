// Stand-in for the Flurry analytics agent: sessions (with the key they start with) and events are written to the log.
using UnityEngine;

public class FlurryAgent : MonoBehaviour {
	public void StartSession(string apiKey) {
		Debug.Log("Flurry: start session with key " + apiKey);
	}

	public void EndSession() {
		Debug.Log("Flurry: end session");
	}

	public void LogEvent(string eventId, bool timed) {
		Debug.Log("Flurry: event " + eventId);
	}
}
