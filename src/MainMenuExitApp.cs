/*
 * Exit confirmation dialog placed under the HUD's dialog anchor: pressing Esc while it exists
 * quits the application, and the cancel button just destroys it.
 */
using UnityEngine;
using System.Security.Cryptography;

public class MainMenuExitApp : MonoBehaviour {
	
	public UIButtonDelegate cancelButton;
	private bool escWasPressed = false;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable () {
		// Subscribed in OnEnable and removed in OnDisable so a destroyed dialog leaves no handler
		// on the button.
		cancelButton.OnClickEvent += OnCancel;
	}
	
	void OnDisable () {
		cancelButton.OnClickEvent -= OnCancel;
	}
	

	
	void OnCancel () {
		GameObject.Destroy(this.gameObject);
	}
	
	void Update () {
		bool escPressed = Input.GetKey(KeyCode.Escape);
		// Edge-triggered: only the frame in which Esc goes down counts.
		if (escPressed && (!escWasPressed)) {
			Application.Quit();
		}
		escWasPressed = escPressed;
	}
	
	public static GameObject Create () {
		GameObject newWidget = Instantiate(Resources.Load("MainMenuExitApp")) as GameObject;
		Transform anchor = MainMenuHud.Instance.anchorDialog;
		newWidget.transform.parent = anchor;
		newWidget.transform.localPosition = Vector3.zero;
		newWidget.transform.localRotation = Quaternion.identity;
		newWidget.transform.localScale = Vector3.one;
		return newWidget;
	}
	
}
