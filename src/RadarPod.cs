/*
 * Attaches a radar pod to a BaseTurret: the pod goes under the turret's pod slot, attachBase goes
 * under its radar slot, and Apply adds the air-raider layer to the turret's target mask. Store
 * saves the owner by GameObject name. Load keeps that name, and PostLoad finds the object by name
 * and reattaches, so turret names must be unique for the right owner to be found.
 */
using UnityEngine;

public class RadarPod : MonoBehaviour, IPod, IPersistent
{
	/// <summary>
	/// Not serialized by Unity, so after loading the owner comes back only through the saved name
	/// in PostLoad.
	/// </summary>
	[System.NonSerialized]
	public BaseTurret owner;
	public Transform attachBase;
	
	private string ownerName;

	public virtual bool Store(NVStore.NGroup toGroup)
	{
		toGroup.AddValue("owner", owner.gameObject.name);
		
		return true;
	}
	public virtual bool Load(NVStore.NGroup fromGroup)
	{
		ownerName = fromGroup.GetValue("owner");

		return true;
	}
	public virtual void PostLoad()
	{
		if ( !string.IsNullOrEmpty(ownerName))
		{
			GameObject ownerGo = GameObject.Find(ownerName);
			if(ownerGo != null) owner = ownerGo.GetComponent<BaseTurret>();
			
		}
		if ( owner != null )
		{
			AttachMeTo(owner);
		}
	}			
	
	// Use this for initialization
	void Start()
	{
	}
	
	public void Apply()
	{
		if ( owner != null )
		{
			owner.targetLayerMask |= Layers.MASK_RAIDERAIR;
		}
	}
	public void AttachMeTo ( BaseTurret thisGuy)
	{
		transform.parent = thisGuy.attach_pod;
		transform.localRotation = Quaternion.identity;
		transform.localPosition = Vector3.zero;

		attachBase.parent = thisGuy.attach_radar;
		attachBase.localRotation = Quaternion.identity;
		attachBase.localPosition = Vector3.zero;
		
		owner = thisGuy;
		
		// Apply needs owner to be set, which is why the assignment comes first.
		Apply();
		
		// notify the slots we're attached
		owner.notifyPodAttached();
		
		// Gives the radar base the same material as the owner's first toggle in its unselected
		// state.
		if ( owner.GetComponent<Character>().toggles != null && owner.GetComponent<Character>().toggles.Length > 0 )
		{
			attachBase.GetComponentInChildren<MeshRenderer>().sharedMaterial = owner.GetComponent<Character>().toggles[0].unselectedMaterial;
		}
	}
	public void ApplyUpgrades()
	{
	}
}
