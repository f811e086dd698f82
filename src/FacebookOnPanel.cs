/*
 * Shows the Facebook status and a commander badge and keeps both current through identity events
 * it subscribes to only while enabled. Disconnecting swaps it for the "panel_facebook_off" prefab
 * and destroys it.
 */
using UnityEngine;

public class FacebookOnPanel : MonoBehaviour {
	
	public UILabel	statusLabel;
	public Transform	attachBadge;
	public GameObject	badgeTemplate;
	
	void Start () {
		statusLabel.text = string.Format("[ffB33F]status:[-] {0}", PlayerProfile.Identity.FacebookStatus);
		// The badge is built at start only when a Facebook user id is known; later identity
		// changes rebuild it.
		if (!string.IsNullOrEmpty(PlayerProfile.Identity.FacebookUserId)) {
			UpdateIdentity(PlayerProfile.Identity.FullName);
		}
	}
	
	void OnEnable() {
		PlayerProfile.Identity.FacebookStatusChange += UpdateFacebookStatus;
		PlayerProfile.Identity.PlayerIdentityChanged += UpdateIdentity;
	}
	
	void OnDisable() {
		PlayerProfile.Identity.FacebookStatusChange -= UpdateFacebookStatus;
		PlayerProfile.Identity.PlayerIdentityChanged -= UpdateIdentity;
	}
	
	void UpdateFacebookStatus(string newStatus) {
		statusLabel.text = string.Format("[ffB33F]status:[-] {0}", newStatus);
	}
	
	public void ReplaceWithFacebookOff() {
		GameObject panel = Instantiate(Resources.Load("panel_facebook_off")) as GameObject;
		if (panel != null) {
			panel.transform.parent        = transform.parent;
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localRotation = Quaternion.identity;
			panel.transform.localScale    = Vector3.one;
		}
		// This kills this panel and its children.
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// newName is unused because the new badge reads the identity itself in its Start. Existing
	/// children are destroyed first, so only the new badge remains once the frame ends.
	/// </summary>
	public void UpdateIdentity(string newName) {
		// Remove any existing badges.
		foreach (Transform child in attachBadge) {
			Destroy(child.gameObject);
		}
		
		GameObject badge = CommanderBadge.Create(badgeTemplate);
		if (badge != null) {
			badge.transform.parent        = attachBadge;
			badge.transform.localPosition = Vector3.zero;
			badge.transform.localScale    = Vector3.one;
			badge.transform.localRotation = Quaternion.identity;
		}

	}
}
