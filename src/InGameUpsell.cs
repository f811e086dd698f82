using UnityEngine;
using System.Collections;

public class InGameUpsell: MonoBehaviour {
	[System.NonSerialized]
	public string titleText;
	[System.NonSerialized]
	public string descText;
	
	[System.NonSerialized]
	public string upgradeKey;
	[System.NonSerialized]
	public int upgradeLevel = 1;	// yes, I know levels start at 0 in the game
	
	public UILabel titleLabel;
	public UILabel descLabel;

	public UIButtonDelegate cancelButton;
	public UIButtonDelegate upgradeButton;
	
	public GameObject  ingameUpgradeTemplate;
	
	void Start() {
		titleLabel.text = titleText;
		descLabel.text = descText;
		
		// we need to be able to do everything while in the dialog
		Time.timeScale = 1.0f;
		
		// Start out by not yourself from the head down...
		StartCoroutine("makeVisible");
	}
	
	void OnEnable() {
		cancelButton.OnClickEvent += OnCancel;
		upgradeButton.OnClickEvent += OnUpgrade;
	}
	
	void OnDisable() {
		cancelButton.OnClickEvent -= OnCancel;
		upgradeButton.OnClickEvent -= OnUpgrade;
		
		Time.timeScale = 1.0f;
	}
	
	void OnCancel() {
		Destroy(gameObject);
	}
	
	void OnUpgrade() {
		Destroy(gameObject);
		
		InGameUpgrade.Create(ingameUpgradeTemplate, upgradeKey, upgradeLevel);
	}
	
    IEnumerator makeVisible() {
		
		// Don't show myself while there's another UI up
		while (HudInterface.Instance.IsAnyUIActive) {
			yield return new WaitForSeconds(1.0f);
		}

		transform.parent = HudInterface.Instance.uiAnchor;
		
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;	
		
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets) {
			widget.enabled = true;
		}
		
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders) {
			collider.enabled = true;
		}
		
		Time.timeScale = 0.0f;
	}

	static public GameObject Create(string upgradeKey, int upgradeLevel, string title, string desc) {
		
		// Only allow one of me
		if (GameObject.FindObjectOfType(typeof(InGameUpsell)) != null) {
			return null;
		}
			
		// If this upgrade is already unlocked, don't bother the player with an offer to upgrade.
		if (PlayerProfile.Profile.IsUpgradeUnlocked(upgradeKey, upgradeLevel)) { 
			return null;
		}
		
		GameObject go = Instantiate(HudInterface.Instance.ingameUpsellTemplate) as GameObject;
		go.GetComponent<InGameUpsell>().upgradeKey = upgradeKey;
		go.GetComponent<InGameUpsell>().upgradeLevel = upgradeLevel;
		go.GetComponent<InGameUpsell>().titleText = title;
		go.GetComponent<InGameUpsell>().descText = desc;
		
		// Start out by not yourself from the head down...	
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets) {
			widget.enabled = false;
		}
		
		Collider[] colliders = go.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders) {
			collider.enabled = false;
		}
		
		return go;
	}
}
