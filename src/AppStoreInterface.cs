/*
 * Wraps Android in-app billing. Start initialises the billing plugin, and the plugin's
 * billingSupportedEvent later decides whether purchases are allowed. Purchase logs the request and
 * forwards it to the plugin. The plugin's result callbacks are logged and passed on through the
 * static events. The object survives scene loads, and it finds itself through the Instance lookup
 * by object name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AppStoreInterface : MonoBehaviour
{
	public delegate void StoreErrorEventHandler(string error);
	public delegate void ProductPurchasedEventHandler(string productIdentifier);
	/// <summary>
	/// Static events keep listeners independent of scene objects. Each handler below checks for
	/// null because an event with no subscribers is null.
	/// </summary>
	public static event StoreErrorEventHandler onPurchaseFailed;
	public static event StoreErrorEventHandler onPurchaseCancelled;
	public static event ProductPurchasedEventHandler onPurchaseSuccessful;
	public class AppStoreItem
	{
		public string key;
		public string title;
		public string description;
		public string price;
	}
	public const string STORE_NAME = "GOOGLE";
	public const bool includeRateMeReward = true;
	bool inAppPurchasesEnabled;
	public Dictionary<string, AppStoreItem> appStoreItems;
	public bool appStoreItemManifestAvailable;

	static private AppStoreInterface instance = null;
	static public AppStoreInterface Instance {
		get {
			// The scene search runs only while nothing is cached. It returns null if no object
			// named AppStoreHandler exists.
			if (instance == null) {
				GameObject go;
				go = GameObject.Find ("AppStoreHandler");
				if (go != null) {
					instance = go.GetComponent (typeof(AppStoreInterface)) as AppStoreInterface;
				}
			}
                
			return instance;
		}
	}
	    #region Public Properties
	    public bool InAppPurchasesEnabled {
		get{ return this.inAppPurchasesEnabled; }
	}
	    #endregion
    
    
	    #region Public Methods
	public void Purchase (string productIdentifier, string source)
	{
		PlugIns.Instance.LogBIEvent("Store.PurchaseRequest",
		                            "product", productIdentifier,
		                            "source", source);
		
		// Until billingSupportedEvent reports support, every purchase fails at once. In that case
		// onPurchaseFailed listeners receive the text "Store Not Enabled" in place of a product
		// identifier.
		if (!inAppPurchasesEnabled)
		{
			purchaseFailed("Store Not Enabled", null);
			return;
		}
		
		IABAndroid.purchaseProduct (productIdentifier);
	}

	public void Start ()
	{
		this.appStoreItems = new Dictionary<string, AppStoreItem>();
		
		// start the billing service
		const string base64EncodedPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		// Initialisation only starts the connection. Whether billing works arrives later through
		// billingSupportedEvent, which sets inAppPurchasesEnabled.
		IABAndroid.init( base64EncodedPublicKey );
	}
	    #endregion


	void Awake ()
	{
		GameObject.DontDestroyOnLoad (this.gameObject);
		
	}
    
	    #region MonoBehaviour Methods
	/// <summary>
	/// The handlers are attached while enabled and removed in OnDisable, so a disabled or destroyed
	/// store object gets no plugin callbacks.
	/// </summary>
	void OnEnable ()
	{	
		IABAndroidManager.billingSupportedEvent += billingSupportedEvent;
		IABAndroidManager.purchaseSucceededEvent += purchaseSuccessful;
		IABAndroidManager.purchaseCancelledEvent += purchaseCancelled;
		IABAndroidManager.purchaseRefundedEvent += purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent += purchaseFailed;
	}
	
	void OnDisable ()
	{
		// Remove all event handlers
		IABAndroidManager.billingSupportedEvent -= billingSupportedEvent;
		IABAndroidManager.purchaseSucceededEvent -= purchaseSuccessful;
		IABAndroidManager.purchaseCancelledEvent -= purchaseCancelled;
		IABAndroidManager.purchaseRefundedEvent -= purchaseRefundedEvent;
		IABAndroidManager.purchaseFailedEvent -= purchaseFailed;
	}

	//This will be called when Android is finished with the billing service connection
	void billingSupportedEvent (bool isSupported)
	{
		this.inAppPurchasesEnabled = isSupported;
		
		PlugIns.Instance.LogBIEvent("Store.billingSupported",
		                            "result", (isSupported ? "true" : "false"));
	}
	
	void purchaseSuccessful (string productIdentifier, string developerPayload)
	{
		PlugIns.Instance.LogBIEvent("Store.PurchaseResult",
		                            "result", "success",
		                            "product", productIdentifier);
		
		// The purchase is recorded in the player profile before listeners are notified, so they
		// see the updated profile.
		bool hasFirstPurchaseBeenMade = PlayerProfile.Profile.AddInAppPurchase(productIdentifier);
		
        if (onPurchaseSuccessful != null)
        {
            onPurchaseSuccessful(productIdentifier);
        }
	}
    
	void purchaseFailed (string productIdentifier, string developerPayload)
	{
		PlugIns.Instance.LogBIEvent("Store.PurchaseResult",
		                            "result", "failed",
		                            "product", productIdentifier);
		
        if (onPurchaseFailed != null)
		{
            onPurchaseFailed(productIdentifier);
        }
	}
	
	void purchaseCancelled (string productIdentifier, string developerPayload)
	{
		PlugIns.Instance.LogBIEvent("Store.PurchaseResult",
		                            "result", "cancelled",
		                            "product", productIdentifier);
		
        if (onPurchaseCancelled != null)
        {
            onPurchaseCancelled(productIdentifier);
        }
	}

	void purchaseRefundedEvent (string productIdentifier, string developerPayload)
	{
		// Refunds are only logged: the profile is left unchanged and no event is raised.
		PlugIns.Instance.LogBIEvent("Store.PurchaseResult",
		                            "result", "refunded",
		                            "product", productIdentifier);
	}
	    #endregion
	void OnApplicationQuit ()
	{
		// The billing service is stopped on quit before the persistent object is destroyed.
		IABAndroid.stopBillingService ();
		GameObject.Destroy (gameObject);
	}

	public void RedeemOfferCurrency()
	{
		PlugIns plugIns = PlugIns.Instance;
		if(plugIns != null)
		{
			plugIns.RedeemOfferCurrency();
		}
	}
	
	public void RestoreTransactions()
	{
		IABAndroid.restoreTransactions();
	}
}
