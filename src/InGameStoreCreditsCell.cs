/*
 * One credits offer in the in-game store, the twin of InGameStoreSupplyCell: it shows the offer
 * and buys it through the app store. An offer the player already owns gets no cell.
 */
using UnityEngine;

/// <summary>
/// Create clones a template under the dialog's item root and gives the clone its owner and credit
/// key. Start relies on both being set and destroys the cell when the key has no definition or is
/// already owned. While the cell lives, the buy button and cost text follow whether the app store
/// can take purchases, refreshed on each credits-and-supplies event from the owner. A click buys
/// through the app store, or shows a dialog when purchases are off.
/// </summary>
public class InGameStoreCreditsCell : MonoBehaviour
{
	public UILabel titleLabel = null;
	public UILabel descriptionLabel = null;
	public UILabel costLabel = null;
	public UIButtonDelegate buyButton = null;

	protected InGameStoreDialog owner = null;
	protected string creditKey = null;
	protected OfferIncome offer = null;

	void Start()
	{
		offer = PlayerProfile.Profile.Credits.GetDefinition( creditKey );
		// Create checks only that a definition exists, so ownership is first checked here.
		if (offer == null || PlayerProfile.Profile.Credits.IsOwned( creditKey )) {
			Destroy(this.gameObject);
			return;
		}
		titleLabel.text = offer.title;
		descriptionLabel.text = offer.description;
		RefreshPurchaseabilityState();

		owner.CreditsAndSuppliesChangedEvent += new InGameStoreDialog.CreditsAndSuppliesChangedDelegate( (newBalance) => {
			RefreshPurchaseabilityState();
		});

		buyButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( () => {
			OnBuyButton();
		});
	}

	void RefreshPurchaseabilityState()
	{
		UIImageButtonExt btn = buyButton.GetComponent<UIImageButtonExt>();
		// Both an app store instance and enabled in-app purchases are needed; OnBuyButton repeats
		// this test at click time.
		btn.EnabledState = AppStoreInterface.Instance != null && AppStoreInterface.Instance.InAppPurchasesEnabled;
		// notify the player in-line if the link to the app store is down
		costLabel.text = string.Format( "[ffB33F]{0}[-]", btn.EnabledState ? "GOOGLE" : "NO LINK");
	}

	void OnBuyButton()
	{
		if ( AppStoreInterface.Instance != null && AppStoreInterface.Instance.InAppPurchasesEnabled ) {
			AppStoreInterface.Instance.Purchase( creditKey, "Armory" );
		} else {
			PlayerProfile.showInfoDialog("No Link", "The link to the store is down.  Please try again later!");
		}
	}

	public static GameObject Create( InGameStoreDialog owner, GameObject template, string creditKey )
	{
		GameObject cell = null;

		// An empty key or unknown definition returns null without cloning, so callers must handle
		// null.
		if ( !string.IsNullOrEmpty( creditKey ) && PlayerProfile.Profile.Credits.GetDefinition( creditKey ) != null ) {
			cell = GameObject.Instantiate( template ) as GameObject;
			if (cell != null){
				InGameStoreCreditsCell cellComponent = cell.GetComponent<InGameStoreCreditsCell>();
				if (cellComponent != null) {
					cellComponent.owner = owner;
					cellComponent.creditKey = creditKey;
				}

				// A clone without the component is still parented, but its Start never runs with a
				// key.
				cell.transform.parent = owner.itemRoot.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localRotation = Quaternion.identity;
				cell.transform.localPosition = Vector3.zero;
			}
		}

		return cell;
	}
}
