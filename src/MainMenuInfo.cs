/*
 * Modal info dialog with a title, a description and a cancel button that destroys it.
 */
using UnityEngine;

public class MainMenuInfo : MonoBehaviour {
	
	/// <summary>
	/// Filled by Create right after Instantiate and copied into the labels in Start, which runs
	/// later.
	/// </summary>
	[System.NonSerialized]
	public string titleText;
	
	[System.NonSerialized]
	public string descText;
	
	public UILabel titleLabel;
	public UILabel descLabel;
	
	public UIButtonDelegate cancelButton;
	
	// Use this for initialization
	void Start () {
		titleLabel.text = titleText;
		descLabel.text = descText;
	}
	
	void OnEnable () {
		// Paired with the removal in OnDisable so the button holds no handler for a disabled
		// dialog.
		cancelButton.OnClickEvent += OnCancel;
	}
	
	void OnDisable () {
		cancelButton.OnClickEvent -= OnCancel;
	}
	
	void OnCancel() {
		GameObject.Destroy(this.gameObject);
	}
	
	public static GameObject Create (string title, string desc, Transform attachTo) {
		GameObject newWidget = Instantiate(Resources.Load("MainMenuInfo")) as GameObject;
		newWidget.GetComponent<MainMenuInfo>().titleText = title;
		newWidget.GetComponent<MainMenuInfo>().descText = desc;
		newWidget.transform.parent = attachTo;
		newWidget.transform.localPosition = Vector3.zero;
		newWidget.transform.localRotation = Quaternion.identity;
		newWidget.transform.localScale = Vector3.one;
		return newWidget;
	}
}
