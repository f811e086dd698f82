/*
 * Modal store dialog that lists buyable supply and credit offers and shows the player's credit
 * balance. Create hides other dialogs, instantiates the HUD's store template and fills the
 * non-serialized fields before Start, which builds one cell per key under itemRoot. While enabled
 * the dialog freezes game time and listens to the profile's currency and supply events. It
 * re-broadcasts the balance through CreditsAndSuppliesChangedEvent so each cell can refresh its
 * buy button, and the back button either pushes the named follow-up dialog or destroys the store.
 */
using UnityEngine;
using System;
using System.IO;

public class InGameStoreDialog : MonoBehaviour
{
	public UIGrid itemRoot = null;
	public UILabel titleLabel = null;
	public UILabel creditsLabel = null;
	public UIButtonDelegate backButton = null;
	public GameObject supplyCellTemplate = null;
	public GameObject creditCellTemplate = null;
	
	[System.NonSerialized]
	public string storeName = null;
	
	[System.NonSerialized]
	public string[] supplyItemKeys = null;
	
	[System.NonSerialized]
	public string[] creditItemKeys = null;
	
	[System.NonSerialized]
	public string onCloseDialog = null; // can be routed to HudInterface.cs pushDialog()
	
	/// <summary>
	/// Cells subscribe to this event; the int balance from the profile is passed on as a float.
	/// </summary>
	public delegate void CreditsAndSuppliesChangedDelegate(float newBalance);
	public event CreditsAndSuppliesChangedDelegate CreditsAndSuppliesChangedEvent = null;
	
	void Start()
	{
		titleLabel.text = string.Format( "The Armory:\n[ffB33F]{0}[-]", storeName );
		// Fills the balance label and notifies the cells once, before any change event arrives.
		OnCreditsAndSuppliesChanged(PlayerProfile.Profile.VirtualCurrencyBalance);
		
		// clone supplies cells as needed
		int cellIndex = 0;
		// A null key list adds no cells.
		if (supplyItemKeys!=null) {
			foreach (string key in supplyItemKeys) {
				GameObject item = InGameStoreSupplyCell.Create( this, supplyCellTemplate, key );
				// The counter runs across both lists and advances only for cells that were
				// created, so three supply cells and two credit cells are named cell_1 to cell_5.
				if (item != null) item.name = string.Format("cell_{0}", ++cellIndex);
			}
		}
		
		// clone credits cells as needed
		if (creditItemKeys!=null) {
			foreach (string key in creditItemKeys) {
				GameObject item = InGameStoreCreditsCell.Create( this, creditCellTemplate, key );
				if (item != null) item.name = string.Format("cell_{0}", ++cellIndex);
			}
		}
		
		// Lays out the grid's new children.
		itemRoot.Reposition();
	}
	
	void OnEnable()
	{
		backButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( OnBack );
		// Game time stops while the store is open and resumes in OnDisable.
		Time.timeScale = 0;
		
		PlayerProfile.Profile.VirtualCurrencyChanged += new PlayerProfile.VirtualCurrency( OnCreditsAndSuppliesChanged );
		PlayerProfile.Profile.Supplies.SuppliesChanged += new Supplies.SuppliesChangedDelegate( OnSuppliesChanged );
	}
	
	void OnDisable()
	{
		backButton.OnClickEvent -= new UIButtonDelegate.OnClickDelegate( OnBack );
		Time.timeScale = 1;
		
		PlayerProfile.Profile.VirtualCurrencyChanged -= new PlayerProfile.VirtualCurrency( OnCreditsAndSuppliesChanged );
		PlayerProfile.Profile.Supplies.SuppliesChanged -= new Supplies.SuppliesChangedDelegate( OnSuppliesChanged );		
	}
	
	void OnBack()
	{
		// When a follow-up dialog is named, the HUD is asked to show it and this object is not
		// destroyed here.
		if (!string.IsNullOrEmpty(onCloseDialog)) {
			HudInterface.Instance.pushDialog( onCloseDialog );
		} else {
			GameObject.Destroy( this.gameObject );
		}
	}
	
	void OnSuppliesChanged(string key, int balance)
	{
		// A supply change carries no balance, so the current balance is read again and
		// re-broadcast to refresh the cells.
		OnCreditsAndSuppliesChanged(PlayerProfile.Profile.VirtualCurrencyBalance);
	}
	
	void OnCreditsAndSuppliesChanged(int newBalance)
	{
		creditsLabel.text = string.Format( "Balance: [ffB33F]{0} {1}[-]", newBalance, "Credits" );
		if (CreditsAndSuppliesChangedEvent != null) CreditsAndSuppliesChangedEvent( newBalance );
	}
	
	public static GameObject Create(string storeName, string[] supplyItemKeys, string[] creditItemKeys, string onCloseDialog)
	{
		GameObject dialog = null;

		HudInterface.Instance.hideAllDialogs();
		dialog = GameObject.Instantiate( HudInterface.Instance.inGameStoreTemplate ) as GameObject;
		if (dialog != null) {
			dialog.transform.parent = HudInterface.Instance.uiAnchor;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localScale = Vector3.zero;
			
			TweenScale.Begin( dialog, 0.3f, Vector3.one );
			
			// These fields are set after Instantiate but before the dialog's Start, which reads
			// them.
			dialog.GetComponent<InGameStoreDialog>().storeName = storeName;
			dialog.GetComponent<InGameStoreDialog>().supplyItemKeys = supplyItemKeys;
			dialog.GetComponent<InGameStoreDialog>().creditItemKeys = creditItemKeys;
			dialog.GetComponent<InGameStoreDialog>().onCloseDialog = onCloseDialog;
		}
		
		return dialog;
	}
}
