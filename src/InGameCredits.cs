/*
 * Pop-up that pauses the game and offers a store purchase sized to a given credit shortfall.
 * Create instantiates the template under the HUD anchor and sets creditsNeeded, which Start then
 * uses to look up an offer; if no offer matches, the pop-up removes itself. While enabled it keeps
 * the balance label in step with the profile and listens to the store's purchase events. It closes
 * on success or on the cancel button, shows a queued toast on failure and stays open on
 * cancellation. Disabling it unsubscribes and sets the time scale back to 1.
 */
using UnityEngine;

public class InGameCredits: MonoBehaviour {
	[System.NonSerialized]
	public int		creditsNeeded;
	public UIButtonDelegate moreCreditsButton;
	public UIButtonDelegate cancelButton;
	
	public UILabel	   creditsLabel;
	
	public UILabel	   offerTitleLabel;
	public UILabel	   offerDescLabel;
	
	protected OfferIncome offerIncome;
	
	void Start() {
		offerIncome = PlayerProfile.Profile.Credits.FindOfferForCredits (creditsNeeded);
		if (offerIncome != null) {
			offerTitleLabel.text = offerIncome.title;
			offerDescLabel.text = offerIncome.description;
		} else {
			// Destroy is deferred to the end of the frame, so the label and time scale lines below
			// still run first.
			Destroy(gameObject);
		}

		creditsLabel.text = string.Format("{0}", PlayerProfile.Profile.VirtualCurrencyBalance);
		
		Time.timeScale = 0.0f;
	}

	void OnEnable() {
		moreCreditsButton.OnClickEvent += OnCredits;
		PlayerProfile.Profile.VirtualCurrencyChanged += OnVCBalanceChanged;
		
		AppStoreInterface.onPurchaseSuccessful += purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed += purchaseFailed;
		AppStoreInterface.onPurchaseCancelled += purchaseCancelled;
		
		cancelButton.OnClickEvent += delegate {
			Destroy(gameObject);
		};
	}
	
	void OnDisable() {
		moreCreditsButton.OnClickEvent -= OnCredits;
		PlayerProfile.Profile.VirtualCurrencyChanged -= OnVCBalanceChanged;
		
		AppStoreInterface.onPurchaseSuccessful -= purchaseSuccessful;
		AppStoreInterface.onPurchaseFailed -= purchaseFailed;
		AppStoreInterface.onPurchaseCancelled -= purchaseCancelled;
		
		Time.timeScale = 1.0f;
	}
	
	void OnCancel() {
		Destroy(gameObject);
	}
	
	void OnCredits() {
		if (offerIncome != null) {
			AppStoreInterface.Instance.Purchase(offerIncome.key, "InGameCredits");
		}
	}
	
	void OnVCBalanceChanged(int newBalance) {
		creditsLabel.text = string.Format("{0}", newBalance);
	}
	
	static public GameObject Create(GameObject template, int creditsNeeded) {
		GameObject go = Instantiate(template) as GameObject;
		// Set right after Instantiate and before Start runs, so Start sees this value when it
		// picks the offer.
		go.GetComponent<InGameCredits>().creditsNeeded = creditsNeeded;
		go.transform.parent = HudInterface.Instance.uiAnchor;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		
		return go;
	}

	private void purchaseSuccessful(string productIdentifier) {
		Destroy(gameObject);
	}
	
	private void purchaseFailed(string error) {
		PlayerProfile.showToastQueued("Error", "Market Error", "You made a purchase attempt that failed", 1, 8.0f);
	}

	private void purchaseCancelled(string error) {
		// User cancelled.
	}
}
