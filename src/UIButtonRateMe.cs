/*
 * On click, tries to grant the income offer named by offerKey through the credits profile. When
 * the grant succeeds, it delivers that offer's capsule through the scene's Orbiter. It then opens
 * the rating through PlugIns and leaves the button disabled with the label "CLAIMED".
 */
using UnityEngine;

public class UIButtonRateMe : MonoBehaviour {
	public string offerKey = "rateme120";
	
	void OnClick()
	{
		// Unlock the income for rating
		if(PlayerProfile.Profile.Credits.UnlockCredit(offerKey))
		{
			OfferIncome offerIncome = PlayerProfile.Profile.Credits.GetDefinition(offerKey);
			Orbiter orbiter = FindObjectOfType(typeof(Orbiter)) as Orbiter;
			if(orbiter != null && offerIncome != null)
			{
				orbiter.ReceiveCreditPackageCapsule(offerIncome.deliveryCapsulePrefab, offerIncome.title);
			}
		}

		// Runs whether or not the credit was granted.
		PlugIns.Instance.RateMe ();

		// Change the labels on the button since its a one time thank you
		UILabel label = GetComponentInChildren<UILabel>();
		if(label != null)
		{
			label.text = "CLAIMED";
		}
	
		UIImageButtonExt imageButton = GetComponent<UIImageButtonExt>();
		if(imageButton != null)
		{
			imageButton.EnabledState = false;
		}
	}
}
