/*
 * Initialises the IAP plugin with a key string when the component starts.
 */
using UnityEngine;

public class InAppPurchase : MonoBehaviour {

	public string[] androidSkus;
	public string[] iosProductIdentifiers;

	void Start() {
		IAP.init("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
	}

}
