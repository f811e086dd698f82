/*
 * Replaces the focused unit with its upgrade template. It buys the new unit under the same parent
 * and moves the build site's occupancy to it. It then copies the old turret's aim and mode
 * settings, moves attached pods and the beacon across, and exits the old unit. If the purchase
 * returns null, the click only hides the upgrade menu.
 */
using UnityEngine;

public class UIButtonUpgradeCharacter : MonoBehaviour
{
	public TowerUpgradeMenu upgradeMenu;

	void OnClick ()
	{
		GameObject newUnit = GameState.Instance.purchasePlayerUnit(upgradeMenu.focus.GetComponent<Character>().upgradeTemplate, upgradeMenu.focus.transform.parent);
		
		if (newUnit != null)
		{
			BuildSite b = upgradeMenu.focus.transform.parent.parent.GetComponent<BuildSite>();
			
			if (b != null)
			{
				// Unoccupy runs before occupy, so the site ends holding the new unit.
				b.onUnoccupy();
				b.onOccupy(newUnit);
			}
			
			// Copy over pertinent stuff from old unit
			BaseTurret oldTurret = upgradeMenu.focus.GetComponent<BaseTurret>();
			BaseTurret newTurret = newUnit.GetComponent<BaseTurret>();
			
			// Both the old and new units must have a BaseTurret for these copies.
			newTurret.targetLayerMask = oldTurret.targetLayerMask;
			newTurret.yaw = oldTurret.yaw;
			newTurret.pitch = oldTurret.pitch;
			newTurret.yawTarget = oldTurret.yawTarget;
			newTurret.pitchTarget = oldTurret.pitchTarget;
			newTurret.manualMode = oldTurret.manualMode;
			newTurret.wasJustCreated = false;
			newTurret.boresightEnabled = oldTurret.boresightEnabled;
			
			if (newTurret.attach_pod != null && oldTurret.attach_pod != null)
			{
				if (oldTurret.attach_pod.childCount > 0)
				{
					// The loop always takes child 0, so it relies on the attach calls moving that
					// pod off attach_pod; bailout stops it after at most 3 passes either way.
					int bailout = 0;
					while (oldTurret.attach_pod.childCount > 0 && bailout++ < 3)
					{
						Transform pod = oldTurret.attach_pod.GetChild(0);
					
						if (pod.GetComponent<MissilePod>() != null)
							pod.GetComponent<MissilePod>().AttachMeTo(newTurret);
						
						if (pod.GetComponent<RadarPod>() != null)
						{
							pod.GetComponent<RadarPod>().AttachMeTo(newTurret);
							pod.GetComponent<RadarPod>().Apply();
						}
						
						if (pod.GetComponent<LaserPod>() != null)
							pod.GetComponent<LaserPod>().AttachMeTo(newTurret);
					}
				}
			}
			
			if (oldTurret.attach_beacon != null && oldTurret.attach_beacon.childCount > 0 &&
				newTurret.attach_beacon != null)
			{
				// Only the first beacon child is moved, and it is reset to the new mount's origin.
				Transform beacon = oldTurret.attach_beacon.GetChild(0);
				
				beacon.parent = newTurret.attach_beacon;
				beacon.localScale = Vector3.one;
				beacon.localRotation = Quaternion.identity;
				beacon.localPosition = Vector3.zero;			
			}
			
			// The old unit leaves last, after everything it held has been moved off it.
			GameState.Instance.exitUnit(upgradeMenu.focus);
		}
		
		HudInterface.Instance.hideUpgradeMenu();
	}
}
