/*
 * Builds the screen shown before a level launches. It fills a grid with cells for up to 50 of the
 * most experienced identities and limits the passenger slots to the game type's roster size. On
 * launch it moves cells into slots, gathers up to 15 identities and starts the game. While this
 * object is enabled, the map menu's UIPanel is turned off, and it is turned back on when this
 * object is disabled. levelDescription, gameTypeDefinition and gameDifficulty are not serialized,
 * so the creator must set them before Start, which reads them along with LaunchLevel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using UnityEngine;
using System;

public class ConfirmPanel : MonoBehaviour
{
	public UILabel titleLabel;
	public UIGrid identitiesRoot;  	// attach all potential recruits here as "identity cells"
	public UILabel connectingLabel;

	public GameObject identityCellTemplate;
	public UIButtonPassengerSlot[] passengers;
	[NonSerialized]
	public LevelDescription levelDescription;
	[NonSerialized]
	public GameTypeDefinition gameTypeDefinition;
	[NonSerialized]
	public GameType.DIFFICULTY gameDifficulty;     
	[NonSerialized]
	public Orbiter orbiter;
		
	void OnEnable()
	{
		MapMenuPanel mapPanel = FindObjectOfType (typeof(MapMenuPanel)) as MapMenuPanel;
		if (mapPanel != null) {
			mapPanel.GetComponent<UIPanel> ().enabled = false;
		}
	}
	
	void OnDisable ()
	{
		MapMenuPanel mapPanel = FindObjectOfType (typeof(MapMenuPanel)) as MapMenuPanel;
		if (mapPanel != null) {
			mapPanel.GetComponent<UIPanel> ().enabled = true;
		}
	}
	   
	// Use this for initialization
	void Start ()
	{
		orbiter = FindObjectOfType (typeof(Orbiter)) as Orbiter;
		
		if (titleLabel != null && levelDescription != null && !string.IsNullOrEmpty (levelDescription.levelTitle)) {
			titleLabel.text = string.Format ("[ffB33F]Facility:[-]\n{0}", levelDescription.levelTitle);
		}
		
		List<HumanIdentity> cast =  IdentityPool.Instance.getMostExperienced(50);
		foreach (HumanIdentity id in cast) {
			IdentityCell.Create (identityCellTemplate, id, identitiesRoot);
		}
		identitiesRoot.Reposition ();
		
		if (gameTypeDefinition != null) {
				
			for (int i = 0; i < passengers.Length; i++) {
				// Slots past the roster size are switched off; with a roster size of 3 and 5
				// slots, slots 3 and 4 are disabled.
				if (i >= gameTypeDefinition.recruitRosterSize) {
					passengers[i].DisableSlot();
				}
			}
		}
		
		connectingLabel.enabled = false;
	}
	
	
	/// <summary>
	/// Offers the identity to each slot in order and stops at the first slot whose FillSlot accepts
	/// it. It returns false as soon as the index reaches the roster size, so slots past that limit
	/// are never filled here.
	/// </summary>
	public bool Place (HumanIdentity identity)
	{
		for (int i = 0; i < passengers.Length; i++) {
			
			if (i >= gameTypeDefinition.recruitRosterSize )  
				 return false;
		
			if (passengers [i].FillSlot (identity))
				return true;
		}
		return false;
	}
	
	public void LaunchLevel ()
	{
		// if identitiesRoot is null, then we've already launched a game
		if (identitiesRoot == null || identitiesRoot.gameObject == null)	return;
		
		// Fills up to five slots from the front of the grid and removes each placed cell. It stops
		// at the first identity that no slot accepts, or when the grid is empty.
		for (int i = 0; i < 5; ++i) { 
			if (identitiesRoot.transform.childCount > 0) {
				Transform child = identitiesRoot.transform.GetChild (0);
				if (Place (child.GetComponent<IdentityCell>().identity)) {
					// Detaching the cell first lets the next childCount and GetChild(0) see the
					// following cell at once, because Destroy only takes effect at the end of the
					// frame.
					child.parent = null;
					UnityEngine.Object.Destroy (child.gameObject);
				} else {
					break;
				}
			} else 
				break;
		}
		
		List<HumanIdentity> heroes = new List<HumanIdentity> ();
		
		for (int i = 0; i < passengers.Length; i++) {
			if (passengers [i].Identity != null) {
				heroes.Add (passengers [i].Identity);
			}
		}
		
		// Tops the list up with the remaining grid identities until it holds 15, so recruits that
		// were not given a slot also go into the game.
		while (heroes.Count < 15 && identitiesRoot.transform.childCount > 0) {
			Transform child = identitiesRoot.transform.GetChild (0);
			child.parent = null;
			heroes.Add (child.GetComponent<IdentityCell>().identity);
			UnityEngine.Object.Destroy (child.gameObject);
		}
		
		// Setup, loading and destroying the grid only happen when the level has no unlock key or
		// when IsUpgradeUnlocked passes for that key with 1.
		if (string.IsNullOrEmpty(levelDescription.levelUnlockKey) 
			|| PlayerProfile.Profile.IsUpgradeUnlocked(levelDescription.levelUnlockKey, 1)) {
			GameType.SetupNewGame(levelDescription.key, gameTypeDefinition, gameDifficulty, heroes);
			
			StartCoroutine ("loadLevel");
			PlugIns.Instance.LogBIEvent( string.Format("{0}_LAUNCH", levelDescription.levelSceneFile), "DURATION", gameTypeDefinition.durationTitle, "MODE", gameTypeDefinition.modeTitle);
	
			connectingLabel.enabled = true;
			// Takes the last two characters of the scene file name, so a name ending in 07 gives
			// PR-07; Substring throws if the name is shorter than two characters.
			connectingLabel.text = string.Format("Connecting to Battle Cam PR-{0}", levelDescription.levelSceneFile.Substring(levelDescription.levelSceneFile.Length-2, 2));
		
			// Once the grid is destroyed, Unity's null check makes any later LaunchLevel call
			// return at the guard at the top.
			UnityEngine.Object.Destroy (identitiesRoot.gameObject);
		}
	}

 	// Take first item off the "GRID OF RECRUITS" and use it to populate the next slot
	// That is, pop 1st poster off wall and stick to our suitcase
	public HumanIdentity GetPassenger ()
	{			
		// Returns null when the grid has no cells left.
		HumanIdentity identity = null;
		Transform child = identitiesRoot.transform.childCount > 0 ? identitiesRoot.transform.GetChild (0) : null;
		if (child != null) {
			child.parent = null;
			identity = child.GetComponent<IdentityCell>().identity;
			UnityEngine.Object.DestroyImmediate (child.gameObject);
			
			// Reposition the remaining cells on the grid
			identitiesRoot.Reposition ();
		}
		return identity;
	}
	
	private IEnumerator loadLevel ()
	{
		// Waits as long as the orbiter's fadeOut reports before switching scenes.
		yield return new WaitForSeconds (orbiter.fadeOut ());
		Application.LoadLevel (levelDescription.levelSceneFile);
    }
}
