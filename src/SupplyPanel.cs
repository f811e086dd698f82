/*
 * Fills the supplies list on Start with one cell for each offer that has no unlock upgrade or
 * whose upgrade is unlocked at level 1. It handles credit purchases through purchase and store
 * purchases through AppStoreInterface events, which it hears only while enabled. Either kind of
 * success marks matching buttons, sends a delivery capsule through the scene's Orbiter and
 * refreshes every cell.
 */
using UnityEngine;

public class SupplyPanel : MonoBehaviour {
	[SerializeField] public OfferSupplyList offerList;
	[SerializeField] public Transform uiList;
	
	void Start()
	{
		PlayerHints.Instance.reportButDontUnlockHint("suppliesbutton");

		for(int i = 0; i < offerList.offers.Count; i++)
		{
			if(string.IsNullOrEmpty(offerList.offers[i].unlockUpgradeKey) || PlayerProfile.Profile.IsUpgradeUnlocked(offerList.offers[i].unlockUpgradeKey, 1))
			{
				// Offers that Create turns down return null and simply leave no row; Reposition
				// then lays out the rows once, after all have been added.
				SupplyCell.Create(offerList.offers[i], uiList, this);
			}
		}

		uiList.GetComponent<UIGrid>().Reposition();
	}
	
	public bool purchase(string item)
	{
		// Only a true result from the profile runs the success handling, and it runs before this
		// returns to the clicked button.
		bool purchased = PlayerProfile.Profile.PurchaseSupply(item);
		if(purchased)
		{
			purchaseSuccessful(item);
		}
		return purchased;
	}
	
	void OnEnable()
	{
		AppStoreInterface.onPurchaseSuccessful += purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed += purchaseFailed;
		AppStoreInterface.onPurchaseCancelled += purchaseCancelled;
	}
	
	void OnDisable()
	{
		AppStoreInterface.onPurchaseSuccessful -= purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed -= purchaseFailed;
		AppStoreInterface.onPurchaseCancelled -= purchaseCancelled;
	}

	private void purchaseSuccessful(string productIdentifier)
	{
		// Searches the whole scene, not just this panel's rows, so every active supply button with
		// a matching key is marked.
		UIButtonPurchaseSupply[] buttons = FindObjectsOfType(typeof(UIButtonPurchaseSupply)) as UIButtonPurchaseSupply[];
		foreach(UIButtonPurchaseSupply button in buttons)
		{
			button.purchaseSuccessful(productIdentifier);
		}

		OfferSupply offerSupply = PlayerProfile.Profile.Supplies.GetDefinition(productIdentifier);
		Orbiter orbiter = FindObjectOfType(typeof(Orbiter)) as Orbiter;
		if(orbiter != null && offerSupply != null)
		{
			// Store-bought supplies arrive in the offer's own capsule prefab; credit purchases use
			// the named care package capsule.
			if(offerSupply.source == OfferSupply.PURCHASE_SOURCE.IN_APP)
			{
				orbiter.ReceiveCreditPackageCapsule(offerSupply.deliveryCapsulePrefab, offerSupply.title);
			}
			else
			{
				orbiter.LaunchCarePackageCapsule("CarePackageCapsule", offerSupply.title);
			}
		}
		
		SupplyCell[] cells = FindObjectsOfType(typeof(SupplyCell)) as SupplyCell[];
		foreach(SupplyCell cell in cells)
		{
			cell.RefreshPurchaseableState();
		}
	}

	private void purchaseFailed(string error)
	{

	}

	private void purchaseCancelled(string error)
	{

	}
}
