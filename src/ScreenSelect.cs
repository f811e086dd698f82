/*
 * Forwards a click on this object to the panel's transitionIn, focusing it.
 */
using UnityEngine;

public class ScreenSelect : MonoBehaviour {
	
	public MainMenuPanel panel;
	
	void OnClick () {
		panel.transitionIn();
	}

}
