/*
 * Opens the unit upgrade panel for the focused tower, then closes the menu.
 */
using UnityEngine;

public class UIButtonTowerShowInfo : MonoBehaviour
{
	public TowerUpgradeMenu menu;

	void OnClick ()
	{
		UnitUpgradePanel.Create(menu.focus);
		
		menu.AnimatedDestroy();
	}
}
