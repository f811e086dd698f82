/*
 * On click, logs an event, turns Facebook on and replaces the linked off panel if one is set.
 */
using UnityEngine;

// Explicitly enables the FB API access.
public class UIButtonFacebookConnect : MonoBehaviour {

	public FacebookOffPanel panel;

	void OnClick() {
		PlugIns.Instance.LogBIEvent("Facebook.Enable");
		PlayerProfile.Identity.FacebookEnabled    = true;
		if (panel != null) {
			panel.ReplaceWithFacebookOn();
		}
	}
}
