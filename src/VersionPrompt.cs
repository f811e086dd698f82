/*
 * Dialog offering the player a market page for another edition. Create builds it under the given
 * transform unless the player earlier chose to ignore it, in which case it returns null. Cancel
 * destroys the dialog and stores the checkbox state, so a checked box stops later prompts. Go
 * opens a market page and leaves the dialog open.
 */
using UnityEngine;

public class VersionPrompt : MonoBehaviour
{
	public UILabel				titleLabel		= null;
	public UILabel				descLabel		= null;
	public UIButtonDelegate		cancelButton	= null;
	public UIButtonDelegate		goButton		= null;
	public UICheckbox			ignoreCheckbox	= null;
	
	// Use this for initialization
	void Start ()
	{
		descLabel.text = "HD version available!\n\nInfo:\nYour device should run the HD version of Tower Raiders 3 just fine! Would you like to view the market page for the Spangly HD version of Tower Radiers 3?";
	}
	
	void OnEnable()
	{
		cancelButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( OnCancel );
		goButton.OnClickEvent += new UIButtonDelegate.OnClickDelegate( OnGo );
	}
	
	void OnDisable()
	{
		cancelButton.OnClickEvent -= new UIButtonDelegate.OnClickDelegate( OnCancel );
		goButton.OnClickEvent -= new UIButtonDelegate.OnClickDelegate( OnGo );
	}
	
	void OnCancel()
	{
		GameObject.Destroy( gameObject );
		// This runs even though Destroy was called above, since Destroy only takes effect at the
		// end of the frame.
		PlayerOptions.Options.IgnoreVersionPrompt = ignoreCheckbox.isChecked;
	}
	
	void OnGo()
	{
		// The market page shown depends on sku.IS_SD.
		if (!sku.IS_SD) {
			PlugIns.Instance.ShowSDMarketPage();
		} else {
			PlugIns.Instance.ShowHDMarketPage();
		}
	}
	
	public static GameObject Create( GameObject template, Transform attachTo )
	{
		if (!PlayerOptions.Options.IgnoreVersionPrompt) {
			GameObject dialog = GameObject.Instantiate( template ) as GameObject;
			dialog.transform.parent = attachTo;
			dialog.transform.localPosition = Vector3.zero;
			dialog.transform.localRotation = Quaternion.identity;
			dialog.transform.localScale = Vector3.one;
			
			return dialog;
		} else {
			return null;
		}
	}
}
