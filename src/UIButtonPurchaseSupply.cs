/*
 * Purchase button for a SupplyCell; SupplyCell.Create sets item and supplyPanel. A click disables
 * the button, fades its label to grey over half a second and asks the panel to buy. A matching
 * purchaseSuccessful re-enables it, shows "ADDED" and removes the fade.
 */
using UnityEngine;

public class UIButtonPurchaseSupply : MonoBehaviour {
	[System.NonSerialized] public string item;
	[System.NonSerialized] public SupplyPanel supplyPanel;
	
	[System.NonSerialized] private UILabel label;
	[System.NonSerialized] private UIImageButtonExt imageButton;
	
	private string buyText;
	
	private void Awake()
	{
		label = GetComponentInChildren<UILabel>();
		imageButton = GetComponent<UIImageButtonExt>();
		
		buyText = label.text;
	}
	
	public void purchaseSuccessful(string productIdentifier)
	{
		if(productIdentifier.ToLower().CompareTo(item.ToLower()) == 0)
		{
			imageButton.EnabledState = true;
			label.text = "ADDED";
			Destroy(label.gameObject.GetComponent<TweenColor>());
		}
	}
	
	private void OnClick()
	{
		imageButton.EnabledState = false;
		TweenColor colorTween = label.gameObject.AddComponent<TweenColor>();
		colorTween.duration = 0.5f;
		colorTween.from = Color.white;
		colorTween.to = Color.grey;
		
		// For a credit purchase the panel's success handling runs inside this call, after the
		// lines above, so it re-enables the button and marks it "ADDED".
		supplyPanel.purchase(item);
	}
}
