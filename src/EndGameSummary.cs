/*
 * The end-of-level results dialog: win or loss, the stars and credits GameType awarded, the final
 * wave (the horde score), the trophies unlocked in this level, and the ways on: play again, the
 * next level when it is open, or back to the bridge, the map or the store.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Create instantiates the dialog and sets its trophy keys before Unity runs Start. Start then
/// reads GameType's results, fills the labels and removes the next button when no next level is
/// open. The click handlers are hooked in OnEnable and unhooked in OnDisable. The bridge, map and
/// store buttons record the post-game destination with GameType and load "mainmenu", whose scene
/// then reads that destination.
/// </summary>
public class EndGameSummary : MonoBehaviour
{
	public UILabel titleLabel;
	public UILabel creditsLabel;
	public UILabel waveLabel;
	public UILabel trophiesLabel;
	public UIStarsIndicator starsIndicator;

	public UIButtonDelegate retryButton;
	public UIButtonDelegate nextButton;
	public UIButtonDelegate bridgeButton;
	public UIButtonDelegate mapButton;
	public UIButtonDelegate storeButton;

	/// <summary>
	/// Only Create sets this, and Start iterates it, so the dialog must come from Create.
	/// </summary>
	[System.NonSerialized]
	public HashSet<string> unlockedTrophies;

	private string nextLevelKey;

	void Start()
	{
		GameType gameType = GameType.Instance;
		GameType.Results results = gameType.GameResults;

		titleLabel.text = results.win ? "VICTORY" : "DEFEAT";
		creditsLabel.text = string.Format("{0} CREDITS", results.creditsAwarded);
		waveLabel.text = string.Format("WAVE {0}", results.finalWave);
		// Half-stars divided by ten give stars out of five: 6 half-stars are 3 stars, shown as
		// 0.6.
		starsIndicator.Value = results.starsAwardedTimesTwo / 10f;

		List<string> titles = new List<string>();
		foreach (string key in unlockedTrophies) {
			TrophyDefinition def = PlayerProfile.Profile.TrophyCollection.GetDefinition(key);
			// A trophy with no definition shows its raw key.
			titles.Add(def != null ? def.title : key);
		}
		trophiesLabel.text = string.Join("\n", titles.ToArray());

		nextLevelKey = results.win ? OpenNextLevel(gameType.LevelKey) : null;
		if (nextLevelKey == null) {
			// OnEnable already hooked OnNext on this button, so it is nulled here to make
			// OnDisable skip the unhook.
			Destroy(nextButton.gameObject);
			nextButton = null;
		}
	}

	/// <summary>
	/// The first of the level's next levels that the player may play now.
	/// </summary>
	private static string OpenNextLevel(string levelKey)
	{
		LevelDescriptions levels = PlayerProfile.ActiveCampaign.LevelDescriptions;
		LevelDescription level = levels.Get(levelKey);
		if (level == null || level.nextLevelKeys == null) {
			return null;
		}
		// The list order decides: the first playable key wins, and keys missing from the campaign
		// are skipped.
		foreach (string key in level.nextLevelKeys) {
			LevelDescription next = levels.Get(key);
			// A level is open when it is auto-unlocked, the player is gold, it has no unlock key,
			// or that key's upgrade is unlocked.
			if (next != null && (next.isAutoUnlocked || PlayerProfile.Profile.IS_GOLD() ||
			                     string.IsNullOrEmpty(next.levelUnlockKey) || PlayerProfile.Profile.IsUpgradeUnlocked(next.levelUnlockKey))) {
				return next.key;
			}
		}
		return null;
	}

	void OnEnable()
	{
		retryButton.OnClickEvent += OnRetry;
		if (nextButton != null) nextButton.OnClickEvent += OnNext;
		bridgeButton.OnClickEvent += OnBridge;
		mapButton.OnClickEvent += OnMap;
		storeButton.OnClickEvent += OnStore;
	}

	void OnDisable()
	{
		retryButton.OnClickEvent -= OnRetry;
		if (nextButton != null) nextButton.OnClickEvent -= OnNext;
		bridgeButton.OnClickEvent -= OnBridge;
		mapButton.OnClickEvent -= OnMap;
		storeButton.OnClickEvent -= OnStore;
	}

	void OnRetry()
	{
		GameType.Instance.Restart();
	}

	void OnNext()
	{
		GameType.Instance.StartNext(nextLevelKey);
	}

	void OnBridge()
	{
		ReturnTo(GameType.POSTGAME_DESTINATION.BRIDGE);
	}

	void OnMap()
	{
		ReturnTo(GameType.POSTGAME_DESTINATION.MAP);
	}

	void OnStore()
	{
		ReturnTo(GameType.POSTGAME_DESTINATION.STORE);
	}

	private void ReturnTo(GameType.POSTGAME_DESTINATION destination)
	{
		GameType.Instance.PostgameDestination = destination;
		// Time.timeScale outlasts scene loads, so it is reset before the bridge loads.
		Time.timeScale = 1;
		Application.LoadLevel("mainmenu");
	}

	public static GameObject Create(HashSet<string> unlockedTrophies)
	{
		// A missing prefab gives null, and the caller receives that null.
		GameObject dialog = Instantiate(Resources.Load("EndGameSummary")) as GameObject;
		if (dialog != null) {
			dialog.GetComponent<EndGameSummary>().unlockedTrophies = unlockedTrophies;
		}
		return dialog;
	}
}
