/*
 * One row in the store dialog for a single supply offer. Create builds a cell only for a non-empty
 * key with a known definition, links it to its owner and parents it under the owner's grid. Start
 * fills the labels, or destroys the row when the offer is owned and not always available. It then
 * subscribes to the owner's balance event so RefreshPurchaseabilityState keeps the buy button in
 * step. Offers bought with credits go through the profile, and in-app offers go through the app
 * store interface.
 */
using UnityEngine;

public class InGameStoreSupplyCell : MonoBehaviour
{
	public UILabel titleLabel = null;
	public UILabel descriptionLabel = null;
	public UILabel costLabel = null;
	public UILabel quantityLabel = null;
	public UIButtonDelegate buyButton = null;
	
	protected InGameStoreDialog	owner = null;
	protected string supplyKey = null;
	protected OfferSupply offer = null;
	
	void Start()
	{
		offer = PlayerProfile.Profile.Supplies.GetDefinition( supplyKey );
		// One-time offers the player already owns are removed, and because of the return they also
		// skip the subscriptions below.
		if (offer != null && (offer.isAlwaysAvailable || !PlayerProfile.Profile.Supplies.IsOwned( supplyKey ))) {
			titleLabel.text = offer.title;
			descriptionLabel.text = offer.description;
			
			if (offer.source == OfferSupply.PURCHASE_SOURCE.VIRTUAL_CURRENCY) {
				costLabel.text = string.Format( "[ffB33F]{0} {1}[-]", offer.costViaVirtualCurrency, "C" );
			}
			else if (offer.source == OfferSupply.PURCHASE_SOURCE.IN_APP) {
				costLabel.text = string.Format( "[ffB33F]{0}[-]", "GOOGLE" );
			}
			
			RefreshPurchaseabilityState(PlayerProfile.Profile.VirtualCurrencyBalance);
		}
		else {
			Destroy(this.gameObject);
			return;
		}
		
		owner.CreditsAndSuppliesChangedEvent += new InGameStoreDialog.CreditsAndSuppliesChangedDelegate( (newBalance) => {
			RefreshPurchaseabilityState(newBalance);
		});
		
		buyButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( () => {
			OnBuyButton();
		});
	}
	
	void RefreshPurchaseabilityState(float creditsBalance)
	{
		if (offer==null) return; // this can happen if the start() method falls back to being destroyed
		UIImageButtonExt btn = buyButton.GetComponent<UIImageButtonExt>();
		if (offer.source == OfferSupply.PURCHASE_SOURCE.VIRTUAL_CURRENCY) {
			// A credit offer can be bought only when the balance covers its cost, so a cost of 50
			// with a balance of 49 disables the button.
			btn.EnabledState = creditsBalance >= offer.costViaVirtualCurrency;
		}
		else if (offer.source == OfferSupply.PURCHASE_SOURCE.IN_APP) {
			btn.EnabledState = AppStoreInterface.Instance.InAppPurchasesEnabled;
			
			// notify the player in-line if the link to the app store is down
			costLabel.text = string.Format( "[ffB33F]{0}[-]", btn.EnabledState ? "GOOGLE" : "NO LINK");
			costLabel.transform.localScale =  new Vector3(21, 21, 1);
		}
		// Shows how many of this offer the player already owns, refreshed on every balance or
		// supply change.
		quantityLabel.text = string.Format( "[ffB33F]- {0} -[-]", PlayerProfile.Profile.Supplies.QuantityOfOfferOwned(supplyKey) );
	}
	
	void OnBuyButton() 
	{
		if (offer.source == OfferSupply.PURCHASE_SOURCE.VIRTUAL_CURRENCY) {
			PlayerProfile.Profile.PurchaseSupply( supplyKey );
		}
		else if (offer.source == OfferSupply.PURCHASE_SOURCE.IN_APP) {
			// Checked again at click time, since the store link may have dropped after the button
			// was last refreshed.
			if ( AppStoreInterface.Instance.InAppPurchasesEnabled ) {
				AppStoreInterface.Instance.Purchase( supplyKey, "Armory" );
			} else {
				PlayerProfile.showInfoDialog("No Link", "The link to the store is down.  Please try again later!");
			}
		}
	}
	
	public static GameObject Create( InGameStoreDialog owner, GameObject template, string supplyKey )
	{
		GameObject cell = null;

		// Empty or unknown keys return null, so the dialog neither names nor counts them.
		if ( !string.IsNullOrEmpty( supplyKey ) && PlayerProfile.Profile.Supplies.GetDefinition( supplyKey ) != null ) {
			cell = GameObject.Instantiate( template ) as GameObject;
			if (cell != null){
				InGameStoreSupplyCell cellComponent = cell.GetComponent<InGameStoreSupplyCell>();
				if (cellComponent != null) {
					cellComponent.owner = owner;
					cellComponent.supplyKey = supplyKey;
				}
				
				// The local transform is reset under the grid so the dialog's Reposition can lay
				// the cell out.
				cell.transform.parent = owner.itemRoot.transform;
				cell.transform.localScale = Vector3.one;
				cell.transform.localRotation = Quaternion.identity;
				cell.transform.localPosition = Vector3.zero;
			}
		}
		
		return cell;
	}
}
