/*
 * Drives a laser pod that mounts onto a BaseTurret and borrows its target. Every frame, fireWeapon
 * checks IsLockedOn against the owner's targetPosition. While locked, it draws beams, applies
 * frame-scaled damage to the owner's TargetLock and starts effects once on entering the firing
 * state. AttachMeTo reparents the pod and its two arm bases onto the owner's attach points. For
 * saving, Store writes the owner's object name, Load reads it back, and PostLoad looks the owner
 * up by that name and reattaches, so PostLoad must run once the owner exists in the scene.
 */
#region USINGS
using UnityEngine;
#endregion USINGS

public class LaserPod : MonoBehaviour, IPersistent, IPod {
	
	#region VARIABLES
	// stuff
	public float FIRE_DAMAGE_PER_SECOND = 1f;
	public float FIRE_RANGE = 64f;
	/// <summary>
	/// The largest angle, in degrees, between pitchNode's forward and the direction to the target
	/// for which IsLockedOn still holds.
	/// </summary>
	public float maxTargetAngularError = 15f; // degrees

	public string damageUpgradeKey;
	public string rangeUpgradeKey;

	public Transform pitchNode;
	public Transform[] effectNodes;

	public AudioSource fireSound;

	public Transform attachBaseLeft;
	public Transform attachBaseRight;	
	
	// locals
	[System.NonSerialized]
	public BaseTurret owner;
	/// <summary>
	/// The owner's object name, read by Load and resolved into owner by PostLoad.
	/// </summary>
	private string ownerName;
	private bool isFiring;
	#endregion VARIABLES

	#region UNITY CALLBACKS
	private void Start ()
	{
		// Replaces any inspector-assigned fireSound with this object's own AudioSource.
		fireSound = GetComponent<AudioSource>();
	}

	
	private void Update () {

		float deltaT = Config.ToTimestep( Time.deltaTime );

		// are we locked?
		fireWeapon(deltaT);
	}
	#endregion UNITY CALLBACKS

	#region PUBLIC METHODS	

	/// <summary>
	/// Needs owner to be set, since its object name is written for PostLoad to find again.
	/// </summary>
	public virtual bool Store(NVStore.NGroup toGroup)
	{
		// store our owner
		toGroup.AddValue("owner", owner.gameObject.name);
		toGroup.AddValue("FIRE_DAMAGE_PER_SECOND", FIRE_DAMAGE_PER_SECOND);
		toGroup.AddValue("FIRE_RANGE", FIRE_RANGE);

		return true;
	}

	public virtual bool Load(NVStore.NGroup fromGroup)
	{
		FIRE_DAMAGE_PER_SECOND = fromGroup.GetValueFloat("FIRE_DAMAGE_PER_SECOND", FIRE_DAMAGE_PER_SECOND);
		FIRE_RANGE = fromGroup.GetValueFloat("FIRE_RANGE", FIRE_RANGE);
		
		// read this blob's extra data as well
		ownerName = fromGroup.GetValue("owner");
		return true;
	}

	public virtual void PostLoad()
	{
		// get our owner...
		if(!string.IsNullOrEmpty(ownerName))
		{
			GameObject o = GameObject.Find(ownerName);
			// GameObject.Find matches by name, so the owner is found only if an active object
			// carries the stored name; otherwise owner is left unchanged and no attach happens.
			if(o != null) owner = o.GetComponent<BaseTurret>();
		}
		
		// ...and attach!
		if(owner != null)
		{
			AttachMeTo(owner);
		}
	}
		
	public bool IsLockedOn {
		get {
			// The checks short-circuit, so distance and angle are computed only when a target
			// exists. Locked means the target is closer than FIRE_RANGE and within
			// maxTargetAngularError of pitchNode's facing; e.g. a target 20 degrees off, with the
			// 15-degree default, is not locked.
			return (owner.targetPosition != null && 
				Vector3.Distance(transform.position, owner.targetPosition.position) < FIRE_RANGE && 
				Quaternion.Angle(Quaternion.LookRotation(pitchNode.forward), Quaternion.LookRotation(owner.targetPosition.position - pitchNode.position)) < maxTargetAngularError);
		}
	}
	#endregion PUBLIC METHODS

