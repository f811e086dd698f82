/*
 * Fills a grid with earn cells for every non-secret offer from up to three lists, then lays the
 * grid out once. Purchases go through the store interface. While enabled, the panel relays the
 * store's outcome events to every purchase button in the scene, and a success also has the orbiter
 * receive the offer's delivery capsule.
 */
using UnityEngine;

public class EarnPanel : MonoBehaviour {
	
	public OfferIncomeList	offerList;
	
	public OfferIncomeList offerListIOS;
	public OfferIncomeList offerListAndroid;
	
	public Transform	uiList;
	
	// Use this for initialization
	void Start () {
		
		// The iOS list is used only in an SD, non-gold build, and the Android list whenever it is
		// assigned. The main list is always read, so offerList must be set. Offers that
		// EarnCell.Create rejects simply add no cell.
		if(offerListIOS != null && !sku.IS_GOLD && sku.IS_SD){
			for (int i = 0; i < offerListIOS.offers.Count; i++) {
				if (!offerListIOS.offers[i].isSecret) {
					EarnCell.Create(offerListIOS.offers[i], uiList, this);
				}
			}
		}
		if (offerListAndroid != null) {
			for (int i = 0; i < offerListAndroid.offers.Count; i++) {
				if (!offerListAndroid.offers[i].isSecret) {
					EarnCell.Create(offerListAndroid.offers[i], uiList, this);
				}
			}
		}
		
		for (int i = 0; i < offerList.offers.Count; i++) {
			if (!offerList.offers[i].isSecret) {
				EarnCell.Create(offerList.offers[i], uiList, this);
			}
		}
		uiList.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Always returns true, because the outcome arrives later through the store events.
	/// </summary>
	public bool purchase(string item) {
		AppStoreInterface.Instance.Purchase (item, "EarnPanel");
		return true;
	}


	
	#region MONOBEHAVIORS
	void OnEnable() {
		AppStoreInterface.onPurchaseSuccessful += purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed += purchaseFailed;
		AppStoreInterface.onPurchaseCancelled += purchaseCancelled;
		
	}
	void OnDisable() {
		AppStoreInterface.onPurchaseSuccessful -= purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed -= purchaseFailed;
		AppStoreInterface.onPurchaseCancelled -= purchaseCancelled;
		
	}
	#endregion
	
	#region DELEGATE METHODS
	void purchaseSuccessful(string productIdentifier) {
		// Find the purchase button and have it show its success state.
		UIButtonPurchaseCredits[] buttons = FindObjectsOfType(typeof(UIButtonPurchaseCredits)) as UIButtonPurchaseCredits[];
		foreach (UIButtonPurchaseCredits button in buttons) {
			button.purchaseSuccessful(productIdentifier);
		}

		OfferIncome def = PlayerProfile.Profile.Credits.GetDefinition(productIdentifier);

		Orbiter orbiter = FindObjectOfType(typeof(Orbiter)) as Orbiter;
		if (orbiter != null && def != null) {
			orbiter.ReceiveCreditPackageCapsule(def.deliveryCapsulePrefab, def.title);
		}
	}

	/// <summary>
	/// A failure is treated like a cancel, so every button receives the error text.
	/// </summary>
	void purchaseFailed(string error) {
		purchaseCancelled(error);
	}

	void purchaseCancelled(string error) {
		UIButtonPurchaseCredits[] buttons = FindObjectsOfType(typeof(UIButtonPurchaseCredits)) as UIButtonPurchaseCredits[];
		foreach (UIButtonPurchaseCredits button in buttons) {
			button.purchaseNotMade(error);
		}
	}
	#endregion

}
