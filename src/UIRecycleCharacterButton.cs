/*
 * Button that recycles the unit standing on the focused build site.
 */
using UnityEngine;
using System;

public class UIRecycleCharacterButton : MonoBehaviour
{
	[System.NonSerialized]	public GameObject buildSiteFocus;
	
	private GameObject				unitOfFocus;
	
	void Start()
	{
		// The unit is taken as the first child of the site's "Attach" child.
		unitOfFocus = buildSiteFocus.transform.FindChild("Attach").GetChild(0).gameObject;
	}

	void OnClick()
	{
		//given the focus from the hud...recycle that guy's pieces...
		
		if(unitOfFocus != null)
		{
			// After recycling, the site is told it is free again.
			GameState.Instance.recyclePlayerUnit(unitOfFocus);
			BuildSite buildSite = buildSiteFocus.GetComponent<BuildSite>();	
			if(buildSite != null)
			{
				buildSite.onUnoccupy();
			}
		}
		else
		{
			Debug.LogError("Could not find unit to be recycled on buildsite");	
		}
		
		// The upgrade menu closes whether or not a unit was found.
		HudInterface.Instance.hideUpgradeMenu();
	}
}