	#region PRIVATE METHODS
	private void fireWeapon(float deltaT)
	{
		// Beam geometry uses the owner's targetPosition, while damage goes to the owner's
		// TargetLock object.
		Transform target = owner.targetPosition;
		GameObject lockObject = owner.TargetLock;
		
		if(IsLockedOn) {
			Destructable d = lockObject.GetComponent<Destructable>();
			
			// car ray?
			if(target != null)
			{
				foreach(Transform ell in effectNodes)
				{
					LineRenderer lr = ell.GetComponentInChildren<LineRenderer>();
					if(lr != null)
					{
						Vector3 diff = target.position - lr.transform.position;
						float dist = diff.magnitude;
						diff.Normalize();
						
						lr.enabled = true;
						lr.SetPosition(0, lr.transform.position);
						// Each beam is drawn along its effect node's forward axis with a length
						// equal to the distance to the target, so it reaches the target only when
						// the node faces it.
						lr.SetPosition(1, lr.transform.position + dist * ell.forward);
					}
				}
			}
			
			// damage
			if(d != null)
			{
				// Damage is the per-second rate times the frame step: 10 per second over a 0.02
				// step applies 0.2.
				d.LaserDamage(FIRE_DAMAGE_PER_SECOND * deltaT, owner.GetComponent<Character>().UnitTeam, transform.position);
			}
						
			// on state change...
			if(!isFiring)
			{
				foreach(Transform ell in effectNodes)
				{
					ParticleSystem ps = ell.GetComponentInChildren<ParticleSystem>();
					
					// Particles start only at HIGH or MEDIUM object detail, but isFiring still
					// flips, so the sound and the stop path run at any detail.
					bool hasLargeParticles = (GraphicsSettingsApplicator.ObjectDetailValue() == PlayerOptions.GraphicsObjectDetailValue.HIGH) ||
						(GraphicsSettingsApplicator.ObjectDetailValue() == PlayerOptions.GraphicsObjectDetailValue.MEDIUM);
					
					if(ps != null && hasLargeParticles)
					{
						ps.Play();
					}
				}			

				if(fireSound != null)
				{
					fireSound.Play();
				}

				isFiring = true;
			}
		} else {
			// kill rays
			foreach(Transform ell in effectNodes)
			{
				LineRenderer lr = ell.GetComponentInChildren<LineRenderer>();
				if(lr != null)
				{
					lr.enabled = false;
				}
			}
			
			// on state change...
			if(isFiring)
			{
				foreach(Transform ell in effectNodes)
				{
					ParticleSystem ps = ell.GetComponentInChildren<ParticleSystem>();
					if(ps != null)
					{
						ps.Stop();
					}
				}
				
				if(fireSound != null)
				{
					fireSound.Stop();
				}
				
				isFiring = false;
			}
		}
	}

	/// <summary>
	/// Zeroing local rotation and position after each reparent snaps the pod and both arm bases
	/// exactly onto the owner's attach points.
	/// </summary>
	public void AttachMeTo(BaseTurret thisGuy)
	{		
		// put us down
		transform.parent = thisGuy.attach_pod;
		transform.localRotation = Quaternion.identity;
		transform.localPosition = Vector3.zero;
		
		// put the left base back up
		attachBaseLeft.parent = thisGuy.attach_laserLeft;
		attachBaseLeft.localRotation = Quaternion.identity;
		attachBaseLeft.localPosition = Vector3.zero;
		
		// ...and the right base back up
		attachBaseRight.parent = thisGuy.attach_laserRight;
		attachBaseRight.localRotation = Quaternion.identity;
		attachBaseRight.localPosition = Vector3.zero;
		
		owner = thisGuy;
		
		// tell our new daddy
		owner.notifyPodAttached();
		
		// make gunarms look like their unselectedMaterial...
		attachBaseLeft.GetComponentInChildren<MeshRenderer>().sharedMaterial = owner.GetComponent<Character>().toggles[0].unselectedMaterial;
		// Both arm bases take the owner Character's first toggle's unselectedMaterial, so the
		// owner needs at least one toggle and each base needs a MeshRenderer among its children.
		attachBaseRight.GetComponentInChildren<MeshRenderer>().sharedMaterial = owner.GetComponent<Character>().toggles[0].unselectedMaterial;
	}

	public void ApplyUpgrades()
	{
		// apply my upgrades
		FIRE_DAMAGE_PER_SECOND = PlayerProfile.Profile.Upgrades.UpgradeThisValue(damageUpgradeKey, FIRE_DAMAGE_PER_SECOND);
		// Damage per second and range each go through the profile's upgrade under their own key.
		FIRE_RANGE = PlayerProfile.Profile.Upgrades.UpgradeThisValue(rangeUpgradeKey, FIRE_RANGE);
	}
	#endregion PRIVATE METHODS
}
