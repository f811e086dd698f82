/*
 * On click, destroys everything under attachPoint and puts a fresh instance of the resource named
 * panelName there, reset to zero position, no rotation and unit scale.
 */
using System;
using UnityEngine;

public class UIPanelTabButton : MonoBehaviour
{
	public string panelName;
	public Transform attachPoint;

	private void OnClick ()
	{

		foreach (Transform t in attachPoint) {
			UnityEngine.Object.Destroy (t.gameObject);
		}

		GameObject panel = ((GameObject)UnityEngine.Object.Instantiate (Resources.Load (panelName)));
		if (panel != null) {
			panel.transform.parent = attachPoint;
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localRotation = Quaternion.identity;
			panel.transform.localScale = Vector3.one;
		}
	}
}
