using UnityEngine;

public class MortarTurretEffects : MonoBehaviour
{
	private MortarTurret owner;
	
	// Aysnchronous firing of barrels; store in array.
	public Transform[] barrels;


	
	// Initialization.
	void Awake() {
		// Grab my owner in Awake so we can use calls coming in from Start().
		owner = transform.parent.GetComponent<MortarTurret>();
	}
	
	public void TriggerFireEffects(int barrel) {
		ParticleSystem[] particleSystems = barrels[barrel].GetComponentsInChildren<ParticleSystem>();

		foreach (ParticleSystem p in particleSystems) {
			p.Play();
		}
		
		AudioSource source = barrels[barrel].GetComponentInChildren<AudioSource>();
		if(source != null) {
			source.Play();
		}

		// HACK: Instantiate a shot here too.
		owner.launchProjectile(barrels[barrel]);
	}
}
