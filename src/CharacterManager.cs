/*
 * Spawns characters from a resource path or a template, gives each a unique name and a team, and
 * applies upgrades to turrets and civilians. The shared instance is found on the scene object
 * named "GameState", and spawning also needs a GameState component on that same object for the
 * next ID.
 */
using UnityEngine;

public class CharacterManager : MonoBehaviour {
	private static CharacterManager instance;
	
	public static CharacterManager Instance {
		get {
			// Looks again on every access until the "GameState" object exists, so early callers
			// can get null.
			if (instance == null) {
				GameObject gs = GameObject.Find("GameState");
				if (gs != null)
					instance = gs.GetComponent<CharacterManager>();
			}
			return instance;
		}
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	public GameObject SpawnCharacter(string type, Transform at, Team team) {
		return SpawnCharacter(type, at.position, at.rotation, team);
	}
	
	public GameObject SpawnCharacter(string type, Vector3 at, Quaternion orientation, Team team) {
		GameObject newChar = (GameObject)Instantiate(Resources.Load(type), at, orientation);
		// Names become the resource path or template name plus "_" and the next ID from GameState,
		// for example "Soldier_12".
		newChar.name = type + "_" + GetComponent<GameState>().GetNextID();
		Character c = newChar.GetComponent<Character>();
		if (c != null)
			c.UnitTeam = team;

		return UpgradeIt(newChar);
	}

	public GameObject SpawnCharacter(GameObject template, Transform at, Team team) {
		return SpawnCharacter(template, at.position, at.rotation, team);
	}
	
	public GameObject SpawnCharacter(GameObject template, Vector3 at, Quaternion orientation, Team team) {
		GameObject newChar = (GameObject)Instantiate(template, at, orientation);
		newChar.name = template.name + "_" + GetComponent<GameState>().GetNextID();
		Character c = newChar.GetComponent<Character>();
		if (c != null)
			c.UnitTeam = team;

		return UpgradeIt(newChar);
	}

	/// <summary>
	/// Upgrades are applied right after spawning, before the object is returned, so callers always
	/// receive the upgraded unit.
	/// </summary>
	protected GameObject UpgradeIt(GameObject it) {
		BaseTurret turret = it.GetComponent<BaseTurret>();
		if (turret != null)
			turret.ApplyUpgrades();

		AICivilian civ = it.GetComponent<AICivilian>();
		if (civ != null)
			civ.ApplyUpgrades();

		return it;
	}

	public void DestroyCharacter(GameObject who) {
		Destroy(who);
	}

}
