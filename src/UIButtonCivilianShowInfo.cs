/*
 * Opens the focused civilian's employee badge under the HUD anchor with a reset local transform,
 * then closes the radial menu.
 */
using UnityEngine;

public class UIButtonCivilianShowInfo : MonoBehaviour
{
	public CivilianRadialMenu menu;

	void OnClick ()
	{
		AICivilian ai = menu.focus.GetComponent<AICivilian>();
		
		if (ai != null)
		{
			GameObject go = EmployeeBadge.Create(ai.badgeTemplate, ai.identity);
			
			if (go != null)
			{
				go.transform.parent = HudInterface.Instance.uiAnchor;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
			}
		}
		
		// The menu closes even when no AICivilian is found.
		menu.AnimatedDestroy();
	}
}
