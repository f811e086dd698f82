/*
 * Stands for one level on the campaign map. It looks up its level description by key and colours
 * its link, dot and label by unlock state. It shows the best star rating found across the level's
 * game types. On click it selects itself and asks the map panel to show a panel for the level.
 * While enabled it listens for upgrade unlocks so the cell turns red when its level's unlock key
 * is unlocked.
 */
using UnityEngine;

public class MapCell : MonoBehaviour {
	public string levelKey;
	public UISprite cursor;
	public UISprite mapDot;
	public UILabel label;
	public UISprite linkToPreviousLevel;
	public MapMenuPanel panel;
	
	public UIStarsIndicator starsIndicator;
	public UILabel starsIndicatorLabel;
	
	private LevelDescription levelDescription;
		
	void Awake() {
		// Until the level01 trophy is unlocked, every cell other than level01 destroys itself, so
		// only the first level is shown.
		if (!PlayerProfile.Profile.IsTrophyUnlocked("level01") && levelKey.CompareTo("level01") != 0) {
			Destroy(this.gameObject);
		}
	}
	
	void Start () {
		// The description is loaded lazily, either here or in Select, whichever runs first.
		if (levelDescription == null) {
			levelDescription = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(levelKey);
		}
		
		if (levelDescription == null) return;
		label.text = levelDescription.levelTitle;

		if (levelDescription != null && isUnlocked()) {
			linkToPreviousLevel.color = Color.red;
		} else {
			// A locked level is drawn in black if it is auto-unlocked or IS_GOLD is true;
			// otherwise its link and dot are greyed and faded.
			if (levelDescription.isAutoUnlocked || PlayerProfile.Profile.IS_GOLD()) {
				linkToPreviousLevel.color = Color.black;
				mapDot.color = Color.black;
			} else {
				linkToPreviousLevel.color = new Color(0, 0, 0, 0.3f);
				mapDot.color = new Color(0.3f, 0.30f, 0.4f, 1.0f);
			}

			label.color = Color.black;
		}
		
		
		// Show best stars earned thus far
		int bestStars = 0;
		GameType.DIFFICULTY bestDifficulty = GameType.DIFFICULTY.EASY;
		foreach (GameTypeDefinition def in levelDescription.gameTypes.gameTypeDefinitions) {
			Campaign.ModeRecord record = PlayerProfile.ActiveCampaign.getRecord(this.levelKey, def.duration, def.mode);
			// The highest value wins and ties keep the earlier game type. A best bestStarsTimesTwo
			// of 7 sets the indicator to 0.7.
			if (record != null && record.bestStarsTimesTwo > bestStars) {
				bestStars = record.bestStarsTimesTwo;
				bestDifficulty = record.bestStarsDifficulty;
			}
		}
		if (bestStars > 0) {
			starsIndicator.Value = ((float)bestStars / 10f);
			starsIndicator.enabled = true;

			starsIndicatorLabel.text = string.Format("({0})", GameType.DifficultyString(bestDifficulty));
			starsIndicatorLabel.enabled = true;
		} else {
			starsIndicator.enabled = false;
			starsIndicatorLabel.enabled = false;
		}
	}
	
	void OnClick() {
		PlayerHints.Instance.reportButDontUnlockHint("selectlevel");
		Select();

	}
	
	void OnEnable() {
		PlayerProfile.Profile.Upgrades.UpgradeUnlockedEvent += new Upgrades.UpgradeUnlockedDelegate(UpgradeListener);
	}
	
	void OnDisable () {
		PlayerProfile.Profile.Upgrades.UpgradeUnlockedEvent -= new Upgrades.UpgradeUnlockedDelegate(UpgradeListener);
	}
	
	public void Select() {
		if (levelDescription == null) {
			levelDescription = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(levelKey);
		}
		
		if (levelDescription == null) return;
		
		// Make sure this cell is selected, and all others aren't
		MapCell[] cells = FindObjectsOfType(typeof(MapCell)) as MapCell[];
		foreach (MapCell cell in cells) {
			cell.OnDeselected();
		}
		this.OnSelected();

		panel.ShowSelectionPanel(levelDescription);
		
	}
	
	public void OnSelected() {
		cursor.enabled = true;
	}
	
	public void OnDeselected() {
		cursor.enabled = false;
	}
	
	protected bool isUnlocked() {
		if (string.IsNullOrEmpty(levelDescription.levelUnlockKey)
			|| PlayerProfile.Profile.IsUpgradeUnlocked(levelDescription.levelUnlockKey, 1)) {
			return true;
		}
		
		return false;
	}
	
	public void UpgradeListener(string upgrade, int level) {
		// The key is compared ignoring case, and a level of 0 does not trigger the change.
		if (levelDescription != null && !string.IsNullOrEmpty(levelDescription.levelUnlockKey)
			&& upgrade.ToLower().CompareTo(levelDescription.levelUnlockKey.ToLower()) == 0 && level > 0) {
			linkToPreviousLevel.color = Color.red;
			linkToPreviousLevel.enabled = true;
			label.color = Color.white;
			mapDot.color = Color.red;
		}
	}
}
