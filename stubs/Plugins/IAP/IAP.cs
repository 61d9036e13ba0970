// Stand-in for the in-app billing plug-in. There is no store: product requests are answered with the products asked
// for, and purchases answer unpaid. Only `answerPaid`, reachable from the tests, makes purchases answer paid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IAPProduct {
	public string title;
}

public static class IAP {
	internal static bool answerPaid;

	public static void init(string key) {
		Debug.Log("IAP: init");
	}

	// This is the Android build (Google Play): the store answers for the Android SKUs.
	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler) {
		var products = new List<IAPProduct>();
		foreach (string sku in androidSkus ?? iosProductIdentifiers ?? new string[0])
			products.Add(new IAPProduct { title = sku });
		if (completionHandler != null) completionHandler(products);
	}

	public static void purchaseConsumableProduct(string productId, Action<bool> completionHandler) {
		Debug.Log("IAP: purchase " + productId + (answerPaid ? " paid" : " not paid"));
		if (completionHandler != null) completionHandler(answerPaid);
	}
}
