/*
 * Opens the forums through the plugin layer when clicked.
 */
using UnityEngine;

public class UIButtonShowForums : MonoBehaviour
{
	
	private void OnClick ()
	{
		PlugIns.Instance.showForums ();
	}
}
