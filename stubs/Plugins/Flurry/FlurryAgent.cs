// Stand-in for the Flurry analytics agent: sessions and events are written to the log, and the logged event ids
// are kept in Events.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class FlurryAgent : MonoBehaviour {
	readonly List<string> events = new List<string>();

	public ReadOnlyCollection<string> Events { get { return events.AsReadOnly(); } }

	public void StartSession(string apiKey) {
		Debug.Log("Flurry: start session");
	}

	public void EndSession() {
		Debug.Log("Flurry: end session");
	}

	public void LogEvent(string eventId, bool timed) {
		events.Add(eventId);
		Debug.Log("Flurry: event " + eventId);
	}
}
