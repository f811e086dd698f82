/*
 * On click, tries to grant the income offer named by offerKey, and on success delivers its capsule
 * through the scene's Orbiter. It then opens the update through PlugIns and leaves the button
 * disabled with the label "CLAIMED".
 */
using UnityEngine;

public class UIButtonUpdateMe : MonoBehaviour {
	public string offerKey = "updateme80";
	
	void OnClick()
	{
		// Unlock the income for updating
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
		PlugIns.Instance.UpdateMe ();
		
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
