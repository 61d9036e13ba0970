// Stand-in for the PlayHaven SDK's manager (ads and purchase tracking; global namespace, as PurchaseHistory names it
// without a using). The ad service is not rebuilt: requests are written to the log. `instance` is the manager
// component in the scene, made on a new GameObject when there is none.
using PlayHaven;
using UnityEngine;

public class PlayHavenManager : MonoBehaviour {
	static PlayHavenManager mInstance;

	public bool OptOutStatus { get; set; }

	public static PlayHavenManager instance {
		get {
			if (mInstance == null) mInstance = (PlayHavenManager)Object.FindObjectOfType(typeof(PlayHavenManager));
			if (mInstance == null) mInstance = new GameObject("PlayHavenManager").AddComponent<PlayHavenManager>();
			return mInstance;
		}
	}

	public void OpenNotification() {
		Debug.Log("PlayHaven: open notification (opt-out " + OptOutStatus + ")");
	}

	public void ProductPurchaseTrackingRequest(Purchase purchase, PurchaseResolution resolution) {
		Debug.Log("PlayHaven: purchase tracking " + purchase.productIdentifier + " " + resolution);
	}
}
