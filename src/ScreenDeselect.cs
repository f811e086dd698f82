/*
 * Forwards a click on this object to the panel's transitionOut.
 */
using UnityEngine;

public class ScreenDeselect : MonoBehaviour {
	
	public MainMenuPanel panel;
	
	void OnClick () {
		panel.transitionOut();
	}

}
