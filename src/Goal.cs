/*
 * Marks a destination. Each frame it finds colliders on two layer masks within two radii of the
 * waypoint and sends each object an OnGoalReached message carrying the waypoint. Selecting or
 * deselecting the goal swaps configured material slots. When an action icon template is set, it
 * follows the HUD's civilian-selection event to create, retarget or destroy one action icon.
 */
using UnityEngine;
using System;

public class Goal : MonoBehaviour {

	/// <summary>
	/// Radius around the waypoint checked against notifyMask; notifyRange2 is the larger radius
	/// used for notifyMask2.
	/// </summary>
	public const float notifyRange = 6.0f;
    public const float notifyRange2  = 20.0f;
	
	public LayerMask notifyMask = Layers.MASK_HUMAN | Layers.MASK_HUMANAIR;
	public LayerMask notifyMask2 = Layers.MASK_RAIDER | Layers.MASK_BUG | Layers.MASK_RAIDERAIR;
    public Transform attachUI;
	
	public Transform waypoint;

	public GameObject actionIconTemplate;
	[NonSerialized] public GameObject actionIcon;

	[Serializable]
	public class materialToggle {
		public int materialIndex;
		public Material selectedMaterial;
		public Material unselectedMaterial;
	}

	public materialToggle[] toggles;

	public MeshRenderer mesh;
		
	// Use this for initialization
	void Start () {
		// Without a set waypoint, the goal's own transform is the point that is tested and sent.
		if ( waypoint == null )
		{
			waypoint = this.transform;
		}
		
		if ( mesh == null )
		{
			mesh = this.GetComponent<MeshRenderer>();
		}
		
	}
	
	void OnEnable() {
		if (actionIconTemplate != null) {
			HudInterface hudiface = HudInterface.Instance;
			if (hudiface != null)
				hudiface.CivilianSelectedEvent += OnCivilianSelected;
		}
	}

	void OnDisable() {
		if (actionIconTemplate != null) {
			HudInterface hudiface = HudInterface.InstanceOrNull;
			if (hudiface != null)
				hudiface.CivilianSelectedEvent -= OnCivilianSelected;
		}
	}
	
	// Update is called once per frame
	void Update () {
		Collider[] hitColliders;

		if (notifyMask != 0) {
			// An object in both masks, or one with several colliders, gets several messages per
			// frame, and messages repeat every frame while it stays in range.
			hitColliders = Physics.OverlapSphere(this.waypoint.position, notifyRange, notifyMask);
			if ( hitColliders.Length > 0 ) {
				foreach (Collider hitCollider in hitColliders) {
					hasArrived(hitCollider.gameObject);
				}
			}
		}

		if( notifyMask2 != 0) {
			hitColliders = Physics.OverlapSphere(this.waypoint.position, notifyRange2, notifyMask2);
			if ( hitColliders.Length > 0 ) {
				foreach (Collider hitCollider in hitColliders) {
					hasArrived(hitCollider.gameObject);
				}
			}		
		}
	}
	
	void OnDrawGizmos(){
		Gizmos.color = new Color(0f,0f,1f, 0.25f);
		Gizmos.DrawCube( this.transform.position, this.transform.localScale );
	}
	
	void hasArrived( GameObject whom ) {
		// DontRequireReceiver skips objects that lack an OnGoalReached handler without raising an
		// error.
		whom.SendMessage("OnGoalReached", this.waypoint.gameObject, SendMessageOptions.DontRequireReceiver);
	}

	public bool OnSelected() {
		if (mesh == null) return false;

		// Only slots with a non-null selected material are replaced in a copied array, and the
		// array is then assigned back, since editing the array read from materials does not change
		// the renderer.
		Material[] newMaterials = (Material[])mesh.materials.Clone();
		foreach (materialToggle iter in toggles) {
			if (iter.selectedMaterial != null) {
				newMaterials[iter.materialIndex] = iter.selectedMaterial;
			}
		}
		mesh.materials = newMaterials;
		return true;
	}

	public void OnDeselected() {
		if (mesh == null) return;

		Material[] newMaterials = (Material[])mesh.materials.Clone();
		foreach( materialToggle iter in toggles ) {
			if( iter.unselectedMaterial != null ){
				newMaterials[iter.materialIndex] = iter.unselectedMaterial;
			}
		}
		mesh.materials = newMaterials;
	}

	public void OnCivilianSelected(GameObject civilian) {
		if (actionIconTemplate == null) return;
		
		if (civilian == null && actionIcon != null) {		// destroy iff non-null civilian->null
			Destroy(actionIcon);							// TRICKY: HudInterface.CivilianSelectedEvent guarantee
			actionIcon = null;								// order of events - prior selection delivered before new one
		}													// so may null/destroy this icon if not the same for 'civilian'

		// A new selection creates the icon only if none exists and then points it at the chosen
		// civilian, so switching between civilians reuses one icon.
		if (civilian != null && actionIcon == null) {
			actionIcon = ActionIcon.Create(actionIconTemplate, gameObject, attachUI);
		}
		if (civilian != null && actionIcon != null) {		// update for civilian
			actionIcon.GetComponent<GoalActionIcon>().civilianActionTarget = civilian;
		}
	}
}
