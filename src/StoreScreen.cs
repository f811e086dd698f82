using UnityEngine;

public class StoreScreen : MonoBehaviour {
	
	public UILabel balanceLabel;
	public UIButtonDelegate offerButton;
	public string offerPanelName;
	public Transform panelAttachPoint;
	public GameObject corpsButton;
	public GameObject facilitiesButton;
	public GameObject restoreButton;
	
	public UIButtonDelegate restoreButtonDelegate;
	
	void Awake() {
		refreshBalance(PlayerProfile.Profile.VirtualCurrencyBalance);
		if (!PlayerProfile.Profile.IsTrophyUnlocked("unlockable")) {
			Destroy(offerButton.gameObject);
		}
		
		if(PlayerProfile.Profile.IS_GOLD()){
			Destroy(corpsButton);
			Destroy(facilitiesButton);
		}
		
		bool isPipeline = false;

		#if UNITY_ANDROID
			isPipeline = true;
		#endif
		
		#if UNITY_IPHONE
			isPipeline = true;
		#endif
		
		#if UNITY_WEBGL
			isPipeline = false;
		#endif
		#if !UNITY_WEBGL
		
		if(isPipeline){
			isPipeline = !sku.IS_SD;
		}
		
		#endif
		
		if(PlayerProfile.Profile.IS_GOLD() || isPipeline){
			Destroy( restoreButton);
		}
		
	}
	
	#region MONOBEHAVIORS
	public void refreshBalance(int newBalance) {
		balanceLabel.text = string.Format("Balance: [ffB33F]{0} {1}[-]", newBalance, "Credits");
	}
	
	void OnEnable() {
		AppStoreInterface.onPurchaseSuccessful += purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed += purchaseFailed;
		AppStoreInterface.onPurchaseCancelled += purchaseCancelled;

		PlayerProfile.Profile.VirtualCurrencyChanged += refreshBalance;
		offerButton.OnClickEvent += showOffers;
		
		if (restoreButtonDelegate != null) {
			restoreButtonDelegate.OnClickEvent +=delegate {

				AppStoreInterface.Instance.RestoreTransactions();

			};
		}
		
	}
	void OnDisable() {
		AppStoreInterface.onPurchaseSuccessful -= purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed -= purchaseFailed;
		AppStoreInterface.onPurchaseCancelled -= purchaseCancelled;
		PlayerProfile.Profile.VirtualCurrencyChanged -= refreshBalance;
		
		if (offerButton != null) {
			offerButton.OnClickEvent -= showOffers;
		}
	}
	#endregion
	 
	#region HELPER METHODS
	void showOffers() {
		foreach (Transform child in panelAttachPoint) {
			Destroy(child.gameObject);
		}
		GameObject panel = Instantiate(Resources.Load(offerPanelName)) as GameObject;
		if (panel != null) {
			panel.transform.parent        = panelAttachPoint;
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localRotation = Quaternion.identity;
			panel.transform.localScale    = Vector3.one;
		}

		PlugIns.Instance.showOfferWall();
	}
	#endregion
	
	#region DELEGATE METHODS
	void purchaseSuccessful(string productIdentifier) {
	}

	void purchaseFailed(string error) {
		balanceLabel.text = "Market Error";
	}

	void purchaseCancelled(string error) {
		balanceLabel.text = "Purchase Cancelled";
	}
	#endregion

}
