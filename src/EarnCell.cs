/*
 * Builds one list cell per income offer from the "cell_earn_item" resource prefab. Create fills it
 * from the offer, then branches on the source: action offers get an info tab button, and in-app
 * offers take title, description and price from the store manifest and are wired to the earn panel
 * for purchase. Other sources get only their labels.
 */
using UnityEngine;

public class EarnCell : MonoBehaviour {

	private const string prefabName = "cell_earn_item";

	public UILabel 						titleLabel;
	public UILabel 						descriptionLabel;
	public UILabel 						costLabel;
	public UIButtonPurchaseCredits	purchaseButton;
	[System.NonSerialized]
	public OfferIncome.PURCHASE_SOURCE source;
	private string key;

	/// <summary>
	/// An owned key disables the button, labels it "CLAIMED" and greys both texts. An unowned
	/// in-app offer is disabled and labelled "NO LINK" when a store instance exists but in-app
	/// purchases are off.
	/// </summary>
	public void RefreshPurchaseableState() {
		bool isOwned = PlayerProfile.Profile.Credits.IsOwned(key);
		if (isOwned) {
			if (purchaseButton != null) {
				purchaseButton.GetComponent<UIImageButtonExt>().EnabledState = false;
				purchaseButton.GetComponentInChildren<UILabel>().text = "CLAIMED";
			}
			// Gray for bought items
			descriptionLabel.color = Color.grey;
			titleLabel.color = Color.grey;
		} 
		else {
			OfferIncome def = PlayerProfile.Profile.Credits.GetDefinition(key);
			if (def != null && def.source == OfferIncome.PURCHASE_SOURCE.IN_APP) {
				if (AppStoreInterface.Instance != null && !AppStoreInterface.Instance.InAppPurchasesEnabled) {
					purchaseButton.GetComponent<UIImageButtonExt>().EnabledState = false;
					purchaseButton.GetComponentInChildren<UILabel>().text = "NO LINK";
				}
			}
		}
	}

	public static GameObject Create(OfferIncome earnIncomeOffer, Transform parent, EarnPanel earnPanel) {

		GameObject go = Instantiate(Resources.Load(prefabName)) as GameObject;
		go.transform.parent        = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale    = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		
		EarnCell cell = go.GetComponent<EarnCell>();
		cell.titleLabel.text       = earnIncomeOffer.title;
		cell.descriptionLabel.text = earnIncomeOffer.description;
		cell.source                = earnIncomeOffer.source;
		
		cell.key = earnIncomeOffer.key;
		
		// The purchase component is replaced by a tab button that opens the offer's info panel
		// under the earn panel's parent, leaving the cell's button as an info link.
		if (cell.source == OfferIncome.PURCHASE_SOURCE.ACTION) {
			cell.costLabel.text = string.Empty;
			cell.purchaseButton.GetComponentInChildren<UILabel>().text = "INFO";
			UIPanelTabButton button = cell.purchaseButton.gameObject.AddComponent<UIPanelTabButton>();
			if (button != null) {
				button.attachPoint = earnPanel.transform.parent;
				button.panelName   = earnIncomeOffer.infoPanelPrefab;
			}
			cell.RefreshPurchaseableState();
			Destroy(cell.purchaseButton);
		}
		else if (cell.source == OfferIncome.PURCHASE_SOURCE.IN_APP) {
			// When the manifest is ready and purchases are on, an offer missing from it gets no
			// cell: the object is destroyed and null is returned. Store texts replace the offer's
			// only when non-empty, and a missing price shows "GOOGLE".
			if (AppStoreInterface.Instance.appStoreItemManifestAvailable && AppStoreInterface.Instance.InAppPurchasesEnabled) {
				AppStoreInterface.AppStoreItem item = null;
				if (AppStoreInterface.Instance.appStoreItems != null && 
				    AppStoreInterface.Instance.appStoreItems.TryGetValue(cell.key, out item)) {
					
					if (item != null && !string.IsNullOrEmpty(item.title)) {
						cell.titleLabel.text 		= item.title;
					}
					if (item != null && !string.IsNullOrEmpty(item.description)) {
						cell.descriptionLabel.text 	= item.description;
					}
					if (item != null && !string.IsNullOrEmpty(item.price)) {
						cell.costLabel.text 			= item.price;
					} else {
						cell.costLabel.text 		= "GOOGLE";
					}
				}
				else {
					Destroy(go);
					return null;
				}
			} else {
				cell.costLabel.text = "GOOGLE";
			}
			cell.purchaseButton.earnPanel = earnPanel;
			cell.purchaseButton.item = earnIncomeOffer.key;
			cell.RefreshPurchaseableState();
		}
		
		return go;
	}
}
