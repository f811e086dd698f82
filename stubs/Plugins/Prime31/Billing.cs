// Plain stand-in for Prime31's Google Play billing plug-in (a store that can't be reached here):
// billing reports itself supported, and every purchase is cancelled, so nothing is ever paid for;
// restoring restores nothing. The native side's answers arrive through IABAndroidManager, as the
// plug-in's Java side would send them, a purchase's answer on the next frame. Own code, written
// from the game's calls.
using System;
using UnityEngine;

public static class IABAndroid
{
	public static void init(string publicKey) { IABAndroidManager.billingSupported(true); }

	public static void purchaseProduct(string productId)
	{
		new GameObject("IABAndroidAnswer").AddComponent<IABAndroidAnswer>().productId = productId;
	}

	public static void restoreTransactions() { }

	public static void stopBillingService() { }
}

public static class IABAndroidManager
{
	public static event Action<bool> billingSupportedEvent;
	public static event Action<string, string> purchaseSucceededEvent;
	public static event Action<string, string> purchaseCancelledEvent;
	public static event Action<string, string> purchaseRefundedEvent;
	public static event Action<string, string> purchaseFailedEvent;

	internal static void billingSupported(bool supported)
	{
		if (billingSupportedEvent != null) billingSupportedEvent(supported);
	}

	internal static void purchaseCancelled(string productId)
	{
		if (purchaseCancelledEvent != null) purchaseCancelledEvent(productId, "");
	}
}

public class IABAndroidAnswer : MonoBehaviour
{
	public string productId;

	void Update()
	{
		IABAndroidManager.purchaseCancelled(productId);
		Destroy(gameObject);
	}
}
