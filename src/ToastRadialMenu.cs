/*
 * Shows a short toast as a radial menu loaded from the MainMenuToast resource. Create sets its
 * HudToast data and a zero radius, and Start later copies the toast text into the label. The toast
 * plays an animated destroy after its duration, or when cancel or info is pressed. Info first
 * opens a dialog showing the toast's title and message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToastRadialMenu : RadialMenuBase  
{
	public UIButtonDelegate cancelButton;
	public UIButtonDelegate infoButton;
	public UILabel toastText;
	
	public GameObject textBox;
	
	public HudToast toast;
	
	public class HudToast {
		public string toastText;
		public string title;
		public string message;
		public float duration;
		public int priority;
		
		public HudToast (string _toastText, string _title, string _message, float _duration, int _priority) {
			toastText = _toastText;
			title = _title;
			message = _message;
			duration = _duration;
			priority = _priority;
		}
	}
	
	protected override void Start() {
		base.Start();
		
		toastText.text = toast.toastText;
		
		//Launch a coroutine to destroy this toast after the desired duration has passed
		StartCoroutine("KillTimer");
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		cancelButton.OnClickEvent += OnCancel;
		infoButton.OnClickEvent += OnInfo;
	}
	
	void OnDisable() {
		cancelButton.OnClickEvent -= OnCancel;
		infoButton.OnClickEvent -= OnInfo;
	}
	
	void OnCancel() {
		AnimatedDestroy();
	}
	
	void OnInfo() {
		PlayerProfile.showInfoDialog( toast.title, toast.message );
		AnimatedDestroy();
	}
	
	public override void AnimatedDestroy() {
		
		base.AnimatedDestroy ();
		// Scales the text box's x to zero over 0.3 seconds, so it collapses sideways.
		TweenScale.Begin( textBox, 0.3f, new Vector3(0,1,1));
	}
	
	IEnumerator KillTimer () {
		// Uses 4 seconds when no toast was set.
		yield return new WaitForSeconds(toast != null? toast.duration : 4f);
		AnimatedDestroy();
	}
	
	public static GameObject Create(HudToast _toast, Transform attachTo) {
		GameObject dialog = GameObject.Instantiate(Resources.Load("MainMenuToast")) as GameObject;
		// The radius and toast are set right after instantiation, before Start runs and reads the
		// toast.
		dialog.GetComponent<ToastRadialMenu>().radius = 0;
		dialog.GetComponent<ToastRadialMenu>().toast = _toast;
		dialog.transform.parent = attachTo;
		dialog.transform.localPosition = Vector3.zero;
		dialog.transform.localRotation = Quaternion.identity;
		dialog.transform.localScale = Vector3.one;
		
		return dialog;		
	} 
}
