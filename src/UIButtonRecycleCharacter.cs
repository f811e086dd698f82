/*
 * Recycles the focused unit from the upgrade menu. When the player options ask for confirmation,
 * it instead closes the menu and opens a confirm panel in its place.
 */
using UnityEngine;

public class UIButtonRecycleCharacter : MonoBehaviour
{
	public TowerUpgradeMenu upgradeMenu;
	
	private void OnClick ()
	{
		if (PlayerOptions.Options.ConfirmRecycle == true)
		{
			upgradeMenu.AnimatedDestroy();
			
			GameObject confirmMenu = ConfirmRecycleMenu.Create(upgradeMenu.focus, upgradeMenu.confirmPanelTemplate);
			confirmMenu.transform.parent = upgradeMenu.transform.parent;
			confirmMenu.transform.localPosition = Vector3.zero;
			confirmMenu.transform.localRotation = Quaternion.identity;
			confirmMenu.transform.localScale = Vector3.one;
			// Returning here skips hideUpgradeMenu because the confirm panel takes over.
			return;
		}
		else if (upgradeMenu.focus != null)
		{
			// The BuildSite is two levels above the unit and is looked up before the unit is
			// recycled, then freed afterwards.
			BuildSite buildsite = upgradeMenu.focus.transform.parent.parent.GetComponent<BuildSite>();
			
			GameState.Instance.recyclePlayerUnit(upgradeMenu.focus);
			
			if (buildsite != null)
				buildsite.onUnoccupy();
		}
		else
		{
			Debug.LogError("Could not find unit to be recycled on buildsite");
		}
		
		HudInterface.Instance.hideUpgradeMenu();
	}
}
