/*
 * Forwards a click to the assigned UpgradePanel as a purchase of item at level.
 */
using UnityEngine;

public class UIButtonPurchaseUpgrade : MonoBehaviour {
	[SerializeField] public string item;
	[SerializeField] public UpgradePanel upgradePanel;
	[SerializeField] public int level = 1;

	private void OnClick()
	{
		upgradePanel.purchase(item, level);
	}
}
