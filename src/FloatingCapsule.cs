/*
 * An offer capsule placed at a random point around a launch point, rolling slowly until collected.
 * Create picks the spot, stores the offer type, key and level, and takes the cargo title from the
 * matching catalogue in the player profile. A click opens a HUD panel linked back to it.
 * DockCapsule grants the offer and hands name, cargo and the Orbiter's receive point to a
 * DockingCapsule on the same object. It then enables that component, fires the aux engines, stops
 * the lights and removes itself, so flight passes to DockingCapsule.
 */
using UnityEngine;

public class FloatingCapsule : MonoBehaviour
{	
	public enum OfferType
	{
		Upgrade,
		Supplies,
		Credits
	}
	
	public string capsuleName;
	
	[System.NonSerialized]
	public string capsuleCargo;
	
	public string capsuleDestination;
	
	[System.NonSerialized]
	public OfferType offerType;
	
	[System.NonSerialized]
	public string offerUnlockKey;
	[System.NonSerialized]
	public int offerUnlockLevel;
	
	public Transform lights;
	public Transform auxEngines;
	
	public float minDistance = 20.0f;
	public float maxDistance = 50.0f;

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update ()
	{
		transform.localRotation *= Quaternion.AngleAxis(-Time.deltaTime * 10.0f, Vector3.forward);
	}
	
	public static GameObject Create (string prefabTemplate, OfferType typeOfOffer, string offerKey, int offerValue, Transform launchPosition, float difficultyToFind)
	{
		GameObject g = Instantiate(Resources.Load(prefabTemplate)) as GameObject;
		
		FloatingCapsule f = g.GetComponent<FloatingCapsule>();
		
		if (f != null)
		{		
			// The difficulty blend below sets the direction: 0 keeps the capsule straight ahead of
			// launchPosition, 1 uses this random direction, and 0.5 lands halfway between.
			Vector3 randDirection = Random.insideUnitSphere.normalized;
			
			Quaternion difficultyDirection = Quaternion.FromToRotation(Vector3.forward, randDirection);
			
			// Make closer or farther away responding to the supplied 0-1 difficulty factor
			difficultyDirection = Quaternion.Slerp(launchPosition.rotation, difficultyDirection, difficultyToFind);
			
			randDirection = difficultyDirection * Vector3.forward;
			
			// The distance is drawn separately from the direction, between minDistance and
			// maxDistance (20 to 50 by default).
			g.transform.position = launchPosition.position + (randDirection * Random.Range(f.minDistance, f.maxDistance));
			g.transform.forward = Random.insideUnitSphere.normalized;
			
			f.offerType = typeOfOffer;
			f.offerUnlockKey = offerKey;
			f.offerUnlockLevel = offerValue;
			
			// The cargo title is set only when the key is found in the matching catalogue;
			// otherwise capsuleCargo stays unset.
			switch (f.offerType)
			{
			case OfferType.Credits:
				OfferIncome income = PlayerProfile.Profile.Credits.GetDefinition(offerKey);
				
				if (income != null)
					f.capsuleCargo = income.title;
				
				break;
			case OfferType.Supplies:
				OfferSupply supply = PlayerProfile.Profile.Supplies.GetDefinition(offerKey);
				
				if (supply != null)
					f.capsuleCargo = supply.title;
				
				break;
			case OfferType.Upgrade:
				Offer offer = PlayerProfile.Profile.Upgrades.GetOffer(offerKey);
				
				if (offer != null)
					f.capsuleCargo = offer.title;
					
				break;
			}
		}
		
		// The object is registered on the radar even when it has no FloatingCapsule.
		RadarCapsuleItem.Create(g);

		return g;
	}
	
	private void OnClick()
	{
		GameObject g = CapsuleHudItem.Create("FloatingCapsuleHudItem", transform, capsuleName, capsuleCargo, capsuleDestination);
		// Set after Create, because Create clears this link on every new panel.
		g.GetComponent<CapsuleHudItem>().floatingCapsule = this;
	}
	
	public void DockCapsule()
	{
		// We've been collected unlock the offer
		if (string.IsNullOrEmpty(offerUnlockKey) == false)
		{
			switch (offerType)
			{
			case OfferType.Credits:
				PlayerProfile.Profile.Credits.UnlockCredit(offerUnlockKey);
				break;
			case OfferType.Supplies:
				PlayerProfile.Profile.Supplies.PurchaseSupplyOffer(offerUnlockKey);
				break;
			case OfferType.Upgrade:
				PlayerProfile.Profile.Upgrades.UnlockLevel(offerUnlockKey, offerUnlockLevel);
				break;
			}
		}
		
		// Requires a DockingCapsule on the same object and an Orbiter in the scene; flight
		// continues from the current position.
		DockingCapsule dockingCap = gameObject.GetComponent<DockingCapsule>();
		dockingCap.capsuleCargo = capsuleCargo;
		dockingCap.capsuleName = capsuleName;
		
		dockingCap.receivingDock = ((Orbiter)FindObjectOfType(typeof(Orbiter))).attachCreditPackageReceive;
		dockingCap.enabled = true;
		
		// Each started aux system is switched to non-looping so it runs out on its own; the loop
		// stops at the first child already playing.
		foreach (Transform aux in auxEngines)
		{
			ParticleSystem pS = aux.GetComponent<ParticleSystem>();
			
			if (pS.isPlaying == false)
			{
				pS.Play();
				pS.loop = false;
			}
			else
				break;
		}
		
		foreach (Transform light in lights)
		{
			ParticleSystem pS = light.GetComponent<ParticleSystem>();
			
			if (pS.isPlaying == true)
				pS.Stop();
			else
				break;
		}
		
		// Removes only this component; the GameObject stays and DockingCapsule now drives it.
		Destroy(this);
	}
}
