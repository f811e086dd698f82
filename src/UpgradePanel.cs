/*
 * Creates one UpgradeCell per offer on Start and buys upgrades for their buttons. After a
 * successful purchase it launches a care package capsule through the scene's Orbiter. It then
 * refreshes every upgrade cell in the scene, whether or not the purchase went through.
 */
using UnityEngine;

public class UpgradePanel : MonoBehaviour {
	public OfferList offerList;
	public Transform uiList;
	public string hintToReport;

	void Start()
	{
		// Only a null hintToReport skips the report.
		if(hintToReport != null)
		{
			PlayerHints.Instance.reportButDontUnlockHint(hintToReport);
		}

		for(int i = 0; i < offerList.offers.Count; i++)
		{
			UpgradeCell.Create(offerList.offers[i], uiList, this);
		}

		uiList.GetComponent<UIGrid>().Reposition();
	}

	public bool purchase(string item, int level)
	{
		bool purchased = PlayerProfile.Profile.PurchaseUpgrade(item, level);
		if(purchased)
		{
			Offer offer = PlayerProfile.Profile.Upgrades.GetOffer(item);
			Orbiter orbiter = FindObjectOfType(typeof(Orbiter)) as Orbiter;
			if(orbiter != null && offer != null)
			{
				orbiter.LaunchCarePackageCapsule("CarePackageCapsule", offer.title);
			}
		}

		// Cells keep the level they were built with; this refresh only changes their owned or
		// greyed state.
		UpgradeCell[] cells = FindObjectsOfType(typeof(UpgradeCell)) as UpgradeCell[];
		foreach(UpgradeCell cell in cells)
		{
			cell.RefreshPurchaseableState();
		}

		return purchased;
	}
}
