/*
 * On click, logs an event, turns Facebook off and replaces the linked on panel if one is set.
 */
using UnityEngine;

public class UIButtonFacebookDisconnect : MonoBehaviour {
	public FacebookOnPanel panel;
	
	void OnClick() {
		PlugIns.Instance.LogBIEvent("Facebook.Disable");
		PlayerProfile.Identity.FacebookEnabled    = false;
		if (panel != null) {
			panel.ReplaceWithFacebookOff();
		}
	}
}
