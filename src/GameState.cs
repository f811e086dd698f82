/*
 * The level's controller, on the object "GameState" beside CharacterManager and
 * AICivilianCoordinator. It binds GameType's rules for the level, starts a new game or restores the
 * saved one, plays the waves on the spawnpoints, keeps the resource balance, buys and recycles
 * player units, passes kills, stuns, resurrections and exits on to the units, keeps the strike
 * teams and weapon pods charging, and shows the end-game dialog once GameType has decided the game.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Unity adds the CharacterManager and AICivilianCoordinator when GameState is added. The unit
/// handlers below need this, since they reach CharacterManager with GetComponent on this object and
/// never check for null.
/// </summary>
[RequireComponent(typeof(CharacterManager), typeof(AICivilianCoordinator))]
public class GameState : MonoBehaviour, IPersistent
{
	public delegate void ResourceCountDelegate(float resourceCount);
	public delegate void WaveDelegate(int wave);
	public delegate void GameStateDelegate();
	public delegate void CiviliansRemainingDelegate(int remaining);
	public delegate void ResourceSpawnRequestDelegate(float resourceValue, ResourceCollectableDefinition definition, Vector3 position, Quaternion rotation);
	public delegate void UnitDelegate(GameObject who);
	public delegate void UnitPurchaseDelegate(GameObject who, Transform at);

	public event ResourceCountDelegate ResourceCountChanged;
	public event WaveDelegate WaveStarted;
	public event WaveDelegate WaveEnded;
	public event GameStateDelegate ScalpRedeemedNotification;
	public event GameStateDelegate SavedGameLoaded;
	public event GameStateDelegate NewGameStarted;
	public event GameStateDelegate NewGameCreated;
	public event GameStateDelegate CivilianExitedSafely;
	public event CiviliansRemainingDelegate CivilianExitedCarriedAway;
	public event GameStateDelegate ItemExitedCarriedAway;
	/// <summary>
	/// Raised only by ReportResourceSpawnRequest. If no handler is bound, a raider's loot request
	/// is dropped and nothing spawns.
	/// </summary>
	public event ResourceSpawnRequestDelegate ReportResourceSpawnRequestNotification;
	public event UnitDelegate RaiderCreatedNotification;
	public event UnitDelegate RecyclePlayerUnitNotification;
	public event UnitPurchaseDelegate PurchasePlayerUnitNotification;

	private const string savePassPhrase = "SAVE_STORE_KEY_PLACEHOLDER";
	/// <summary>
	/// Supply keys that Mount spends, one pod per successful mount.
	/// </summary>
	private const string laserPodsKey = "laser_pods";
	private const string missilePodsKey = "missile_pods";
	private const string radarPodsKey = "radar_pods";
	/// <summary>
	/// Supply key that CallDropShip spends, one mission per launch.
	/// </summary>
	private const string strikeTeamsKey = "strike_teams";

	// level settings
	public Team playerTeam;
	/// <summary>
	/// Credited only when a new game starts; a restored game keeps its saved balance instead.
	/// </summary>
	public float startingResources = 0f;
	/// <summary>
	/// Seconds from startGame to the first wave.
	/// </summary>
	public float firstWaveDelay = 5f;
	/// <summary>
	/// Seconds from the end of one wave to the start of the next. Load also uses it when a save
	/// lacks secondsUntilNextWave.
	/// </summary>
	public float waveInterval = 10f;
	public float humanDesperationFactor = 1f;
	/// <summary>
	/// The fraction by which difficulty grows for each full round a horde has finished (see
	/// PlayNextWave).
	/// </summary>
	public float hordeDifficultyStep = 0.25f;
	public bool LevelIsPodTutorial = false;
	public bool EnableBoresight = true;
	/// <summary>
	/// A Resources path that CreateTutorialObject instantiates; when it is null or empty, no
	/// tutorial object is made.
	/// </summary>
	public string tutorialPrefab;
	/// <summary>
	/// Without this list, a saved game restores this state but not its saved objects.
	/// </summary>
	public ObjectReferenceList savedObjectPrefabs;

	// strike teams, by the StrikeTeam indices, and weapon pods, by the PodMount indices
	public string[] strikeTeamDropShips = { "CivDropship1", "Dropship1", "Dropship1", "Dropship1", "Dropship1", "Dropship1" };
	/// <summary>
	/// Awake reads this array by each drop-ship index, so it must be at least as long as
	/// strikeTeamDropShips.
	/// </summary>
	public string[] strikeTeamUnlockKeys = { null, null, "sortie_bravo", "sortie_charlie", "sortie_delta", "sortie_echo" };
	public int strikeTeamRechargeWaves = 3;
	/// <summary>
	/// Read by PodMount.LASER, RADAR and MISSILE, so it needs an entry for each of them.
	/// </summary>
	public string[] podUnlockKeys = { null, null, null };
	public float podRechargeSeconds = 60f;

	/// <summary>
	/// Handed to every spawnpoint on each wave. It is not saved.
	/// </summary>
	[System.NonSerialized] public float currentSpeedFactor = 1f;
	[System.NonSerialized] public int civiliansSafe = 0;

	/// <summary>
	/// Awake sets it. The Instance getter fills it when it is empty, and OnDestroy clears it only
	/// when it still points to this object.
	/// </summary>
	private static GameState instance = null;

	private float resourceBalance;
	private int wave = 0;
	private bool isTicking = false;
	private bool waveInProgress = false;
	private float secondsUntilNextWave = 0f;
	private int civilianCount = 0;
	private int nextID = 0;
	private bool gameOver = false;
	private StrikeTeam[] strikeTeams;
	private Spawnpoint[] spawnpoints;
	private PodMount[] pods;
	private HashSet<string> trophiesAtStart;
	/// <summary>
	/// Holds every unit, civilian and collectable already killed, exited or consumed. The handlers
	/// use it to ignore a second report of the same object, and AnyRaiderAlive uses it to skip
	/// raiders whose objects still exist.
	/// </summary>
	private readonly HashSet<GameObject> departed = new HashSet<GameObject>();

	public static GameState Instance {
		get {
			// Falls back to the active object named "GameState" for callers that run before Awake.
			// Returns null when there is no such object or it has no GameState.
			if (instance == null) {
				GameObject go = GameObject.Find("GameState");
				if (go != null) {
					instance = go.GetComponent<GameState>();
				}
			}
			return instance;
		}
	}

	#region properties
	public bool IsTicking {
		get { return isTicking; }
	}

	public int Wave {
		get { return wave; }
	}

	public float ResourceBalance {
		get { return resourceBalance; }
	}

	public StrikeTeam[] StrikeTeams {
		get { return strikeTeams; }
	}
	#endregion

	#region MonoBehaviour
	void Awake() {
		instance = this;
		// Builds one strike team per drop-ship entry.
		strikeTeams = new StrikeTeam[strikeTeamDropShips.Length];
		for (int i = 0; i < strikeTeams.Length; i++) {
			strikeTeams[i] = new StrikeTeam(string.Format("StrikeTeam{0}", i), strikeTeamDropShips[i], strikeTeamUnlockKeys[i], strikeTeamRechargeWaves);
		}
		// The code elsewhere indexes pods by PodMount.LASER, RADAR and MISSILE, so this order must
		// match the values of those constants. Awake runs before Start, Store and Load, all of
		// which loop over these arrays.
		pods = new PodMount[] {
			new PodMount("LaserPod", podUnlockKeys[PodMount.LASER], podRechargeSeconds),
			new PodMount("RadarPod", podUnlockKeys[PodMount.RADAR], podRechargeSeconds),
			new PodMount("MissilePod", podUnlockKeys[PodMount.MISSILE], podRechargeSeconds)
		};
	}

	/// <summary>
	/// Reads the rules of the saved game GameType names, binds the level's rules, then restores
	/// that game, or starts a new one. Outside a tutorial the new game starts at once; a tutorial
	/// starts it itself.
	/// </summary>
	void Start() {
		GameType gameType = GameType.Instance;
		// Found once. FindObjectsOfType returns only active objects, so a spawnpoint that becomes
		// active later never plays a wave.
		spawnpoints = FindObjectsOfType(typeof(Spawnpoint)) as Spawnpoint[];
		NVStore savedGame = null;
		if (!string.IsNullOrEmpty(gameType.savedGameName)) {
			savedGame = getSavedGameStore(gameType.savedGameName);
			// If the read fails or GameType rejects the saved rules, the save is dropped and a new
			// game starts.
			if (!savedGame.Read() || !gameType.Load(savedGame.Root)) {
				savedGame = null;
			}
		}
		gameType.Bind(this);
		gameType.GameIsWon += OnGameOver;
		gameType.GameIsLost += OnGameOver;
		// A snapshot taken so that OnGameOver reports only the trophies unlocked during this
		// level.
		trophiesAtStart = UnlockedTrophies();

		// LoadSavedGame fails when the store has no GameState group; execution then falls through
		// to a fresh game.
		if (savedGame != null && LoadSavedGame(savedGame)) {
			if (SavedGameLoaded != null) { SavedGameLoaded(); }
			return;
		}

		resourceBalance = startingResources;
		foreach (StrikeTeam team in strikeTeams) { team.OnNewGame(); }
		foreach (PodMount pod in pods) { pod.OnNewGame(); }
		// Broadcast from each root object, so every active object in the level gets OnNewGame
		// once.
		SendToAll("OnNewGame");
		if (NewGameCreated != null) { NewGameCreated(); }
		PlayerProfile.ActiveCampaign.reportGameStart(gameType.LevelKey, gameType.Duration, gameType.Mode);
		// Announces the starting balance so listeners show it before anything is bought.
		if (ResourceCountChanged != null) { ResourceCountChanged(resourceBalance); }

		// In a tutorial the clock stays stopped until something calls startGame.
		if (gameType.Mode != GameType.MODE.TUTORIAL) {
			startGame();
		}
	}

	void OnDestroy() {
		GameType gameType = GameType.InstanceOrNull;
		if (gameType != null) {
			gameType.Unbind(this);
			gameType.GameIsWon -= OnGameOver;
			gameType.GameIsLost -= OnGameOver;
		}
		// A newer GameState that has already run Awake keeps its place as the instance.
		if (instance == this) {
			instance = null;
		}
	}

	void Update() {
		if (!isTicking) {
			return;
		}
		float deltaT = Config.ToTimestep(Time.deltaTime);
		// Strike teams and pods recharge only while the clock runs.
		foreach (StrikeTeam team in strikeTeams) { team.Update(deltaT); }
		foreach (PodMount pod in pods) { pod.Update(deltaT); }

		if (waveInProgress) {
			// A wave ends only when no spawnpoint is still playing and every raider and pilot is
			// dead or has departed. Each frame of a wave therefore searches the scene for them.
			if (!AnySpawnpointPlaying() && !AnyRaiderAlive()) {
				waveInProgress = false;
				secondsUntilNextWave = waveInterval;
				if (WaveEnded != null) { WaveEnded(wave); }
			}
		} else if (!gameOver) {
			secondsUntilNextWave -= deltaT;
			// After the gap, a wave plays while the list has waves left. A horde keeps going past
			// the last wave. With no matching waves and no horde, no wave ever plays.
			if (secondsUntilNextWave <= 0f && (wave < WaveCount() || GameType.Instance.Duration == GameType.DURATION.HORDE)) {
				PlayNextWave();
			}
		}
	}

	void OnApplicationQuit() {
		// SaveGame skips a game that is over or not ticking, so quitting saves only a game in
		// play.
		SaveGame();
	}
	#endregion

	#region game flow
	/// <summary>
	/// Starts the clock: the civilians go to work and the first wave comes after its delay.
	/// </summary>
	public void startGame() {
		// Repeated calls are ignored, so the clock and first-wave delay start once.
		if (isTicking) {
			return;
		}
		isTicking = true;
		secondsUntilNextWave = firstWaveDelay;
		// Only civilians that exist now get OnGameStart; civilians restored by a saved game never
		// get it.
		foreach (AICivilian civilian in FindObjectsOfType(typeof(AICivilian)) as AICivilian[]) {
			civilian.SendMessage("OnGameStart", SendMessageOptions.DontRequireReceiver);
		}
		if (NewGameStarted != null) { NewGameStarted(); }
	}

	private void PlayNextWave() {
		wave++;
		int waveCount = WaveCount();
		int waveToPlay = wave;
		float difficulty = GameType.Instance.DifficultyFactor;
		// With 5 waves and a step of 0.25, wave 7 plays wave (6 % 5) + 1 = 2 at difficulty × (1 +
		// 0.25 × (6 / 5 = 1)) = 1.25. Wave 11 plays wave 1 at ×1.5. The division is integer
		// division.
		if (waveCount > 0 && wave > waveCount) {
			// a horde goes round the waves again, harder each time
			waveToPlay = (wave - 1) % waveCount + 1;
			difficulty *= 1f + hordeDifficultyStep * ((wave - 1) / waveCount);
		}
		foreach (Spawnpoint spawnpoint in spawnpoints) {
			spawnpoint.playWave(waveToPlay, difficulty, currentSpeedFactor);
		}
		// Strike teams get the raw wave number, not the wrapped one.
		foreach (StrikeTeam team in strikeTeams) { team.NewWave(wave); }
		waveInProgress = true;
		if (WaveStarted != null) { WaveStarted(wave); }
	}

	/// <summary>
	/// The most waves any spawnpoint holds for the current duration and mode.
	/// </summary>
	private int WaveCount() {
		// Only configurations whose modes list the current duration and mode together are counted,
		// and incomplete ones are skipped. For example, matching lists of 5 and 8 waves give 8.
		int count = 0;
		GameType gameType = GameType.Instance;
		foreach (Spawnpoint spawnpoint in spawnpoints) {
			if (spawnpoint.waveDefinitions == null) { continue; }
			foreach (Spawnpoint.WaveConfiguration cfg in spawnpoint.waveDefinitions) {
				if (cfg.modes == null || cfg.waves == null) { continue; }
				foreach (DurationModePair pair in cfg.modes.list) {
					if (pair.duration == gameType.Duration && pair.mode == gameType.Mode) {
						count = Mathf.Max(count, cfg.waves.waveCollection.Count);
					}
				}
			}
		}
		return count;
	}

	private bool AnySpawnpointPlaying() {
		foreach (Spawnpoint spawnpoint in spawnpoints) {
			if (spawnpoint.IsPlaying) { return true; }
		}
		return false;
	}

	private bool AnyRaiderAlive() {
		foreach (AIRaider raider in FindObjectsOfType(typeof(AIRaider)) as AIRaider[]) {
			if (raider.State != AIRaider.AI_STATE.DEAD && !departed.Contains(raider.gameObject)) { return true; }
		}
		foreach (AIPilot pilot in FindObjectsOfType(typeof(AIPilot)) as AIPilot[]) {
			if (pilot.State != AIPilot.AI_STATE.DEAD && !departed.Contains(pilot.gameObject)) { return true; }
		}
		return false;
	}

	private void OnGameOver() {
		// Both GameIsWon and GameIsLost lead here; the flag lets only the first call act.
		if (gameOver) {
			return;
		}
		gameOver = true;
		// Stopping the clock also stops waves, recharging and saving.
		isTicking = false;
		HashSet<string> unlocked = UnlockedTrophies();
		// Leaves only the trophies unlocked since Start. Without a HUD, no dialog is shown.
		unlocked.ExceptWith(trophiesAtStart);
		if (HudInterface.Instance != null) {
			HudInterface.Instance.showEndGameDialog(unlocked);
		}
	}

	private static HashSet<string> UnlockedTrophies() {
		HashSet<string> unlocked = new HashSet<string>();
		Trophies trophies = PlayerProfile.Profile.TrophyCollection;
		foreach (string key in trophies.GetTrophyKeys()) {
			if (trophies.IsTrophyUnlocked(key)) { unlocked.Add(key); }
		}
		return unlocked;
	}

	/// <summary>
	/// The player leaves the level for the bridge: a game still in play is saved to resume later.
	/// </summary>
	public void OnExitGame() {
		// Saves first, because SaveGame skips a game that is not ticking.
		SaveGame();
		isTicking = false;
	}

	private void SendToAll(string message) {
		foreach (GameObject go in FindObjectsOfType(typeof(GameObject)) as GameObject[]) {
			// Only root objects get the message, since BroadcastMessage already reaches their
			// children. Sending to every object would deliver it to each child more than once.
			if (go.transform.parent == null) {
				go.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void CreateTutorialObject() {
		if (!string.IsNullOrEmpty(tutorialPrefab)) {
			Instantiate(Resources.Load(tutorialPrefab));
		}
	}

	public int GetNextID() {
		// Pre-increment makes the first ID 1. nextID is saved, so IDs keep counting after a load.
		return ++nextID;
	}
	#endregion

	#region resources
	public void creditPlayerResources(float amount) {
		// A negative amount debits the balance. This method sets no floor; purchasePlayerUnit
		// checks affordability before it calls here.
		resourceBalance += amount;
		if (ResourceCountChanged != null) { ResourceCountChanged(resourceBalance); }
	}

	public GameObject SpawnResource(float resourceValue, ResourceCollectableDefinition definition, Vector3 position, Quaternion rotation) {
		GameObject resource = ResourceCollectable.SpawnResource(definition, position, rotation);
		if (resource != null) {
			ResourceCollectable collectable = resource.GetComponent<ResourceCollectable>();
			// The value is set only when the spawned object has a ResourceCollectable. Returns
			// null if nothing spawned.
			if (collectable != null) {
				collectable.VALUE = resourceValue;
			}
		}
		return resource;
	}

	/// <summary>
	/// A dead raider's loot: where it lands is the level's rule, which GameType binds.
	/// </summary>
	public void ReportResourceSpawnRequest(float resourceValue, ResourceCollectableDefinition definition, Vector3 position, Quaternion rotation) {
		if (ReportResourceSpawnRequestNotification != null) {
			ReportResourceSpawnRequestNotification(resourceValue, definition, position, rotation);
		}
	}

	/// <summary>
	/// A civilian brought a collectable home: plain resources are credited to the balance, a
	/// skull counts towards victory, and an upgrade, supply or credit collectable unlocks what its
	/// key names.
	/// </summary>
	public void RedeemCollectable(GameObject collectableObject) {
		ResourceCollectable collectable = collectableObject.GetComponent<ResourceCollectable>();
		if (collectable == null) {
			return;
		}
		// An object without a ResourceCollectable, or a type not listed here, redeems nothing.
		switch (collectable.collectableType) {
		case ResourceCollectable.COLLECTABLE_TYPE.RESOURCES:
			creditPlayerResources(collectable.VALUE);
			break;
		case ResourceCollectable.COLLECTABLE_TYPE.SCALP:
			if (ScalpRedeemedNotification != null) { ScalpRedeemedNotification(); }
			break;
		case ResourceCollectable.COLLECTABLE_TYPE.UPGRADE:
			PlayerProfile.Profile.Upgrades.UnlockLevel(collectable.upgradeKey, collectable.upgradeValue);
			break;
		case ResourceCollectable.COLLECTABLE_TYPE.SUPPLIES:
			PlayerProfile.Profile.Supplies.UnlockOffer(collectable.upgradeKey);
			break;
		case ResourceCollectable.COLLECTABLE_TYPE.CREDITS:
			PlayerProfile.Profile.Credits.UnlockCredit(collectable.upgradeKey);
			break;
		}
	}
	#endregion

	#region units
	public void OnRaiderCreated(GameObject raider) {
		if (RaiderCreatedNotification != null) { RaiderCreatedNotification(raider); }
	}

	/// <summary>
	/// Builds the unit at the given point when the balance covers its value.
	/// </summary>
	public GameObject purchasePlayerUnit(GameObject template, Transform at) {
		Character character = template.GetComponent<Character>();
		// A template without a Character costs nothing. A cost equal to the balance is allowed, so
		// 100 against 100 leaves 0.
		float cost = character != null ? character.unitValue : 0f;
		if (cost > resourceBalance) {
			return null;
		}
		// The debit goes through creditPlayerResources, so ResourceCountChanged reports the new
		// balance.
		creditPlayerResources(-cost);
		GameObject unit = GetComponent<CharacterManager>().SpawnCharacter(template, at, playerTeam);
		if (PurchasePlayerUnitNotification != null) { PurchasePlayerUnitNotification(unit, at); }
		return unit;
	}

	public void recyclePlayerUnit(GameObject unit) {
		// Listeners are told before the unit is destroyed. Nothing is refunded here.
		if (RecyclePlayerUnitNotification != null) { RecyclePlayerUnitNotification(unit); }
		GetComponent<CharacterManager>().DestroyCharacter(unit);
	}

	public void preKillUnit(GameObject unit, Team killingTeam) {
		unit.SendMessage("onKilled", SendMessageOptions.DontRequireReceiver);
	}

	public void postKillUnit(GameObject unit) {
		// A second kill report for the same object does nothing.
		if (!departed.Add(unit)) {
			return;
		}
		unit.SendMessage("onKilledFinish", SendMessageOptions.DontRequireReceiver);
		GetComponent<CharacterManager>().DestroyCharacter(unit);
	}

	public void stunUnit(GameObject unit) {
		unit.SendMessage("onStunned", SendMessageOptions.DontRequireReceiver);
	}

	public void resurrectUnit(GameObject unit) {
		unit.SendMessage("onResurrected", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A unit leaves the level: what it carries goes with it.
	/// </summary>
	public void exitUnit(GameObject unit) {
		if (!departed.Add(unit)) {
			return;
		}
		unit.SendMessage("onExit", SendMessageOptions.DontRequireReceiver);
		GetComponent<CharacterManager>().DestroyCharacter(unit);
	}

	public void exitResource(ResourceCollectable collectable) {
		if (!departed.Add(collectable.gameObject)) {
			return;
		}
		// Only THE_JAR raises ItemExitedCarriedAway; every departing collectable is consumed.
		if (collectable.collectableType == ResourceCollectable.COLLECTABLE_TYPE.THE_JAR && ItemExitedCarriedAway != null) {
			ItemExitedCarriedAway();
		}
		collectable.ConsumeMe();
	}

	public void IncrementCivilianCount() {
		// Counts up here; each exit handler counts down once per civilian.
		civilianCount++;
	}

	public void exitCivilianSafely(GameObject civilian) {
		if (!departed.Add(civilian)) {
			return;
		}
		civiliansSafe++;
		civilianCount--;
		if (CivilianExitedSafely != null) { CivilianExitedSafely(); }
		GetComponent<CharacterManager>().DestroyCharacter(civilian);
	}

	public void exitCivilianCarriedAway(GameObject civilian) {
		if (!departed.Add(civilian)) {
			return;
		}
		civilianCount--;
		// Listeners get the count left after this civilian is gone.
		if (CivilianExitedCarriedAway != null) { CivilianExitedCarriedAway(civilianCount); }
		GetComponent<CharacterManager>().DestroyCharacter(civilian);
	}
	#endregion

	#region strike teams
	/// <summary>
	/// Sends the strike team to the point when it is unlocked and charged and the player has a
	/// strike team mission to spend.
	/// </summary>
	public void CallDropShip(int strikeTeamIndex, Vector3 position) {
		StrikeTeam team = strikeTeams[strikeTeamIndex];
		// The mission is spent last in the || chain, so it is used only when the team is unlocked
		// and ready. A strikeTeamIndex outside StrikeTeams throws.
		if (!team.IsUnlocked() || !team.IsReady() || !PlayerProfile.Profile.Supplies.SpendSupplies(strikeTeamsKey, 1)) {
			return;
		}
		team.Launch(position);
	}
	#endregion

	#region pods
	public bool IsEnabledLaserPod() { return pods[PodMount.LASER].IsUnlocked(); }
	public bool IsEnabledRadarPod() { return pods[PodMount.RADAR].IsUnlocked(); }
	public bool IsEnabledMissilePod() { return pods[PodMount.MISSILE].IsUnlocked(); }
	public bool IsEnabledAnyPod() { return IsEnabledLaserPod() || IsEnabledRadarPod() || IsEnabledMissilePod(); }

	/// <summary>
	/// A locked pod kind is never ready. The PercentReady methods skip the lock check.
	/// </summary>
	public bool IsReadyLaserPod() { return IsEnabledLaserPod() && pods[PodMount.LASER].IsReady(); }
	public bool IsReadyRadarPod() { return IsEnabledRadarPod() && pods[PodMount.RADAR].IsReady(); }
	public bool IsReadyMissilePod() { return IsEnabledMissilePod() && pods[PodMount.MISSILE].IsReady(); }

	public float PercentReadyLaserPod() { return pods[PodMount.LASER].PercentReady; }
	public float PercentReadyRadarPod() { return pods[PodMount.RADAR].PercentReady; }
	public float PercentReadyMissilePod() { return pods[PodMount.MISSILE].PercentReady; }

	public bool MountLaserPod(GameObject tower) {
		return Mount(tower, PodMount.LASER, laserPodsKey, turret => turret.hasLaserPod(), turret => turret.AttachLaserPod());
	}

	public bool MountRadarPod(GameObject tower) {
		return Mount(tower, PodMount.RADAR, radarPodsKey, turret => turret.hasRadarPod(), turret => turret.AttachRadarPod());
	}

	public bool MountMissilePod(GameObject tower) {
		return Mount(tower, PodMount.MISSILE, missilePodsKey, turret => turret.hasMissilePod(), turret => turret.AttachMissilePod());
	}

	/// <summary>
	/// A pod goes on a tower that lacks one, while the pod kind is unlocked and charged, for one
	/// pod from the player's supplies; the pod kind then recharges.
	/// </summary>
	private bool Mount(GameObject tower, int pod, string supplyKey, System.Predicate<BaseTurret> hasPod, System.Action<BaseTurret> attach) {
		BaseTurret turret = tower.GetComponent<BaseTurret>();
		// SpendSupplies comes last in the chain, so a pod leaves the supplies only when the
		// turret, the missing pod, the lock and the charge checks have all passed.
		if (turret == null || hasPod(turret) || !pods[pod].IsUnlocked() || !pods[pod].IsReady() || !PlayerProfile.Profile.Supplies.SpendSupplies(supplyKey, 1)) {
			return false;
		}
		attach(turret);
		pods[pod].Build();
		return true;
	}
	#endregion

	#region persistence
	public static NVStore getSavedGameStore(string savedGameName) {
		// The same store is used to read in Start and to write in SaveGame.
		return new NVStore(savedGameName, NVStore.Profile.PLAYER_DATA, savePassPhrase);
	}

	public bool Store(NVStore.NGroup toGroup) {
		NVStore.NGroup stateGroup = toGroup.AddGroup("GameState");
		stateGroup.AddValue("resourceBalance", resourceBalance);
		stateGroup.AddValue("wave", wave);
		// Saved as 1 or 0; Load treats any value above 0 as true.
		stateGroup.AddValue("waveInProgress", waveInProgress ? 1 : 0);
		stateGroup.AddValue("secondsUntilNextWave", secondsUntilNextWave);
		stateGroup.AddValue("civilianCount", civilianCount);
		stateGroup.AddValue("civiliansSafe", civiliansSafe);
		stateGroup.AddValue("nextID", nextID);
		NVStore.NGroup teamsGroup = stateGroup.AddGroup("StrikeTeams");
		foreach (StrikeTeam team in strikeTeams) { team.Store(teamsGroup); }
		NVStore.NGroup podsGroup = stateGroup.AddGroup("Pods");
		foreach (PodMount pod in pods) { pod.Store(podsGroup); }
		StoreEach(stateGroup.AddGroup("Spawnpoints"), spawnpoints);
		StoreEach(stateGroup.AddGroup("ResourceSpawners"), FindObjectsOfType(typeof(ResourceSpawner)) as ResourceSpawner[]);
		return true;
	}

	public bool Load(NVStore.NGroup fromGroup) {
		NVStore.NGroup stateGroup = fromGroup.GetGroup("GameState");
		// The only failure: a store without a GameState group changes nothing. Missing values take
		// defaults, and missing team or pod groups leave them as Awake built them.
		if (stateGroup == null) {
			return false;
		}
		resourceBalance = stateGroup.GetValueFloat("resourceBalance", 0f);
		wave = stateGroup.GetValueInt("wave", 0);
		waveInProgress = stateGroup.GetValueInt("waveInProgress", 0) > 0;
		secondsUntilNextWave = stateGroup.GetValueFloat("secondsUntilNextWave", waveInterval);
		civilianCount = stateGroup.GetValueInt("civilianCount", 0);
		civiliansSafe = stateGroup.GetValueInt("civiliansSafe", 0);
		nextID = stateGroup.GetValueInt("nextID", 0);
		NVStore.NGroup teamsGroup = stateGroup.GetGroup("StrikeTeams");
		if (teamsGroup != null) {
			foreach (StrikeTeam team in strikeTeams) { team.Load(teamsGroup); }
		}
		NVStore.NGroup podsGroup = stateGroup.GetGroup("Pods");
		if (podsGroup != null) {
			foreach (PodMount pod in pods) { pod.Load(podsGroup); }
		}
		LoadEach(stateGroup.GetGroup("Spawnpoints"), spawnpoints);
		LoadEach(stateGroup.GetGroup("ResourceSpawners"), FindObjectsOfType(typeof(ResourceSpawner)) as ResourceSpawner[]);
		return true;
	}

	/// <summary>
	/// The scene's spawnpoints and resource spawners keep their state by their place in the scene.
	/// </summary>
	private static void StoreEach(NVStore.NGroup toGroup, IPersistent[] parts) {
		// Groups are keyed by array index, so a save restores correctly only when
		// FindObjectsOfType returns the objects in the same order. A part with no saved group
		// keeps its state.
		for (int i = 0; i < parts.Length; i++) {
			parts[i].Store(toGroup.AddGroup(i.ToString()));
		}
	}

	private static void LoadEach(NVStore.NGroup fromGroup, IPersistent[] parts) {
		for (int i = 0; fromGroup != null && i < parts.Length; i++) {
			NVStore.NGroup partGroup = fromGroup.GetGroup(i.ToString());
			if (partGroup != null) { parts[i].Load(partGroup); }
		}
	}

	public void PostLoad() {
	}

	/// <summary>
	/// Saves a game still in play under the level's saved-game name: the rules, this state and
	/// every object that carries an ObjectSerializer.
	/// </summary>
	private void SaveGame() {
		GameType gameType = GameType.InstanceOrNull;
		// Skips a finished game, a game not yet started or already stopped, and a level with no
		// key.
		if (gameOver || !isTicking || gameType == null || string.IsNullOrEmpty(gameType.LevelKey)) {
			return;
		}
		NVStore store = getSavedGameStore(GameType.GetSavedGameName(gameType.LevelKey));
		gameType.Store(store.Root);
		Store(store.Root);
		// Saved in this layout: rules, then state, then objects. Commit writes the store.
		ObjectSerializer.Serialize(store.Root.AddGroup("Objects"));
		store.Commit();
	}

	private bool LoadSavedGame(NVStore store) {
		if (!Load(store.Root)) {
			return false;
		}
		NVStore.NGroup objects = store.Root.GetGroup("Objects");
		// Saved objects come back only when both the group and the prefab list exist.
		if (objects != null && savedObjectPrefabs != null) {
			ObjectSerializer.Deserialize(objects, savedObjectPrefabs);
		}
		// The clock resumes without startGame. The saved wave countdown carries on, and
		// NewGameStarted and firstWaveDelay are skipped.
		isTicking = true;
		if (ResourceCountChanged != null) { ResourceCountChanged(resourceBalance); }
		return true;
	}
	#endregion
}
