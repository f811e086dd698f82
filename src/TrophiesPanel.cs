/*
 * Adds one trophy cell per key from the profile's trophy collection to the grid, then repositions
 * the grid once.
 */
using UnityEngine;

public class TrophiesPanel : MonoBehaviour {

	public Transform	uiList;
	
	// Use this for initialization
	void Start () {
		string[] keys = PlayerProfile.Profile.TrophyCollection.GetTrophyKeys();
		foreach (string key in keys) {
			TrophyCell.Create(key, uiList);
		}
		uiList.GetComponent<UIGrid>().Reposition();
	}
}
