/*
 * Marks a level exit: every frame it finds colliders on raider, bug, human and air layers within
 * notifyRange of the door and calls OnExitReached on any raider or civilian among them. Selecting
 * the exit swaps mesh materials per the toggle table. In DEFEND_PEOPLE mode, a civilian selection
 * from the HUD shows an action icon that points at that civilian.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
	[System.Serializable]
	public class materialToggle
	{
		public int         materialIndex = 0;
		public Material    selectedMaterial = null;
		public Material    unselectedMaterial = null;
	}

	public Transform   attachUI;
	public Transform   door;
	public GameObject  actionIconTemplate;
	
	[System.NonSerialized]
	public GameObject  actionIcon;
	
	public materialToggle[] toggles;
	public MeshRenderer mesh = null;	
	/// <summary>
	/// Layers checked each frame; objects on them without AIRaider or AICivilian are ignored.
	/// </summary>
	public LayerMask   notifyMask = Layers.MASK_RAIDER|Layers.MASK_BUG|Layers.MASK_HUMAN|Layers.MASK_RAIDERAIR|Layers.MASK_HUMANAIR;
	public float       notifyRange = 8f;
	
	/// <summary>
	/// Falls back to this object's own transform and renderer when none are assigned.
	/// </summary>
	private void Start()
	{
		if ( door == null )
		{
			door = transform;
		}
		if ( mesh == null )
		{
			mesh = GetComponent<MeshRenderer>();
		}
	}
	
	void OnEnable()
	{
		HudInterface hud = HudInterface.Instance;
		if ( hud != null )
		{
			hud.CivilianSelectedEvent += OnCivilianSelected;
		}
	}
	
	void OnDisable()
	{
		// Unsubscribes only when a HUD instance is still around.
		HudInterface hud = HudInterface.InstanceOrNull;
		if ( hud != null )
		{
			hud.CivilianSelectedEvent -= OnCivilianSelected;
		}
	}
	
	private void Update()
	{
		// Objects are notified on every frame they remain inside the sphere, not just once on
		// entry.
		Collider[] overlaps = Physics.OverlapSphere(door != null ? door.position : transform.position, notifyRange, notifyMask);
		if(overlaps.Length > 0)
		{
			foreach(Collider c in overlaps)
			{
				hasArrived(c.gameObject);
			}
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(1,0,0,0.25f);
		Gizmos.DrawCube(door.position, door.localScale);
	}
	
	private void hasArrived(GameObject whom)
	{
		AIRaider raider = whom.GetComponent<AIRaider>();
		if (raider != null)
            raider.OnExitReached(door.gameObject);
		
		AICivilian civilian = whom.GetComponent<AICivilian>();
		if (civilian != null)
			civilian.OnExitReached(door.gameObject);
	}
	
	public bool OnSelected()
	{
		// Unity's materials getter returns a copy, so the edited array has to be assigned back;
		// each toggle's materialIndex must lie within that array.
		Material[] materials = mesh.materials.Clone() as Material[];
		
		foreach ( materialToggle toggle in toggles )
		{
			if ( toggle.selectedMaterial != null )
			{
				materials[toggle.materialIndex] = toggle.selectedMaterial;
			}
		}
		mesh.materials = materials;
		return true;
	}

	public void OnDeselected()
	{
		Material[] materials = mesh.materials.Clone() as Material[];

		foreach ( materialToggle toggle in toggles )
		{
			if ( toggle.unselectedMaterial != null )
			{
				materials[toggle.materialIndex] = toggle.unselectedMaterial;
			}
		}
		mesh.materials = materials;
	}
	
	/// <summary>
	/// A null selection removes the icon. A civilian creates one if absent in DEFEND_PEOPLE mode,
	/// then points the icon, new or existing, at that civilian.
	/// </summary>
	public void OnCivilianSelected(GameObject civilian)
	{
		if ( civilian == null  && actionIcon != null )
		{
			GameObject.Destroy(actionIcon);
			actionIcon = null;
		}

		if ( civilian != null && actionIcon == null && GameType.Instance.Mode == GameType.MODE.DEFEND_PEOPLE )
		{
			actionIcon = ActionIcon.Create(actionIconTemplate, gameObject, attachUI);
		}
		
		if ( civilian != null && actionIcon != null )
		{
			ExitActionIcon actionIconComponent = actionIcon.GetComponent<ExitActionIcon>();
			actionIconComponent.civilianActionTarget = civilian;
		}
	}
}
