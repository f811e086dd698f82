/*
 * Stands in while Facebook is off. On start, or when the connect button asks, it places the
 * "panel_facebook_on" prefab under the same parent and destroys itself.
 */
using UnityEngine;

public class FacebookOffPanel : MonoBehaviour {

	void Start () {
		if (PlayerProfile.Identity.FacebookEnabled) {
			ReplaceWithFacebookOn();
		}

	}
	
	public void ReplaceWithFacebookOn() {
		GameObject panel = Instantiate(Resources.Load("panel_facebook_on")) as GameObject;
		if (panel != null) {
			panel.transform.parent        = transform.parent;
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localRotation = Quaternion.identity;
			panel.transform.localScale    = Vector3.one;
		}
		// This kills this panel and its children.
		Destroy(this.gameObject);
	}
}
