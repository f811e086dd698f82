/*
 * Status panel for a selected turret. Create loads the panel prefab, parents it to the HUD anchor,
 * sets the focus and calls Bind immediately. Bind lets the turret fill the bars and labels, moves
 * the turret's whole hierarchy to the SELECTED layer and spawns a selection camera at it.
 * OnDestroy puts the hierarchy on the DEFAULT layer and removes the camera.
 */
using UnityEngine;

public class UnitUpgradePanel : MonoBehaviour
{
	public UISlider	damageBar 		= null;
	public UISlider rateBar 		= null;
	public UISlider rangeBar 		= null;
	public UILabel titleLabel 		= null;
	public UILabel descLabel 		= null;
	
	private GameObject		focus;
	private GameObject		selectionCam;
	
	void Bind()
	{
		if ( focus != null )
		{				
			BaseTurret	turret = focus.GetComponent< BaseTurret >();
			if ( turret != null )
			{
				turret.FillOutStatusPanel( this );
				
				MoveToLayer( focus.transform, Layers.SELECTED );					
				selectionCam = (GameObject)Instantiate( Resources.Load( "SelectionCam" ));				
				// The camera faces opposite the turret's yaw, so a yaw of 30 degrees turns it to
				// 210.
				selectionCam.transform.localRotation = Quaternion.AngleAxis( turret.yaw + 180.0f, Vector3.up );
				selectionCam.transform.position = focus.transform.position;
			}
		}
	}
	
	void OnDestroy()
	{
		if ( focus != null )
		{									
			// The layer goes back to DEFAULT, not to whatever layer the objects had before.
			MoveToLayer( focus.transform, Layers.DEFAULT );
		}
		
		if ( selectionCam != null )
		{
			GameObject.Destroy( selectionCam );
			selectionCam = null;
		}
	}
	
	void MoveToLayer( Transform root, int layer )
	{
		// Recurses depth-first so every descendant gets the layer.
		root.gameObject.layer = layer;
		
		foreach( Transform child in root )
		{
			MoveToLayer( child, layer );
		}
	}
	
	public static GameObject Create(GameObject towerFocus)
	{
		GameObject overlay = (GameObject)Instantiate( Resources.Load( "UpgradePanel" ));
		overlay.transform.parent = HudInterface.Instance.uiAnchor;
		overlay.transform.localPosition = Vector3.zero;
		overlay.transform.localRotation = Quaternion.identity;
		overlay.transform.localScale = Vector3.one;
		
		overlay.GetComponent<UnitUpgradePanel>().focus = towerFocus;
		overlay.GetComponent<UnitUpgradePanel>().Bind();
		
		return overlay;
	}
}
