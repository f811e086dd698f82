/*
 * Pop-up that shows what an upgrade costs, including the prerequisite offers in its bill of
 * materials, and buys them all when the player has enough credits. Create allows only one instance
 * and returns it unparented, with every widget and collider disabled. Start fills the grid and the
 * cost labels. The makeVisible coroutine then waits for other UI to close, attaches the pop-up to
 * the HUD anchor, re-enables it and pauses time. Asking for more credits or for info hides the
 * pop-up and restarts makeVisible, and every balance change recomputes creditDeficit and the
 * upgrade button state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameUpgrade: MonoBehaviour {
	[System.NonSerialized]
	public string	upgradeKey;
	[System.NonSerialized]
	public int		upgradeLevel = 1;	// yes, I know levels start at 0 in the game
	
	public UILabel titleLabel;

	public UIButtonDelegate cancelButton;
	public UIButtonDelegate upgradeButton;
	public UIButtonDelegate moreCreditsButton;
	/// <summary>
	/// Credits still missing for the whole bill of materials, clamped to zero; this is the amount
	/// handed to the credits pop-up.
	/// </summary>
	protected int		creditDeficit;
	protected int		totalCreditsRequired;
	public UIButtonDelegate infoButton;
	public UIImageButtonExt upgradeButtonExt;
	
	public UILabel	   creditsLabel;
	public UILabel	   costLabel;
	
	public UIGrid	   gridList;
	public GameObject  upgradeCellTemplate;
	
	public GameObject  inGameCreditsTemplate;
	
	void Start() {

		Offer main = PlayerProfile.Profile.Upgrades.GetOffer(upgradeKey);
		if (main != null) {
			titleLabel.text = main.translatedTitle(upgradeLevel);
		}
				
		List<Offer> billOfMaterials = new List<Offer>();
		PlayerProfile.Profile.Upgrades.GetBillOfMaterials(upgradeKey, ref billOfMaterials);
		
		totalCreditsRequired = 0;
		foreach (Offer offer in billOfMaterials) {
			// Each entry is priced at level 1, the same level at which OnUpgrade buys it.
			totalCreditsRequired += offer.translatedCost(1);
			
			GameObject go = InGameUpgradeCell.Create(upgradeCellTemplate, offer);
			go.transform.parent = gridList.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
		gridList.Reposition();

		costLabel.text = string.Format("{0}", totalCreditsRequired);
		creditsLabel.text = string.Format("{0}", PlayerProfile.Profile.VirtualCurrencyBalance);
		// Example: a total of 300 with a balance of 120 gives a deficit of 180 and a disabled
		// button; a balance of 500 gives -200, which is clamped to 0 and enables the button.
		creditDeficit = totalCreditsRequired - PlayerProfile.Profile.VirtualCurrencyBalance;
		if (creditDeficit < 0) creditDeficit = 0;
		upgradeButtonExt.EnabledState = creditDeficit == 0;

		// we need to be able to do everything while in the dialog
		Time.timeScale = 1.0f;
		
		// Start out by not yourself from the head down...
		StartCoroutine("makeVisible");
	}
	
	void OnEnable() {
		cancelButton.OnClickEvent += OnCancel;
		upgradeButton.OnClickEvent += OnUpgrade;
		
		// When in-app purchases are off, the button is removed and nulled, which makes OnDisable
		// skip unsubscribing from it.
		if (!AppStoreInterface.Instance.InAppPurchasesEnabled) {
			Destroy (moreCreditsButton.gameObject);
			moreCreditsButton = null;
		}
		
		if (moreCreditsButton != null) {
			moreCreditsButton.OnClickEvent += OnCredits;
		}
		infoButton.OnClickEvent += OnInfo;
		PlayerProfile.Profile.VirtualCurrencyChanged += OnVCBalanceChanged;
	}
	
	void OnDisable() {
		cancelButton.OnClickEvent -= OnCancel;
		upgradeButton.OnClickEvent -= OnUpgrade;
		if (moreCreditsButton != null)
			moreCreditsButton.OnClickEvent -= OnCredits;
		infoButton.OnClickEvent -= OnInfo;
		PlayerProfile.Profile.VirtualCurrencyChanged -= OnVCBalanceChanged;
		
		Time.timeScale = 1.0f;
	}
	
	void OnCancel() {
		Destroy(gameObject);
	}
	
	void OnCredits() {
		// The credits pop-up receives only the shortfall, so the offer it finds is sized to what
		// this upgrade still needs.
		InGameCredits.Create(inGameCreditsTemplate, creditDeficit);
		
		Hide();
	}
	
	void OnUpgrade() {
		List<Offer> billOfMaterials = new List<Offer>();
		// The list is fetched again from the profile rather than kept from Start, and every entry,
		// prerequisites included, is bought at level 1.
		PlayerProfile.Profile.Upgrades.GetBillOfMaterials(upgradeKey, ref billOfMaterials);
		
		foreach (Offer offer in billOfMaterials) {
			PlayerProfile.Profile.PurchaseUpgrade(offer.key, 1);
		}
		
		Destroy(gameObject);
	}
	
	void Hide() {
		// Detaching the pop-up from the anchor and disabling every widget and collider means it is
		// neither drawn nor clickable while it waits.
		transform.parent = null;
		
		UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets) {
			widget.enabled = false;
		}
		
		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders) {
			collider.enabled = false;
		}
		
		// WaitForSeconds in makeVisible counts scaled time, so time must be running for its wait
		// loop to advance.
		Time.timeScale = 1.0f;
		
		StartCoroutine("makeVisible");
	}
	
	void OnInfo() {
		Offer offer = PlayerProfile.Profile.Upgrades.GetOffer(upgradeKey);
		if (offer != null) {
			titleLabel.text = offer.translatedTitle(upgradeLevel);
			PlayerProfile.showInfoDialog(offer.translatedTitle(upgradeLevel), offer.translatedDescription(upgradeLevel) + "\n\n" + "Cost includes any necessary prerequisite offers");
		}
		
		Hide();

	}
	
	void OnVCBalanceChanged(int newBalance) {
		creditsLabel.text = string.Format("{0}", newBalance);
		creditDeficit = totalCreditsRequired - PlayerProfile.Profile.VirtualCurrencyBalance;
		if (creditDeficit < 0) creditDeficit = 0;
		upgradeButtonExt.EnabledState = creditDeficit == 0;
	}
	
    IEnumerator makeVisible() {
		
		// Don't show myself while there's another UI up
		while (HudInterface.Instance.IsAnyUIActive) {
			// Polls once a second; this only progresses while timeScale is above zero, which Start
			// and Hide ensure before starting the coroutine.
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
		upgradeButtonExt.EnabledState = creditDeficit == 0;

		Time.timeScale = 0.0f;
	}
	
	static public GameObject Create(GameObject template, string upgradeKey, int upgradeLevel) {
		
		// Only allow one of me
		if (GameObject.FindObjectOfType(typeof(InGameUpgrade)) != null) {
			return null;
		}
	
		GameObject go = Instantiate(template) as GameObject;
		go.GetComponent<InGameUpgrade>().upgradeKey = upgradeKey;
		go.GetComponent<InGameUpgrade>().upgradeLevel = upgradeLevel;

		// Start out by not yourself from the head down...	
		UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
		// Everything starts hidden and unclickable; makeVisible attaches the object and turns
		// these back on once no other UI is active.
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
