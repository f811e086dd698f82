using UnityEngine;

public class TrophyCell : MonoBehaviour {
	private const string prefabName = "cell_trophies_item";
	
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public UILabel unlockedLabel;
	private string key;
	
	public static GameObject Create(string key, Transform parent) {
		GameObject go = null;
		
		// Only create info if the cell is visible, ie hidden is false or if KEY has been unlocked then we can show it.
		TrophyDefinition def = PlayerProfile.Profile.TrophyCollection.GetDefinition(key);
		if (def != null) {
			bool isUnlocked = PlayerProfile.Profile.TrophyCollection.IsTrophyUnlocked(key);
			// Only create the cell if it's not a hidden trophy.
			if (isUnlocked || !def.isHidden) {
				// Create the basic cell.
				go = Instantiate(Resources.Load(prefabName)) as GameObject;
				go.transform.parent        = parent;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale    = Vector3.one;
				go.transform.localRotation = Quaternion.identity;
				TrophyCell cell = go.GetComponent<TrophyCell>();
				if (cell != null) {
				// Update with the personalized information.
					// If it's unlocked or not secret we show the information.
					if (isUnlocked || !def.isSecret) {
						cell.titleLabel.text = def.title;
						cell.descriptionLabel.text = def.description;
						if (isUnlocked) {
							string unlockedDate = PlayerProfile.Profile.TrophyCollection.DateTrophyUnlocked(key);
							if (unlockedDate == null) { unlockedDate = string.Empty; }
							cell.unlockedLabel.text    = string.Format("Unlocked {0}!", unlockedDate);
							cell.titleLabel.color = Color.white;
							cell.descriptionLabel.color = Color.white;
						}
						else {
							Destroy(cell.unlockedLabel.gameObject);
							cell.titleLabel.color = Color.grey;
							cell.descriptionLabel.color = Color.grey;
						}
					}
					else {
						cell.titleLabel.text = "?";
						cell.descriptionLabel.text = "It's a secret!";
						Destroy(cell.unlockedLabel.gameObject);
						cell.titleLabel.color = Color.grey;
						cell.descriptionLabel.color = Color.grey;
					}
				}
			}
		}
		
		return go;
	}
}
