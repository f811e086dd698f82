/*
 * Clicking closes the linked radial menu with its destroy animation.
 */
using UnityEngine;

public class UIButtonCloseRadialMenu : MonoBehaviour
{
	public RadialMenu menu;

	void OnClick ()
	{
		menu.AnimatedDestroy();
	}
}
