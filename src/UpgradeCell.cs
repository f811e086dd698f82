/*
 * Builds one row of an upgrade list from a prefab in Resources. It chooses the level the row
 * sells, fills its title, description and cost, and points its purchase button at that level and
 * the owning UpgradePanel. Offers that generate sub offers always sell the next level above the
 * profile's unlocked level; all other offers sell level 1. RefreshPurchaseableState runs at the
 * end of Create and again from the panel after each purchase. It switches the row to an owned or
 * greyed state based on the profile.
 */
using UnityEngine;

public class UpgradeCell : MonoBehaviour {
	private const string prefabName = "cell_upgrade_item";
	[SerializeField] public UILabel titleLabel;
	[SerializeField] public UILabel descriptionLabel;
	[SerializeField] public UILabel costLabel;
	[SerializeField] public UIButtonPurchaseUpgrade purchaseButton;
	[System.NonSerialized] public Offer.PURCHASE_SOURCE source;

	/// <summary>
	/// Set only for rows priced in credits.
	/// </summary>
	private int trueCost;
	private int level;
	private string key;

	/// <summary>
	/// A row counts as owned once the unlocked level reaches its level. A row built for level 3
	/// shows OWNED after level 3 is bought, although a newly built row would now sell level 4.
	/// </summary>
	public void RefreshPurchaseableState()
	{
		bool isOwned = (PlayerProfile.Profile.Upgrades.UnlockedLevel(key) >= this.level);

		if(isOwned)
		{
			purchaseButton.GetComponent<UIImageButtonExt>().EnabledState = false;
			purchaseButton.GetComponentInChildren<UILabel>().text = "OWNED";
		}
		else
		{
			if(!PlayerProfile.Profile.PlayerCanPurchaseUpgrade(key, level))
			{
				purchaseButton.GetComponent<UIImageButtonExt>().EnabledState = false;
				purchaseButton.GetComponentInChildren<UILabel>().color = Color.grey;
				titleLabel.color = Color.grey;
				descriptionLabel.color = Color.grey;
				costLabel.color = Color.grey;

			}
		}
	}

	public static GameObject Create(Offer upgradeOffer, Transform parent, UpgradePanel upgradePanel)
	{
		string title = upgradeOffer.title;
		string description = upgradeOffer.description;

		int level = 1;
		
		if(upgradeOffer.generateSubOffers)
		{
			// With level 2 unlocked, the row sells level 3 and uses that level's translated title,
			// description and cost.
			level = PlayerProfile.Profile.Upgrades.UnlockedLevel(upgradeOffer.key) + 1;
		}
		
		if(upgradeOffer.generateSubOffers)
		{
			title = upgradeOffer.translatedTitle(level);
			description = upgradeOffer.translatedDescription(level);
		}
		
		GameObject go = Instantiate(Resources.Load(prefabName)) as GameObject;
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.transform.localRotation = Quaternion.identity;
		
		UpgradeCell cell = go.GetComponent<UpgradeCell>();
		
		cell.titleLabel.text = title;
		cell.descriptionLabel.text = description;
		cell.source = upgradeOffer.source;
		cell.key = upgradeOffer.key;
		cell.level = level;

		if(cell.source == Offer.PURCHASE_SOURCE.VIRTUAL_CURRENCY)
		{
			// The cost depends on the level, e.g. 1200 is shown as "1200 C".
			cell.trueCost = upgradeOffer.translatedCost(level);
			cell.costLabel.text = string.Format("{0} {1}", cell.trueCost, "C");
		}
		else if(cell.source == Offer.PURCHASE_SOURCE.IN_APP)
		{
			// Same store override as for supplies. Non-empty store fields replace the offer text,
			// and a key missing from loaded store data destroys the row and returns null.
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
		
		cell.purchaseButton.upgradePanel = upgradePanel;
		cell.purchaseButton.item = upgradeOffer.key;
		// Must match cell.level, so a click buys the level this row shows.
		cell.purchaseButton.level = level;
		
		cell.RefreshPurchaseableState();
		
		return go;
	}
}
