/*
 * On a press, finds the map menu panel in the scene and destroys every sub-panel attached to it.
 */
using UnityEngine;

public class CancelMapCellSelection : MonoBehaviour {
	
	void OnPress (bool isPressed)
	{
		if (isPressed == true) {
			MapMenuPanel panel = FindObjectOfType (typeof(MapMenuPanel)) as MapMenuPanel;
			if (panel != null) {
				panel.hideAllPanels ();
			}
		}
	}
}
