// Stand-in for the PlayHaven SDK's content requester: asks for the content of a placement; the request is logged.
using UnityEngine;

namespace PlayHaven {
	public class PlayHavenContentRequester : MonoBehaviour {
		public string placement;

		public void Request() {
			Debug.Log("PlayHaven: content request for placement " + placement);
		}
	}
}
