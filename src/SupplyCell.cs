/*
 * Builds one row of the supplies list from a prefab in Resources. It fills the row's labels from
 * an OfferSupply and, for store-sold items, from the app store's item data, then points its
 * purchase button back at the owning SupplyPanel. Create must run first, because
 * RefreshPurchaseableState reads the key that Create stores. The panel calls the refresh again on
 * every cell after a purchase, so owned counts and greying stay current.
 */
using UnityEngine;

public class SupplyCell : MonoBehaviour {
	private const string prefabName = "cell_supplies_item";
	[SerializeField] public UILabel titleLabel;
	[SerializeField] public UILabel descriptionLabel;
	[SerializeField] public UILabel costLabel;
	[SerializeField] public UILabel quantityLabel;
	[SerializeField] public UIButtonPurchaseSupply purchaseButton;
	/// <summary>
	/// Chooses which kind of cost text Create writes; it is not serialized, so only Create sets it.
	/// </summary>
	[System.NonSerialized] public OfferSupply.PURCHASE_SOURCE source;

	private string key;

	/// <summary>
	/// Writes the owned count, e.g. "- 3 -" when three are owned. It greys the row and disables the
	/// button when the profile refuses a purchase; nothing here re-enables the button or restores
	/// colours.
	/// </summary>
	public void RefreshPurchaseableState()
	{
		quantityLabel.text = string.Format("- {0} -", PlayerProfile.Profile.Supplies.QuantityOfOfferOwned(key));

		if(!PlayerProfile.Profile.PlayerCanPurchaseSupply(key))
		{
			purchaseButton.GetComponent<UIImageButtonExt>().EnabledState = false;
			purchaseButton.GetComponentInChildren<UILabel>().color = Color.grey;
			titleLabel.color = Color.grey;
			descriptionLabel.color = Color.grey;
			costLabel.color = Color.grey;
		}
	}

	/// <summary>
	/// Returns null, after destroying the new object, when store data is loaded and enabled but has
	/// no entry for the offer's key, so that offer gets no row.
	/// </summary>
	public static GameObject Create(OfferSupply supplyOffer, Transform parent, SupplyPanel supplyPanel)
	{
		GameObject go = Instantiate(Resources.Load(prefabName)) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;

		SupplyCell cell = go.GetComponent<SupplyCell>();

		cell.titleLabel.text = supplyOffer.title;
		cell.descriptionLabel.text = supplyOffer.description;
		cell.source = supplyOffer.source;
		cell.key = supplyOffer.key;
		
		if(cell.source == OfferSupply.PURCHASE_SOURCE.VIRTUAL_CURRENCY)
		{
			// A cost of 500 is shown as "500 C".
			cell.costLabel.text = string.Format("{0} {1}", supplyOffer.costViaVirtualCurrency, "C");
		}
		else if(cell.source == OfferSupply.PURCHASE_SOURCE.IN_APP)
		{
			// Store text replaces the offer's title, description or price one field at a time, and
			// only when that field is non-empty. With no manifest, or with purchases off, the
			// offer text stays and the cost shows the fixed store label.
			if(AppStoreInterface.Instance.appStoreItemManifestAvailable && AppStoreInterface.Instance.InAppPurchasesEnabled)
			{
				AppStoreInterface.AppStoreItem appStoreItem = null;
				if(AppStoreInterface.Instance.appStoreItems != null && AppStoreInterface.Instance.appStoreItems.TryGetValue(cell.key, out appStoreItem))
				{
					if(appStoreItem != null && !string.IsNullOrEmpty(appStoreItem.title))
					{
						cell.titleLabel.text = appStoreItem.title;
					}
					
					if(appStoreItem != null && !string.IsNullOrEmpty(appStoreItem.description))
					{
						cell.descriptionLabel.text = appStoreItem.description;
					}
					
					if(appStoreItem != null && !string.IsNullOrEmpty(appStoreItem.price))
					{
						cell.costLabel.text = appStoreItem.price;
					}
					else
					{
						cell.costLabel.text = "GOOGLE";	// Android
					}
				}
				else
				{
					Destroy(go);
					return null;
				}
			}
			else
			{
				cell.costLabel.text = "GOOGLE";	// Android
			}
		}

		cell.purchaseButton.supplyPanel = supplyPanel;
		cell.purchaseButton.item = supplyOffer.key;
		
		cell.RefreshPurchaseableState();
		
		return go;
	}
}
