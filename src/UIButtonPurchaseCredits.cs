/*
 * Purchase button for an EarnPanel row; item and earnPanel must be set before any click. A click
 * passes item to the panel, disables the button and fades its label from white to grey over half a
 * second. A matching purchaseSuccessful re-enables the button, shows "ADDED" and removes the fade;
 * a matching purchaseNotMade brings the button back with its buy text.
 */
using UnityEngine;

public class UIButtonPurchaseCredits : MonoBehaviour {
	[System.NonSerialized] public string item;
	[System.NonSerialized] public EarnPanel earnPanel;
	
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
		// The match ignores letter case, so "Fuel" matches "fuel".
		if(productIdentifier.ToLower().CompareTo(item.ToLower()) == 0)
		{
			imageButton.EnabledState = true;
			label.text = "ADDED";
			Destroy(label.gameObject.GetComponent<TweenColor>());
		}
	}
	
	/// <summary>
	/// A matching purchase that failed or was cancelled brings the button back as it was.
	/// </summary>
	public void purchaseNotMade(string productIdentifier)
	{
		if(productIdentifier.ToLower().CompareTo(item.ToLower()) == 0)
		{
			imageButton.EnabledState = true;
			label.text = buyText;
			label.color = Color.white;
			Destroy(label.gameObject.GetComponent<TweenColor>());
		}
	}
	
	private void OnClick()
	{
		earnPanel.purchase(item);
		
		imageButton.EnabledState = false;
		TweenColor colorTween = label.gameObject.AddComponent<TweenColor>();
		colorTween.duration = 0.5f;
		colorTween.from = Color.white;
		colorTween.to = Color.grey;
	}
}
