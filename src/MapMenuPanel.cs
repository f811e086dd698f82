/*
 * Runs the campaign map screen. On focus it tints the background, centres the map on the
 * campaign's current level and tweens the zoomed-up widgets in; transition out reverses the tint
 * and widgets and removes sub-panels. Sub-panels are children of attachPanel, and each path that
 * shows one destroys the existing children first. panelIn turns off the colliders under this
 * object, and hideAllPanels and cancelPanel turn them back on. ShowSelectionPanel chooses a resume
 * panel when a saved game exists for the level and a selection panel otherwise.
 */
using UnityEngine;

public class MapMenuPanel : MainMenuPanel {
	public GameObject resumePanelTemplate;
	public GameObject selectionPanelTemplate;
	public GameObject mapBackground;
	
	public Transform attachPanel;
	public Transform [] zoomedUpWidgets;
	public Transform scrollingMap;
	public Transform centerMapDot;
	
	public string defaultLevel;
	public UILabel touchToScrollLabel;
	public UILabel selectAFacilityLabel;
	
	[System.NonSerialized] public LevelDescription selectedLevelDescription;
	
	public override void Start () {
		base.Start();
		
		// Prepare up widgets by disabling them
		if (!doNotFocus) {
			enableZoomUpWidgets(false);
		}		

		// The scroll and selection hints only appear once the level01 trophy is unlocked, which is
		// also when MapCell stops hiding the other levels.
		touchToScrollLabel.enabled = PlayerProfile.Profile.IsTrophyUnlocked("level01");
		selectAFacilityLabel.enabled = PlayerProfile.Profile.IsTrophyUnlocked("level01");

    }    	
	
	public override void transitionIn() {
		TweenColor.Begin(mapBackground,
						3.0f,
						Color.white);
		
		// Selecting the current level also scrolls the map so its cell is centred.
		selectedLevelDescription = PlayerProfile.ActiveCampaign.CurrentLevel;
		if (selectedLevelDescription != null) {
			selectALevel(selectedLevelDescription.key);
		} 
			
		enableZoomUpWidgets(true);
		
		touchToScrollLabel.enabled = PlayerProfile.Profile.IsTrophyUnlocked("level01");
		selectAFacilityLabel.enabled = PlayerProfile.Profile.IsTrophyUnlocked("level01");

		base.transitionIn ();
	}

	public override void setFocusToImmediate() {
		TweenColor.Begin(mapBackground, 0.0f, Color.white);
		
		selectedLevelDescription = PlayerProfile.ActiveCampaign.CurrentLevel;
		if (selectedLevelDescription != null) {
			selectALevel(selectedLevelDescription.key);
		} 
			
		enableZoomUpWidgets(true);
		
		touchToScrollLabel.enabled = PlayerProfile.Profile.IsTrophyUnlocked("level01");
		selectAFacilityLabel.enabled = PlayerProfile.Profile.IsTrophyUnlocked("level01");
		base.setFocusToImmediate();
	}
	
	public override void transitionOut() {
		TweenColor.Begin(mapBackground,
						3.0f,
						Color.red);
		
		enableZoomUpWidgets(false);
		hideAllPanels();
		base.transitionOut();
	}
	
	public void enableAllWidgets(Transform widget, bool enable) {
		// Switches every active collider in this panel's hierarchy, which blocks map input while a
		// sub-panel is open.
		Collider[] colliders = GetComponentsInChildren<Collider>();
		
		foreach (Collider c in colliders) {
			c.enabled = enable;
		}
	}
	
	protected void enableZoomUpWidgets(bool shouldEnable) {
		enableUpWidgets(zoomedUpWidgets, shouldEnable);
	}
	
	protected void enableUpWidgets(Transform [] widgets, bool shouldEnable) {
				
		foreach (Transform widget in widgets) {
			enableUpWidget(widget, shouldEnable);
		}
	}
	
	protected void enableUpWidget(Transform widget, bool shouldEnable) {
		TweenPosition tweenPos = widget.GetComponent<TweenPosition>(); 
		if (tweenPos == null) {
			tweenPos = widget.gameObject.AddComponent<TweenPosition>();
		}
		
		// Widgets start 800 units above the tween's target. Play(true) moves them from that offset
		// toward the tween's to position, and Play(false) plays them back toward the offset.
		tweenPos.from = new Vector3(0, 800f, 0);
		tweenPos.duration = transitionDuration;
		tweenPos.style = UITweener.Style.Once;
		
		// This is how we bring something back
		tweenPos.Play(shouldEnable);
	}
	
	public GameObject panelIn(GameObject panel) {
		// Destroy is deferred, so the old panel stays in the hierarchy until the end of the frame
		// while the new one is added.
		foreach (Transform t in attachPanel) {
			Destroy(t.gameObject);
		}
		enableAllWidgets(this.transform, false);
		
		GameObject newPanel = Instantiate(panel) as GameObject;
		newPanel.transform.parent = attachPanel;
		newPanel.transform.localPosition = Vector3.zero;
		newPanel.transform.localRotation = Quaternion.identity;
		newPanel.transform.localScale = Vector3.one;
		
		return newPanel;
	}
	
	public void hideAllPanels() {
		foreach (Transform t in attachPanel) {
			Destroy(t.gameObject);
		}

		enableAllWidgets(this.transform, true);
	}

	public void cancelPanel() {
		foreach (Transform t in attachPanel) {
			Destroy(t.gameObject);
		}
		
		// Selecting again calls MapCell.Select, which rebuilds the panel for this level through
		// ShowSelectionPanel.
		if (selectedLevelDescription != null) {
			this.selectALevel(selectedLevelDescription.key);
		}
    	enableAllWidgets(this.transform, true);
    }
	
	public void selectALevel(string level) {
		MapCell[] cells = FindObjectsOfType(typeof(MapCell)) as MapCell[];
		
		foreach (MapCell cell in cells) {
			// Only the cell's key is lowercased, so a level argument that contains capitals
			// matches no cell.
			if (cell.levelKey.ToLower().CompareTo(level) == 0) {
				cell.Select();
				
				// Shifts the scrolling map so the cell sits on centerMapDot; a dot at (0,0) and a
				// cell at (200,50) move the map to (-200,-50), keeping the map's z.
				Vector3 mapPos = centerMapDot.localPosition - cell.transform.localPosition;
				mapPos.z = scrollingMap.transform.localPosition.z;
				
				scrollingMap.transform.localPosition = mapPos;
			} else {
				cell.OnDeselected();
			}
		}
	}
	
	public void ShowSelectionPanel(LevelDescription level) {
		foreach (Transform t in attachPanel) {
			Destroy(t.gameObject);
		}
		
		if (GameType.CheckForSavedGame(level.key)) {
			ResumePanel.Create (level, resumePanelTemplate, attachPanel);
		} else {
			SelectPanel.Create (level, selectionPanelTemplate, attachPanel);
		}

		
		selectedLevelDescription = level;
		// Records the level as previewed in the active campaign.
		PlayerProfile.ActiveCampaign.reportGamePreview(level.key);
	}
}
