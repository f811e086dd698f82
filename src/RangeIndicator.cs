/*
 * Builds a turret's range display from the RangeIndicator prefab, which holds one cookie per
 * upgrade level. Create scales the current level's cookie to FIRE_RANGE, scales the next level's
 * cookie to the upgraded range when the unit can be upgraded, destroys the remaining cookies, and
 * hides the upgrade preview. showUpgrade can show the preview later.
 */
using UnityEngine;

public class RangeIndicator : MonoBehaviour {
	public Projector rangeProjector;
	public Transform cookie1;
	public Transform cookie2;
	public Transform cookie3;
	
	/// <summary>
	/// Set only when a next-level cookie is kept. It stays null at level 3, for non-upgradeable
	/// units and for unlisted levels, and then showUpgrade does nothing.
	/// </summary>
	protected MeshRenderer upgradeRenderer;

	// Use this for initialization
	void Start () 
	{
	}
	
	public void showUpgrade(bool shouldEnable)
	{
		if ( upgradeRenderer )
		{
			upgradeRenderer.enabled = shouldEnable;
		}
	}
	
	static public GameObject Create( BaseTurret focus )
	{
		// The indicator is parented to the turret with identity local transform and unit local
		// scale, so cookie scales equal world ranges only if the turret itself is unscaled.
		GameObject go = Instantiate(Resources.Load("RangeIndicator")) as GameObject;

		go.transform.parent = focus.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		RangeIndicator indicator = go.GetComponent<RangeIndicator>();

		GameObject template = focus.GetComponent<Character>().upgradeTemplate;
		float range = focus.FIRE_RANGE;
		
		switch ( focus.GetComponent<Character>().upgradeLevel )
		{
			// For any level other than 1 to 3, no cookie is scaled or destroyed and the projector
			// keeps its prefab size.
			default:
				break;
		
			case 1:
				// At level 1 with FIRE_RANGE 12, cookie1 is scaled to 12 and the projector's
				// orthographic size is set to 12.
				indicator.cookie1.transform.localScale = Vector3.one * range;
				if ( indicator.rangeProjector != null )
				{
					indicator.rangeProjector.orthoGraphicSize = range;
				}

				if ( focus.GetComponent<Character>().IsUpgradeable )
				{
					indicator.cookie2.transform.localScale = Vector3.one * BaseTurret.GetUpgradedRange(template);
					indicator.upgradeRenderer = indicator.cookie2.GetComponent<MeshRenderer>();
				}
				else
				{
					// Without an upgrade path, the level-2 preview cookie is removed entirely
					// rather than just hidden.
					Destroy(indicator.cookie2.gameObject);
				}
				
				Destroy(indicator.cookie3.gameObject);
			
				break;
			
			case 2:
				indicator.cookie2.transform.localScale = Vector3.one * range;
				if (indicator.rangeProjector != null)
				{
					indicator.rangeProjector.orthoGraphicSize = range;
				}

				if ( focus.GetComponent<Character>().IsUpgradeable )
				{
					indicator.cookie3.transform.localScale = Vector3.one * BaseTurret.GetUpgradedRange(template);
					indicator.upgradeRenderer = indicator.cookie3.GetComponent<MeshRenderer>();
				}
				else
				{
					Destroy(indicator.cookie3.gameObject);
				}
				
				Destroy(indicator.cookie1.gameObject);
				
				
				break;
			
			case 3:
				indicator.cookie3.transform.localScale = Vector3.one * range;
				if (indicator.rangeProjector != null)
				{
					indicator.rangeProjector.orthoGraphicSize = range;
				}
				
				Destroy(indicator.cookie1.gameObject);
				Destroy(indicator.cookie2.gameObject);
				
				
				break;
		}
		
		indicator.showUpgrade(false);
		
		return go;
	}
}
