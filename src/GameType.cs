/*
 * Holds the rules of the current match in a singleton component that survives scene loads:
 * duration (campaign or horde), mode, difficulty, level key, victory counters and the recruit
 * roster. SetupNewGame or StartNext fills these fields, and Restart then loads the level scene.
 * Bind attaches handlers to a GameState's events according to duration and mode, and Unbind needs
 * the same duration and mode to detach them. Those handlers count victories, route spawned
 * resources and react to lost civilians or a missing jar. They finally call winGame or loseGame,
 * which compute stars and credits, update the player profile and raise GameIsWon or GameIsLost.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameType : MonoBehaviour, IPersistent
{
    
    public delegate void                GameTypeEvent();
    /// <summary>
    /// Raised as the last step of winGame and loseGame, after the profile has been flushed; both
    /// calls check for null, so having no subscribers is fine.
    /// </summary>
    public event GameTypeEvent          GameIsWon;
    public event GameTypeEvent          GameIsLost;



            /// <summary>
            /// Declaration order matches DifficultyIndex (EASY 0 to IMPOSSIBLE 3), which indexes
            /// creditBonuses and baseDifficultyFactors; Store writes the names as ToString text,
            /// and DifficultyValue reads them back without regard to case.
            /// </summary>
            public enum DIFFICULTY 
            { 
                EASY,
                TOUGH,
                HARD,
                IMPOSSIBLE 
            }
        /// <summary>
        /// In CAMPAIGN, Bind wires win checks that fire once victoryCounter reaches
        /// victoryCountsForVictory; HORDE gets no path to winGame and is scored by waves or counts
        /// when it is lost.
        /// </summary>
        public enum DURATION 
        { 
            CAMPAIGN,
            HORDE
        }
        /// <summary>
        /// Each mode selects different handlers in Bind; Load accepts only these exact upper-case
        /// names, while ModeValue matches any casing and falls back to COLLECT_RESOURCES.
        /// </summary>
        public enum MODE 
        { 
            COLLECT_RESOURCES,
            COLLECT_ITEM,
            DEFEND_PEOPLE,
            DEFEND_ITEM,
            TUTORIAL
        }
        /// <summary>
        /// Held only in memory through PostgameDestination; Store does not write it.
        /// </summary>
        public enum POSTGAME_DESTINATION
        {
            BRIDGE,
            MAP,
            STORE
        }
    
    /// <summary>
    /// Filled by winGame or loseGame and exposed through GameResults; Restart sets it back to null,
    /// so it stays null until the game ends and readers must check for that.
    /// </summary>
    public class Results
    {
        public bool                     win;
        /// <summary>
        /// Half-stars from 0 to 10, so 7 means three and a half stars; a win always gives at least
        /// 6, and a campaign loss gives 0.
        /// </summary>
        public int                      starsAwardedTimesTwo;
        /// <summary>
        /// Ceiling of starsAwardedTimesTwo times the difficulty credit bonus; for example, 7 at
        /// HARD is ceil(7 * 2.5) = ceil(17.5) = 18.
        /// </summary>
        public int                      creditsAwarded;
        /// <summary>
        /// GameState's wave number at the moment the game ended.
        /// </summary>
        public int                      finalWave;
    }
    
    /// <summary>
    /// Read by getStarsTimesTwoOnLoss, where index n is the half-star count; ending at wave 8
    /// passes 4 and 7 but not 10, so it earns 2 (one star), and any wave of 31 or more earns the
    /// full 10.
    /// </summary>
    private int[]                       waveRequiredForStarsTimesTwo = { 0, 4, 7, 10, 13, 16, 19, 22, 25, 28, 31 };   // reached this wave earns n stars, stars times two
    
    
    
    protected DURATION                  duration;       // CAMPAIGN / HORDE
    protected MODE                      mode;
    protected DIFFICULTY                difficulty;     // EASY, TOUGH, HARD, IMPOSSIBLE
    
    public GameType.Results             GameResults { get { return results; } }
        protected Results               results = null;
    
    public string[]                     GameDirective { get { return gameDirective; } }
    
    public DURATION                     Duration { get { return duration; } }
    public MODE                         Mode { get { return mode; } }
    public DIFFICULTY                   Difficulty { get { return difficulty; } }
    
    protected string                    modeTitle;
    public string                       ModeTitle { get { return modeTitle; } } // Display only. Comes from content system.
    
    protected string                    durationTitle;
    public string                       DurationTitle { get { return durationTitle; } } // Display only. Comes from content system.
    
    /// <summary>
    /// Set from the definition's recruitRosterSize in SetupNewGame; Load falls back to 1 when the
    /// value is missing.
    /// </summary>
    protected int                       civiliansToSpawn;
    public int                          CiviliansToSpawn { get { return civiliansToSpawn; } }

    /// <summary>
    /// Copied from the definition's victoryCount; the campaign handlers call winGame on the update
    /// that brings victoryCounter up to it, and with a target of 0 they never increment or win.
    /// </summary>
    protected int                       victoryCountsForVictory;    // n x of [Scalps, civilians, final wave], or if level key is inactive, Mode
    /// <summary>
    /// Holds the skull or saved-civilian count, or the last ended wave under CheckWaveForVictory;
    /// Restart zeroes it, and Load reads a missing value as -1 and reports a failed load.
    /// </summary>
    protected int                       victoryCounter;             // n increments of [Scalps, civilians] for x of [Scalps, civilians]

    public POSTGAME_DESTINATION         PostgameDestination { get { return postgameDestination; } set { postgameDestination = value; } }
        private POSTGAME_DESTINATION    postgameDestination;

    /// <summary>
    /// Per-session flags: NonSerialized keeps them out of Unity and .NET serialization, and Store
    /// does not write them either.
    /// </summary>
    [NonSerialized]
    public bool                         playerHasSeenStoreThisSession = false;
    
    // Applicable in all modes
    protected string                    levelKey;   // connects to the content system
    /// <summary>
    /// Used to find the LevelDescription in Restart and winGame, to build the save file name, and
    /// as the trophy key unlocked on a win.
    /// </summary>
    public string                       LevelKey { get { return levelKey; } }
    // Applicable in some modes
    protected float                     initialResourceCount;   // the total number that can be collected in the level
    /// <summary>
    /// Copied from the definition in SetupNewGame and round-tripped by Store and Load.
    /// </summary>
    public float                        InitialResourceCount { get { return initialResourceCount; } }
    /// <summary>
    /// Incremented by both carried-away handlers and fed to getStarsTimesTwoOnWin; each loss takes
    /// one star off a win, down to a floor of three stars.
    /// </summary>
    protected int                       civiliansLost; 
    public int                          CiviliansLost { get { return civiliansLost; } }
    /// <summary>
    /// Round-robin cursor into spawners for SpawnResourceAtSpawner; Restart resets it to 0, and it
    /// is saved so that a loaded game continues the rotation.
    /// </summary>
    protected int                       nextResourceSpawner;
    
    /// <summary>
    /// Set by CheckForSavedGame to the level's save name when that file exists; cleared when the
    /// file is absent or when ClearSavedGame deletes it.
    /// </summary>
    [NonSerialized]
    public string                       savedGameName = null;
    [NonSerialized]
    public bool                         playerHasCheckedInSession = false;

    
    /// <summary>
    /// Credit multipliers indexed by DifficultyIndex, one per difficulty, running from 2.0 for EASY
    /// up to 3.0 for IMPOSSIBLE.
    /// </summary>
    static float[]                      creditBonuses = { 2.0f, 2.25f, 2.5f, 3.0f };

    /// <summary>
    /// Per-difficulty factors read by DifficultyFactor; Start installs a default table,
    /// SetupNewGame replaces it with the definition's array, and DifficultyFactor tolerates a null
    /// or short array.
    /// </summary>
    float[]                             baseDifficultyFactors;
    /// <summary>
    /// Filled on each Bind with every ResourceSpawner in the loaded scene and set to null by
    /// Unbind; while it is null, SpawnResourceAtSpawner drops resources where they were requested.
    /// </summary>
    ResourceSpawner[]                   spawners;



    /// <summary>
    /// Returns the bare enum name, such as HARD, which DifficultyValue parses back.
    /// </summary>
    static public string DifficultyString(DIFFICULTY difficultyValue)
    {
        return difficultyValue.ToString();
    }
    /// <summary>
    /// Lower-cases the input before comparing it with each mode name, so "Defend_Item" maps to
    /// DEFEND_ITEM; null, empty or unknown text falls back to COLLECT_RESOURCES.
    /// </summary>
    static public MODE ModeValue(string modeString)
    {
        if(!string.IsNullOrEmpty(modeString))
        {
               if(modeString.ToLower().CompareTo("collect_item") == 0)
            {
                return MODE.COLLECT_ITEM;
            }
            else if(modeString.ToLower().CompareTo("collect_resources") == 0)
            {
                return MODE.COLLECT_RESOURCES;
            }
            else if(modeString.ToLower().CompareTo("defend_item") == 0)
            {
                return MODE.DEFEND_ITEM;
            }
            else if(modeString.ToLower().CompareTo("defend_people") == 0)
            {
                return MODE.DEFEND_PEOPLE;
            }
            else if(modeString.ToLower().CompareTo("tutorial") == 0)
            {
                return MODE.TUTORIAL;
            }
        }
        return MODE.COLLECT_RESOURCES;
    }
    /// <summary>
    /// Same case-insensitive matching; anything other than campaign or horde, including null,
    /// yields CAMPAIGN.
    /// </summary>
    static public DURATION DurationValue(string durationString)
    {
        if(!string.IsNullOrEmpty(durationString))
        {
               if(durationString.ToLower().CompareTo("campaign") == 0)
            {
                return DURATION.CAMPAIGN;
            }
            else if(durationString.ToLower().CompareTo("horde") == 0)
            {
                return DURATION.HORDE;
            }
        }
        return DURATION.CAMPAIGN;
    }
    /// <summary>
    /// Case-insensitive; unknown, null or empty input yields EASY, which is also what Load ends up
    /// with when the saved difficulty is missing.
    /// </summary>
    static public DIFFICULTY DifficultyValue(string difficultyString)
    {
        if(!string.IsNullOrEmpty(difficultyString))
        {
               if(difficultyString.ToLower().CompareTo("easy") == 0)
            {
                return DIFFICULTY.EASY;
            }
            else if(difficultyString.ToLower().CompareTo("tough") == 0)
            {
                return DIFFICULTY.TOUGH;
            }
            else if(difficultyString.ToLower().CompareTo("hard") == 0)
            {
                return DIFFICULTY.HARD;
            }
            else if(difficultyString.ToLower().CompareTo("impossible") == 0)
            {
                return DIFFICULTY.IMPOSSIBLE;
            }

        }
        return DIFFICULTY.EASY;
    }


    /// <summary>
    /// Maps each difficulty to 0..3 for indexing creditBonuses; the default branch sends any value
    /// outside the enum to index 0.
    /// </summary>
    public static int DifficultyIndex(DIFFICULTY difficultyValue)
    {
        switch(difficultyValue)
        {
            case DIFFICULTY.EASY:
                return 0;
            case DIFFICULTY.TOUGH:
                return 1;
            case DIFFICULTY.HARD:
                return 2;
            case DIFFICULTY.IMPOSSIBLE:
                return 3;        
            default:
                return 0;
        }
    }
    /// <summary>
    /// Picks the baseDifficultyFactors entry at the current difficulty's position; with the Start
    /// defaults, HARD reads entry 2 and gives 1.2, while a null array or one too short for that
    /// position gives 1.0.
    /// </summary>
    public float DifficultyFactor
    {
        get
        {
            switch(difficulty)
            {
                case DIFFICULTY.EASY:
                    return (baseDifficultyFactors != null && baseDifficultyFactors.Length > 0  ? baseDifficultyFactors[0] : 1.0f);
                case DIFFICULTY.TOUGH:
                    return (baseDifficultyFactors != null && baseDifficultyFactors.Length > 1  ? baseDifficultyFactors[1] : 1.0f);
                case DIFFICULTY.HARD:
                    return (baseDifficultyFactors != null && baseDifficultyFactors.Length > 2  ? baseDifficultyFactors[2] : 1.0f);
                case DIFFICULTY.IMPOSSIBLE:
                    return (baseDifficultyFactors != null && baseDifficultyFactors.Length > 3  ? baseDifficultyFactors[3] : 1.0f);
                default:
                    return 1.0f;
            }
        }
    }
    
    
    // singleton pattern
    private static GameType instance;

    /// <summary>
    /// Resolves the singleton lazily: it first looks for a scene object named GameType and takes
    /// its component, otherwise it creates that object with a new component. Awake then keeps the
    /// object across scene loads, and later reads return the cached reference.
    /// </summary>
    public static GameType Instance
    {
        get
        {
            if( instance == null ) 
            {
                GameObject temp = GameObject.Find ("GameType");
                if(temp != null)
                {
                    instance = temp.GetComponent<GameType>();
                }
                else
                {
                    temp = new GameObject("GameType");
                    instance = temp.AddComponent<GameType>();
                    temp.name = "GameType";
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// Returns the cached reference without searching or creating, so it stays null until Instance
    /// has been read.
    /// </summary>
    public static GameType InstanceOrNull
    {
        get
        {
            return instance;
        }
    }



    /// <summary>
    /// Writes a GameType group of scalar fields, a gameDirective group keyed 0, 1, 2 and so on, and
    /// a Roster group with one subgroup per HumanIdentity. Enums are written as their names so that
    /// Load can match them exactly; the method returns true in every case.
    /// </summary>
    public bool Store(NVStore.NGroup toGroup)
    {
        NVStore.NGroup gameTypeGroup = toGroup.AddGroup("GameType");
        if(gameTypeGroup != null)
        {
            gameTypeGroup.AddValue("duration", duration.ToString());
            gameTypeGroup.AddValue("mode", mode.ToString());
            gameTypeGroup.AddValue("difficulty", DifficultyString(difficulty));
            gameTypeGroup.AddValue("victoryCounter", victoryCounter);
            gameTypeGroup.AddValue("victoryCountsForVictory", victoryCountsForVictory);
            gameTypeGroup.AddValue("initialResourceCount", initialResourceCount);
            
            gameTypeGroup.AddValue("levelKey", levelKey);
            
            gameTypeGroup.AddValue("civiliansLost", civiliansLost);
            
            gameTypeGroup.AddValue("nextResourceSpawner", nextResourceSpawner);
            
            gameTypeGroup.AddValue("modeTitle", modeTitle);
            gameTypeGroup.AddValue("durationTitle", durationTitle);
            
            gameTypeGroup.AddValue("civiliansToSpawn", civiliansToSpawn);
            
        }
        
        
        if(gameDirective != null)
        {
            // Directive lines are keyed by their position starting at 0; Load reads them back by
            // key and skips empty values.
            NVStore.NGroup directiveGroup = toGroup.AddGroup("gameDirective");
            int c = 0;
            foreach(string directive in gameDirective)
            {
                directiveGroup.AddValue(string.Format("{0}", c++), directive);
            }
        }
        
        // recruit roster
        if(recruitRoster != null)
        {
            NVStore.NGroup rosterGroup = toGroup.AddGroup("Roster");
                        
            int ct = 0;
            foreach(HumanIdentity identity in recruitRoster)
            {
                // The counter is pre-incremented, so roster keys start at 1; Load only needs the
                // keys to be distinct.
                NVStore.NGroup idGroup = rosterGroup.AddGroup(string.Format("{0}", ++ct));
                identity.Store(idGroup);
            }
        }

        return true;
    }
    /// <summary>
    /// Reads the layout Store writes. When the GameType group is missing it returns false at once
    /// and leaves every field untouched. Otherwise it keeps reading past bad values and returns
    /// false if duration or mode is not an exact upper-case enum name, or if victoryCounter is
    /// missing.
    /// </summary>
    public bool Load(NVStore.NGroup fromGroup)
    {
        bool retValue = true;
        
        NVStore.NGroup levelStateGroup = fromGroup.GetGroup("GameType");
        if(levelStateGroup != null)
        {
            string durString = levelStateGroup.GetValue("duration");
            // Exact, case-sensitive match against the ToString names that Store writes; unlike
            // DurationValue there is no fallback, so an unmatched value leaves duration as it was
            // and marks the load as failed.
            if(!string.IsNullOrEmpty(durString) && durString.CompareTo("CAMPAIGN") == 0)
            {
                duration = DURATION.CAMPAIGN;
            }
            else if(!string.IsNullOrEmpty(durString) && durString.CompareTo("HORDE") == 0)
            {
                duration = DURATION.HORDE;
            }
            else
            {
                retValue = false;
            }
            
            string modeString = levelStateGroup.GetValue("mode");
            if(!string.IsNullOrEmpty(modeString) && modeString.CompareTo("COLLECT_ITEM") == 0)
            {
                mode = MODE.COLLECT_ITEM;
            }
            else if(!string.IsNullOrEmpty(modeString) && modeString.CompareTo("COLLECT_RESOURCES") == 0)
            {
                mode = MODE.COLLECT_RESOURCES;
            }
            else if(!string.IsNullOrEmpty(modeString) && modeString.CompareTo("DEFEND_ITEM") == 0)
            {
                mode = MODE.DEFEND_ITEM;
            }
            else if(!string.IsNullOrEmpty(modeString) && modeString.CompareTo("DEFEND_PEOPLE") == 0)
            {
                mode = MODE.DEFEND_PEOPLE;
            }
            else if(!string.IsNullOrEmpty(modeString) && modeString.CompareTo("TUTORIAL") == 0)
            {
                mode = MODE.TUTORIAL;
            }
            else
            {
                retValue = false;
            }
            
            string difficultyString = levelStateGroup.GetValue("difficulty");
            // Difficulty goes through the lenient parser, so a bad or missing value becomes EASY
            // rather than failing the load.
            difficulty = DifficultyValue(difficultyString);
            victoryCountsForVictory = levelStateGroup.GetValueInt("victoryCountsForVictory", 0);
            // Defaults to -1 so that a missing counter can be told apart from a saved 0.
            victoryCounter = levelStateGroup.GetValueInt("victoryCounter", -1);
            if(victoryCounter < 0)
            {
                retValue = false;
            }
            initialResourceCount = levelStateGroup.GetValueFloat("initialResourceCount", 0.0f);
            
            levelKey = levelStateGroup.GetValue("levelKey");
            
            civiliansLost = levelStateGroup.GetValueInt("civiliansLost", 0);
            
            nextResourceSpawner = levelStateGroup.GetValueInt("nextResourceSpawner", 0);

            modeTitle = levelStateGroup.GetValue("modeTitle");
            durationTitle = levelStateGroup.GetValue("durationTitle");
            
            civiliansToSpawn = levelStateGroup.GetValueInt("civiliansToSpawn", 1);
            
            // roster stuff
            NVStore.NGroup rosterGroup = fromGroup.GetGroup("Roster");
            // The roster is always replaced, with an empty list when the save has no Roster group,
            // so recruits from an earlier game do not carry over.
            List<HumanIdentity> newRoster = new List<HumanIdentity>();
            if(rosterGroup != null)
            {
                HashSet<string> keys = rosterGroup.GetChildKeySet();
                foreach(string key in keys)
                {
                    NVStore.NGroup group = rosterGroup.GetGroup(key);
                    HumanIdentity identity = new HumanIdentity();
                    identity.Load(group);
                    newRoster.Add(identity);
                }
            }
            recruitRoster = newRoster;
            
            // directive constant
            NVStore.NGroup directiveGroup = fromGroup.GetGroup("gameDirective");
            // Unlike the roster, gameDirective keeps its previous value when the save has no
            // directive group.
            if(directiveGroup != null)
            {
                List<string> newDirective = new List<string>();
                HashSet<string> keys = directiveGroup.GetValueKeySet();
                foreach(string key in keys)
                {
                    string value = directiveGroup.GetValue(key);
                    if(!string.IsNullOrEmpty(value))
                    {
                        newDirective.Add(value);
                    }
                }
                gameDirective = newDirective.ToArray();
            }
        }
        else
        {
            return false;
        }
        
        return retValue;
    }
    public void PostLoad()
    {
    }

    
    // identifies that you can call SpawnCivilian
    public bool CiviliansCanExit { get{ return (mode == MODE.DEFEND_PEOPLE);} }
    // identifies that you can call DropResource
    public bool CiviliansCanDrop { get{ return (mode == MODE.DEFEND_ITEM);} }


    /// <summary>
    /// Unity calls this once before the component's first Update; it installs defaults for a fresh
    /// component, including the difficulty factor table that SetupNewGame later replaces from
    /// content.
    /// </summary>
    void Start () 
    {
        // all game types need to implement this

        duration = DURATION.HORDE;
        mode = GameType.MODE.COLLECT_ITEM;
        
        difficulty = GameType.DIFFICULTY.EASY;
        victoryCounter = 0;

        initialResourceCount = 0;
       
        levelKey = null;
       
        // these seem like good initial numbers to use until you check them from the server            
        baseDifficultyFactors = new float[]{1.0f, 1.1f, 1.2f, 1.3f};

    }
    /// <summary>
    /// DontDestroyOnLoad keeps this object, and with it the match settings and roster, alive across
    /// the Application.LoadLevel call in Restart; OnApplicationQuit removes the debug hook
    /// installed here.
    /// </summary>
    void Awake()
    {
        GameObject.DontDestroyOnLoad(this.gameObject);
        D.InstallDebugSpewHook();
    }

    /// <summary>
    /// Subscribes handlers to the given GameState by duration and mode. Campaign games get counters
    /// that can win, horde games get star toasts and open-ended counters, and every game gets a
    /// civilian-loss rule, a resource-spawn route and recycle crediting. Unbind repeats the same
    /// branches with -=, so duration and mode must not change between the two calls or some
    /// handlers stay attached.
    /// </summary>
    public void Bind(GameState state)
    {
        switch(duration)
        {
            case DURATION.CAMPAIGN:
            
                switch(mode)
                {
                    case MODE.COLLECT_ITEM:
                        // Campaign COLLECT_ITEM: each redeemed scalp counts toward the win, and
                        // the HUD counter is refreshed when a game is loaded or started.
                        state.ScalpRedeemedNotification += TallyVictoryCount;
                        state.SavedGameLoaded += UpdateVictoryCount;
                        state.NewGameStarted += UpdateVictoryCount;
                        break;
                    case MODE.COLLECT_RESOURCES:      
                        // Wave-based campaign modes win when an ended wave's number reaches the
                        // target.
                        state.WaveEnded +=
                            CheckWaveForVictory;
                        break;
                    case MODE.DEFEND_ITEM:
                        state.WaveEnded +=
                            CheckWaveForVictory;
                        break;
                    case MODE.DEFEND_PEOPLE:
                        state.CivilianExitedSafely += TallyVictoryCount;
                        state.SavedGameLoaded += UpdateVictoryCount;
                        state.NewGameStarted += UpdateVictoryCount;
                        break;    
                    case MODE.TUTORIAL:
                        state.WaveEnded +=
                            CheckWaveForVictory;
                        break;            
                }
                break;
        }
        if(duration == DURATION.HORDE)
        {
            // Horde games never win here: showProgressStars toasts when a wave end crosses a star
            // threshold, and the counters below only feed the score that loseGame submits.
            state.WaveEnded +=                      showProgressStars;
            switch(mode)
            {
                case MODE.COLLECT_ITEM:
                    state.ScalpRedeemedNotification += TallyVictoryCountHorde;
                    break;
                case MODE.DEFEND_PEOPLE:
                    state.CivilianExitedSafely +=           TallyVictoryCountHorde;
                    break;    
            }
        }
        switch(mode)
        {
            case MODE.DEFEND_PEOPLE:
                   // Campaign DEFEND_PEOPLE loses only when no civilians remain, while horde
                   // DEFEND_PEOPLE loses on the first civilian carried away.
                   if(duration == DURATION.CAMPAIGN) // horde has different rules
                       state.CivilianExitedCarriedAway +=      OnCivilianExited_OneCivilianMustLive;
               else
                      state.CivilianExitedCarriedAway +=      OnCivilianExited_NoLossesAllowed;
               break;    
            default:
                // Every other mode also loses only once the remaining count reaches 0.
                state.CivilianExitedCarriedAway +=      OnCivilianExited_OneCivilianMustLive;
                break;            
         }
        switch(mode)
        {
            case MODE.COLLECT_RESOURCES:      
                state.ReportResourceSpawnRequestNotification += SpawnResourceAtSpawner;  
                break;
            case MODE.COLLECT_ITEM:
                state.ReportResourceSpawnRequestNotification += SpawnResourceAtSpawner;        // different rules
                break;
            case MODE.DEFEND_ITEM:
                // DEFEND_ITEM sends raiders after the jar and banks resources directly instead of
                // spawning them. It loses when the item is carried away or when the jar is gone at
                // a wave end, and it points the player at the jar when a game is created or
                // loaded.
                state.RaiderCreatedNotification +=              OnRaiderSpawn_SeekJar;
                state.ReportResourceSpawnRequestNotification += SpawnResourceIntoBank;
                state.ItemExitedCarriedAway +=                  OnItemExited_NoLossesAllowed;
                state.SavedGameLoaded +=                        showTheJar;
                state.NewGameCreated +=                         showTheJar;
                state.WaveEnded +=                              checkForJar;
                break;
            case MODE.DEFEND_PEOPLE:
                // DEFEND_PEOPLE sends raiders after the runners.
                state.RaiderCreatedNotification +=              OnRaiderSpawn_SeekRunner;
                state.ReportResourceSpawnRequestNotification += SpawnResourceAtSpawner; 
                break;    
            case MODE.TUTORIAL:
                state.ReportResourceSpawnRequestNotification += SpawnResourceAtSpawner; 
                // TUTORIAL creates its tutorial object when a new game is created.
                state.NewGameCreated +=                         CreateTutorial;
                break;            
            default:
                state.ReportResourceSpawnRequestNotification += SpawnResourceAtSpawner;        // default
                break;            
        } 
        // Recycling a unit credits half its value at once, whatever the mode.
        state.RecyclePlayerUnitNotification +=                  OnRecycle_ImmediateResources;
        
        // cache this list of spawners
        spawners = (ResourceSpawner[])FindObjectsOfType(typeof(ResourceSpawner));
    }
    /// <summary>
    /// Mirror of Bind: removes the handlers chosen by the current duration and mode, then drops the
    /// spawner cache, so resource requests are spawned where they were made until the next Bind.
    /// </summary>
    public void Unbind(GameState state)
    {
        switch(duration)
        {
            case DURATION.CAMPAIGN:
            
                switch(mode)
                {
                    case MODE.COLLECT_ITEM:
                        state.ScalpRedeemedNotification -= TallyVictoryCount;
                        state.SavedGameLoaded -= UpdateVictoryCount;
                        state.NewGameStarted -= UpdateVictoryCount;
                        break;
                    case MODE.COLLECT_RESOURCES:      
                        state.WaveEnded -=
                            CheckWaveForVictory;
                        break;
                    case MODE.DEFEND_ITEM:
                        state.WaveEnded -=
                            CheckWaveForVictory;
                        break;
                    case MODE.DEFEND_PEOPLE:
                        state.CivilianExitedSafely -= TallyVictoryCount;
                        state.SavedGameLoaded -= UpdateVictoryCount;
                        state.NewGameStarted -= UpdateVictoryCount;
                        break;    
                    case MODE.TUTORIAL:
                        state.WaveEnded -=
                            CheckWaveForVictory;
                        break;            
                }
                break;
        }
        if(duration == DURATION.HORDE)
        {
            state.WaveEnded -=                      showProgressStars;
            switch(mode)
            {
                case MODE.COLLECT_ITEM:
                    state.ScalpRedeemedNotification -= TallyVictoryCountHorde;
                    break;
                case MODE.DEFEND_PEOPLE:
                    state.CivilianExitedSafely -= TallyVictoryCountHorde;
                    break;    
            }
        }
        switch(mode)
        {
            case MODE.DEFEND_PEOPLE:
                if(duration == DURATION.CAMPAIGN) // horde has different rules
                    state.CivilianExitedCarriedAway -=      OnCivilianExited_OneCivilianMustLive;
               else
                   state.CivilianExitedCarriedAway -=      OnCivilianExited_NoLossesAllowed;
               break;    
            default:
                state.CivilianExitedCarriedAway -=      OnCivilianExited_OneCivilianMustLive;
                break;            
         }
        switch(mode)
        {
            case MODE.COLLECT_RESOURCES:      
                state.ReportResourceSpawnRequestNotification -= SpawnResourceAtSpawner;  
                break;
            case MODE.COLLECT_ITEM:
                state.ReportResourceSpawnRequestNotification -= SpawnResourceAtSpawner;         // different rules
                break;
            case MODE.DEFEND_ITEM:
                state.RaiderCreatedNotification -=              OnRaiderSpawn_SeekJar;
                state.ReportResourceSpawnRequestNotification -= SpawnResourceIntoBank;
                state.ItemExitedCarriedAway -=                  OnItemExited_NoLossesAllowed;
                state.SavedGameLoaded -=                        showTheJar;
                state.NewGameCreated -=                         showTheJar;
                state.WaveEnded -=                              checkForJar;
                break;
            case MODE.DEFEND_PEOPLE:
                state.RaiderCreatedNotification -=              OnRaiderSpawn_SeekRunner;
                state.ReportResourceSpawnRequestNotification -= SpawnResourceAtSpawner;    
                break;    
            case MODE.TUTORIAL:
                state.ReportResourceSpawnRequestNotification -= SpawnResourceAtSpawner; 
                state.NewGameCreated -=                         CreateTutorial;
                break;            
            default:
                state.ReportResourceSpawnRequestNotification -= SpawnResourceAtSpawner;         // default
                break;            
        } 
        state.RecyclePlayerUnitNotification -=              OnRecycle_ImmediateResources;
        
        // uncache the list of spawners
        spawners = null;
    }
    
    /// <summary>
    /// Copies the definition, level key, difficulty and roster onto the singleton, then calls
    /// Restart, which loads the level's scene. The roster list is stored by reference, so
    /// recruitNewHire removals also change the caller's list; if the key is not in the active
    /// campaign, Restart returns without loading.
    /// </summary>
    public static void SetupNewGame(string levelKey, GameTypeDefinition definition, DIFFICULTY difficulty, List<HumanIdentity> roster)
    {
        Instance.mode = definition.mode;
        Instance.duration = definition.duration;
        
        Instance.modeTitle = definition.modeTitle;
        Instance.durationTitle = definition.durationTitle;
        
        Instance.victoryCountsForVictory = definition.victoryCount;
        Instance.initialResourceCount = definition.initialResourceCount;
        
        Instance.gameDirective = definition.gameDirective;
        
        Instance.recruitRoster = roster;

        Instance.levelKey = levelKey;
        
        Instance.baseDifficultyFactors = definition.baseDifficultyFactors;
       
        Instance.difficulty = difficulty;
        
        Instance.civiliansToSpawn = definition.recruitRosterSize;

        Instance.Restart();        
    }
   
    /// <summary>
    /// A level key of "canyon" gives "canyon.save".
    /// </summary>
    public static string GetSavedGameName(string levelKey)
    {
        return string.Format("{0}.save", levelKey);
    }
    /// <summary>
    /// Looks for the level's save in the player-data profile and records its name on the singleton
    /// when found; a null or empty key, or a missing file, clears savedGameName and returns false.
    /// </summary>
    public static bool CheckForSavedGame(string levelKey)
    {
        bool retValue = false;
        
        if(!string.IsNullOrEmpty(levelKey))
        {
            string savedGameName = GetSavedGameName(levelKey);
            if(NVStore.Exists(savedGameName, NVStore.Profile.PLAYER_DATA))
            {
                retValue = true;
                GameType.Instance.savedGameName = savedGameName;
            }
        }
        
        if(retValue == false)
        {
            GameType.Instance.savedGameName = null;
        }

        return retValue;
    }
    /// <summary>
    /// Deletes the save when it exists; winGame and loseGame call this so that a finished game
    /// cannot be resumed. savedGameName is left alone when there was no file.
    /// </summary>
    public static void ClearSavedGame(string levelKey)
    {
        if(!string.IsNullOrEmpty(levelKey))
        {
            string savedGameName = GetSavedGameName(levelKey);
            if(NVStore.Exists(savedGameName, NVStore.Profile.PLAYER_DATA))
            {
                NVStore.Delete(savedGameName, NVStore.Profile.PLAYER_DATA);
                GameType.Instance.savedGameName = null;
            }
        }
    }
   
    /// <summary>
    /// Puts civilians' identities back at the front of recruitRoster, the end recruitNewHire takes
    /// from. Each is inserted at index 0, so a list a, b, c ends up as c, b, a ahead of the
    /// existing recruits. Null entries and civilians with no identity are skipped, and
    /// recruitRoster must already exist.
    /// </summary>
    public void ReRosterizeRecruits(AICivilian[] list)
    {
        if(list != null)
        {
            foreach(AICivilian civ in list)
            {
                if(civ != null && civ.identity != null)
                {
                    recruitRoster.Insert(0, civ.identity);
                }
            }
        }
    }
   
    /// <summary>
    /// Starts the level with the given key, using its first game-type definition at EASY and the
    /// current roster; an empty key, or a level with no definitions, restarts the current level
    /// instead.
    /// </summary>
    public void StartNext(string key)
    {
        if( ! string.IsNullOrEmpty(key) )
        {
            LevelDescription level = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(key);

            GameTypeDefinitionList definitionList = level.gameTypes;
            if(definitionList == null || definitionList.gameTypeDefinitions == null || definitionList.gameTypeDefinitions.Count == 0)
            {
                Restart();
            }
            else
            {
                GameTypeDefinition definition = definitionList.gameTypeDefinitions[0];            
                SetupNewGame(level.key, definition, DIFFICULTY.EASY, recruitRoster);
            }
        }
        else
        {
            Restart();
        }
    }
    /// <summary>
    /// Resets the per-game counters, results and spawner cursor, tops the roster up to 25 recruits
    /// and reloads the level scene. When levelKey is not found in the active campaign it returns
    /// before resetting anything.
    /// </summary>
    public void Restart() 
    {
        LevelDescription level = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(levelKey);
        
        if(level == null)
        {
            return;
        }
        
        victoryCounter = 0;
        civiliansLost = 0;
        results = null;
        
        nextResourceSpawner = 0;
    
        if(recruitRoster == null)
        {
            recruitRoster = new List<HumanIdentity>();
        }
       
        // With 20 recruits, for example, candidates are taken in the order the pool returns them,
        // skipping any poolKey already on the roster, until 5 have been added or the candidates
        // run out.
        if(recruitRoster.Count < 25) // stop when you have 25 recruits
        {
            // add top candidates from pool
            HashSet<string> keys = new HashSet<string>();
            // Pool keys already on the roster, used so that the same person is not added twice.
            foreach(var _identity in recruitRoster)
            {
                keys.Add(_identity.poolKey);
            }
            
            List<HumanIdentity> newRecruits = IdentityPool.Instance.getMostExperienced(25);
            foreach(var _candidate in newRecruits)
            {
                // Inserting at Count appends, so newcomers keep the pool's order behind the
                // existing recruits.
                if(keys.Contains(_candidate.poolKey) == false && recruitRoster.Count < 25)
                {
                    recruitRoster.Insert(recruitRoster.Count, _candidate);
                }
            }
        }
     
        // Loading the scene is the last step; this object survives it through DontDestroyOnLoad.
        Application.LoadLevel(level.levelSceneFile);
            
    }
    /// <summary>
    /// Counts the loss and calls loseGame when remaining reaches 0. In campaign it also toasts the
    /// new win rating; the first loss, for example, drops a win from 10 to 8 half-stars.
    /// </summary>
    public void OnCivilianExited_OneCivilianMustLive(int remaining) 
    {
        civiliansLost++;
        if(remaining == 0)
        {
            loseGame();
        }
        if(Duration == DURATION.CAMPAIGN)
        {
            // only show the stars
            showCampaignStars(civiliansLost);
        }
    }
    /// <summary>
    /// Any civilian carried away loses the game at once; the loss is still counted, and the
    /// campaign rating toast follows as in the handler above.
    /// </summary>
    public void OnCivilianExited_NoLossesAllowed(int remaining) 
    {
        civiliansLost++;
        loseGame();
        if(Duration == DURATION.CAMPAIGN)
        {
            // only show the stars
            showCampaignStars(civiliansLost);
        }
    }
    /// <summary>
    /// Losing the defended item ends the game immediately.
    /// </summary>
    public void OnItemExited_NoLossesAllowed() 
    {
        loseGame();
    }
    /// <summary>
    /// Campaign counter: it increments only while below the target, so winGame is called on the
    /// call that reaches it. With a target of 3, the third call wins, and later calls only refresh
    /// the HUD's "3/3".
    /// </summary>
    public void TallyVictoryCount() // CampaignMode
    {
        if(victoryCounter < victoryCountsForVictory )
        {
            victoryCounter++;
            if( victoryCounter >= victoryCountsForVictory )
            {
                winGame();
            }
        }
        UpdateVictoryCount();
    }
    /// <summary>
    /// Horde counter with no upper limit and no win; it queues a HUD message with the running total
    /// of skulls or runners, and loseGame submits the final count as the horde score for those
    /// modes.
    /// </summary>
    public void TallyVictoryCountHorde() // HordeMode
    {
        victoryCounter++;
            
        if(HudInterface.Instance != null)
        {
            
            if( this.mode == MODE.COLLECT_ITEM )
            {
                HudInterface.Instance.showMessageQueued(
                    string.Format("{0} Skulls collected!", victoryCounter),
                    Color.cyan,
                    4, 4.0f
                );
            }
            else if( this.mode == MODE.DEFEND_PEOPLE )
            {
                HudInterface.Instance.showMessageQueued(
                    string.Format("{0} Runners Saved!", victoryCounter),
                    Color.cyan,
                    4, 4.0f
                );
            }
        }   
        
    }
    /// <summary>
    /// Same as the parameterless version; the int argument is ignored.
    /// </summary>
    public void TallyVictoryCount(int foo)
        {
            if(victoryCounter < victoryCountsForVictory )
            {
                victoryCounter++;
                if( victoryCounter >= victoryCountsForVictory )
                {
                    winGame();
                }
            }
            UpdateVictoryCount();
        }
        /// <summary>
        /// Same as the parameterless horde version; the int argument is ignored.
        /// </summary>
        public void TallyVictoryCountHorde(int foo)
        {
            victoryCounter++;
            
            if(HudInterface.Instance != null)
            {
                if( this.mode == MODE.COLLECT_ITEM )
                {
                    HudInterface.Instance.showMessageQueued(
                        string.Format("{0} Skulls collected!", victoryCounter),
                        Color.cyan,
                        4, 4.0f
                    );
                }
                else if( this.mode == MODE.DEFEND_PEOPLE )
                {
                    HudInterface.Instance.showMessageQueued(
                        string.Format("{0} Runners Saved!", victoryCounter),
                        Color.cyan,
                        4, 4.0f
                    );
                }
            }
            
            
        }
    /// <summary>
    /// Shows progress as counter/target, such as "2/5"; HudInterface.Instance must exist when this
    /// runs.
    /// </summary>
    public void UpdateVictoryCount()
    {
        HudInterface.Instance.UpdateScalpsText( string.Format("{0}/{1}", victoryCounter, victoryCountsForVictory) );
    }
    
    
    /// <summary>
    /// Copies the ended wave number into victoryCounter and calls winGame once it reaches the
    /// target. With a target of 10 the win comes when wave 10 ends, and after that the guard stops
    /// any further updates.
    /// </summary>
    public void CheckWaveForVictory(int currentWave) 
    {
        if(victoryCounter < victoryCountsForVictory)
        {
            victoryCounter = currentWave;
            if( victoryCounter >= victoryCountsForVictory )
            {
                winGame();
            }
        }
    }
    
    
    /// <summary>
    /// Compares the horde loss rating at this wave with the rating one wave earlier and toasts only
    /// when a threshold was crossed. Wave 7 gives 2 while wave 6 gives 1, so a "2" toast is queued;
    /// wave 8 gives 2 again, so nothing is shown.
    /// </summary>
    public void showProgressStars(int currentWave) 
    {
        int endingWave = currentWave - 1;
        
        int starsTimesTwoOnLoss = getStarsTimesTwoOnLoss(currentWave);
        int starsTimesTwoAtCheckpoint = getStarsTimesTwoOnLoss(endingWave);
        
        if( starsTimesTwoOnLoss != starsTimesTwoAtCheckpoint )
        {
            // show the thing
            HudInterface.Instance.showToastQueued(
                "progress_stars",
                "progress_stars",
                starsTimesTwoOnLoss.ToString(),
                0,
                4.0f
            );
        }
        
    }
    /// <summary>
    /// Bound only in TUTORIAL mode, on new game creation.
    /// </summary>
    public void CreateTutorial()
    {
        GameState.Instance.CreateTutorialObject();
    }
    
    /// <summary>
    /// Same idea for campaign wins: compares the win rating after civsLost losses with the rating
    /// at one fewer. One loss gives 8 against 10 and toasts "8", and two losses give 6 against 8
    /// and toast; a third stays at the floor of 6 and shows nothing.
    /// </summary>
    public void showCampaignStars(int civsLost) 
    {
        int endingCivs = civsLost - 1;
        
        int starsTimesTwoOnLoss = getStarsTimesTwoOnWin(civsLost);
        int starsTimesTwoAtCheckpoint = getStarsTimesTwoOnWin(endingCivs);
        
        if(starsTimesTwoOnLoss != starsTimesTwoAtCheckpoint )
        {
            // show the thing
            HudInterface.Instance.showToastQueued(
                "campaign_stars",
                "campaign_stars",
                starsTimesTwoOnLoss.ToString(),
                0,
                4.0f
            );
        }
        
    }
    
    
    /// <summary>
    /// Removes the debug hook installed in Awake and destroys the persistent object immediately at
    /// shutdown.
    /// </summary>
    void OnApplicationQuit()
    {
        D.RemoveDebugSpewHook();
        DestroyImmediate(this.gameObject);
    }
    /// <summary>
    /// Spawns the resource at the given position, first swapping a scalp for the NotAScalp
    /// definition from Resources outside COLLECT_ITEM. The spawned collectable is taken out of
    /// consideration through RemoveResourceFromConsideration, and a real scalp starts the skull
    /// hint.
    /// </summary>
    public void SpawnResourceWhereDropped(float resourceValue, ResourceCollectableDefinition definition, Vector3 position, Quaternion rotation)
    {
        // never allow scalps in non-scalp mode        
        if(definition.collectableType == ResourceCollectable.COLLECTABLE_TYPE.SCALP && mode != MODE.COLLECT_ITEM)
        {
            // the worst case:
            // the player drained his reserves and decided to recycle into a bug
            // with bugs targeting him, the gunship would automatically kill the bug
            // and drop a scalp where the player was standing, which is kind of unfair.
            // therefore, substitute the tough definition in this mode, which comes through as a lootbags
            definition = Resources.Load("NotAScalp_Collectable") as ResourceCollectableDefinition;
        }
        
        // SpawnResource may return null, in which case nothing more is done to the object.
        GameObject resource = GameState.Instance.SpawnResource(resourceValue, definition, position, rotation);
        if(resource != null)
        {
            ResourceCollectable resCol = resource.GetComponent<ResourceCollectable>();
            if(resCol != null)
            {
                resCol.RemoveResourceFromConsideration();
            }
        }
        
        // Checked after the substitution above, so this only reaches showTheSkull in COLLECT_ITEM
        // games.
        if(definition.collectableType == ResourceCollectable.COLLECTABLE_TYPE.SCALP)
        {
            showTheSkull();
        }
        
    }
    /// <summary>
    /// Places plain RESOURCES at the next usable spawner in round-robin order; other collectable
    /// types, a missing cache or an empty cache send the resource to the given position instead.
    /// </summary>
    public void SpawnResourceAtSpawner(float resourceValue, ResourceCollectableDefinition definition, Vector3 position, Quaternion rotation)
    {
        // never allow scalps in non-scalp mode        
        if(definition.collectableType == ResourceCollectable.COLLECTABLE_TYPE.SCALP && mode != MODE.COLLECT_ITEM)
        {
            // the worst case:
            // the player drained his reserves and decided to recycle into a bug
            // with bugs targeting him, the gunship would automatically kill the bug
            // and drop a scalp where the player was standing, which is kind of unfair.
            // therefore, substitute the tough definition in this mode, which comes through as a lootbags
            definition = Resources.Load("NotAScalp_Collectable") as ResourceCollectableDefinition;
        }
        
        // send loot bags and tough scalps to be dropped at the player position
        if(definition.collectableType != ResourceCollectable.COLLECTABLE_TYPE.RESOURCES)
        {
            SpawnResourceWhereDropped(resourceValue, definition, position, rotation);
            return;
        }
        
        // Advances the cursor with wrap-around. The first lap accepts a spawner that is scheduled
        // for pickup and has no children; once the cursor is back at its start, a second lap
        // accepts any scheduled spawner. Reaching the start a second time ends the search there,
        // whatever that spawner's state.
        if(spawners != null && nextResourceSpawner < spawners.Length) // and if the resource is not a tough loot bag
        {
            int oldResourceSpawner = nextResourceSpawner;
            // True during the first lap, when a spawner that already has children is passed over.
            bool hyper = true;
            do
            {
                ++nextResourceSpawner;
                // With 3 spawners and a start of 0, the order tried is 1, 2, 0, then 1, 2 and a
                // final stop at 0.
                if(nextResourceSpawner >= spawners.Length) nextResourceSpawner = 0;
                if(oldResourceSpawner == nextResourceSpawner)
                {
                    // Second return to the start: stop searching and use this spawner.
                    if(hyper == false)
                        break;
                    hyper = false;
                }
            } 
            while( !spawners[nextResourceSpawner].spawnScheduledForPickup || !(spawners[nextResourceSpawner].transform.childCount == 0 || hyper == false ) );
                // only break from the infinite loop above if the start spawner is active again (scheduled for pickup, no children) or if the hyper
                // flag as been set to false, meaning this is a second pass
            
            GameState.Instance.SpawnResource(resourceValue, definition, 
                spawners[nextResourceSpawner].transform.position, spawners[nextResourceSpawner].transform.rotation);
        }
        else
        {
            // Resets the cursor so that it is in range for the next spawner list.
            nextResourceSpawner = 0;
            SpawnResourceWhereDropped(resourceValue, definition, position, rotation);
        }
    }
    /// <summary>
    /// Bound in DEFEND_ITEM: plain resources are credited straight to the player instead of
    /// appearing in the world, and any other collectable type is spawned at the position.
    /// </summary>
    public void SpawnResourceIntoBank(float resourceValue, ResourceCollectableDefinition definition, Vector3 position, Quaternion rotation)
    {
        if(definition.collectableType == ResourceCollectable.COLLECTABLE_TYPE.RESOURCES)
        {
            GameState.Instance.creditPlayerResources(resourceValue);
        }
        else
        {
            SpawnResourceWhereDropped(resourceValue, definition, position, rotation);
        }
    }
    /// <summary>
    /// Credits half the recycled unit's unitValue, so a unit worth 40 credits 20; the object must
    /// carry a Character component.
    /// </summary>
    public void OnRecycle_ImmediateResources(GameObject who)
    {
        GameState.Instance.creditPlayerResources( 0.5f * who.GetComponent<Character>().unitValue );
    }
    /// <summary>
    /// Other recycle rule: spawns a generic resource crate worth half the unit's value at the first
    /// ResourceSpawner Unity finds, and does nothing when the scene has none.
    /// </summary>
    public void OnRecycle_ResourcesPlacedAtSpawner(GameObject who)
    {
        // don't refresh automatically
        ResourceSpawner spawner = (ResourceSpawner)FindObjectOfType(typeof(ResourceSpawner));
        if(spawner != null)
        {
            GameState.Instance.SpawnResource( 0.5f * who.GetComponent<Character>().unitValue,
                (ResourceCollectableDefinition)Resources.Load("ResourceCrate_Generic"),
                spawner.transform.position, spawner.transform.rotation);
        }
    }


    /// <summary>
    /// Bugs keep their behaviour; a raider is switched to SEEK_RUNNER and the method returns,
    /// otherwise a pilot gets the same order.
    /// </summary>
    public void OnRaiderSpawn_SeekRunner(GameObject who)
    {
        AIBug aiBug = who.GetComponent<AIBug>();
        if(aiBug != null)
        {
            return;
        }
        AIRaider aiRaider = who.GetComponent<AIRaider>();
        if(aiRaider != null)
        {
            aiRaider.StateNoStateChange = AIRaider.AI_STATE.SEEK_RUNNER;
            return;
        }
        AIPilot aiPilot = who.GetComponent<AIPilot>();
        if(aiPilot != null)
        {
            aiPilot.StateNoStateChange = AIPilot.AI_STATE.SEEK_RUNNER;
        }
    }    
    /// <summary>
    /// Like the runner version but with no return after the raider, so an object with both AIRaider
    /// and AIPilot has both set to SEEK_JAR.
    /// </summary>
    public void OnRaiderSpawn_SeekJar(GameObject who)
    {
        AIBug aiBug = who.GetComponent<AIBug>();
        if(aiBug != null)
        {
            return;
        }
        AIRaider aiRaider = who.GetComponent<AIRaider>();
        if(aiRaider != null)
        {
            aiRaider.StateNoStateChange = AIRaider.AI_STATE.SEEK_JAR;
        }
        AIPilot aiPilot = who.GetComponent<AIPilot>();
        if(aiPilot != null)
        {
            aiPilot.StateNoStateChange = AIPilot.AI_STATE.SEEK_JAR;
        }
    }        public void OnBuildPlayerUnit_RemoveBugTargetting(GameObject who) 
    {
        // Clears the bug layer bits from the turret's target mask so that it no longer aims at
        // bugs; objects without a BaseTurret are left alone.
        BaseTurret actor = who.GetComponent<BaseTurret>();
        if(actor != null)
        {
            actor.targetLayerMask = actor.targetLayerMask & ~Layers.MASK_BUG;
        }
    }

    
    public void showTheJar() 
    {
        // Bound to game creation and loading in DEFEND_ITEM; the coroutine runs on this persistent
        // object.
        StartCoroutine("highlightTheJar");
    }
    /// <summary>
    /// After 8 seconds, shows an objective widget aimed through the GameCamera at the object tagged
    /// Jar, then removes it 8 seconds later; with no jar, the widget is created with no target.
    /// </summary>
    private IEnumerator highlightTheJar()
    {
        yield return new WaitForSeconds(8.0f);
        
        Transform       lookAt = null;
        Camera          lookAtCamera = null;
        TutorialStep    step = new TutorialStep();
        step.objectiveText = "Defend the jar";
        step.objectiveInfo = "Inside this jar is the living head of our great leader.  The jar must not be captured by The Raiders.";
        step.title = "Objective";
        GameObject jar = GameObject.FindGameObjectWithTag( "Jar" );
        if(jar != null)
        {
            lookAt = jar.transform;
            lookAtCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
        }
        GameObject jarObjective = ObjectivesWidget.Create(step, HudInterface.Instance.objectivesTemplate, lookAt, lookAtCamera);
        
        
        yield return new WaitForSeconds(8.0f);
        
        if( jarObjective != null )
        {
            Destroy(jarObjective);
            jarObjective = null;
        }
    }    
    
    public void showTheSkull() 
    {
        // Only EASY games get the skull hint.
        if( difficulty == DIFFICULTY.EASY )
        {
            StartCoroutine("highlightTheSkull");
        }
    }
    /// <summary>
    /// After 8 seconds, hides the skull counter and points an objective widget at the first
    /// inactive scalp in the scene; 8 seconds later it removes the widget and shows the counter
    /// again.
    /// </summary>
    private IEnumerator highlightTheSkull()
    {
        yield return new WaitForSeconds(8.0f);
        HudInterface.Instance.hideScalpsText();
        
        Transform       lookAt = null;
        Camera          lookAtCamera = null;
        TutorialStep    step = new TutorialStep();
        step.objectiveText = "Collect Skull";
        // A target of 5 with 2 collected reads "Collect 3 more skulls to win.", 4 collected reads
        // "Collect 1 more skull to win.", and a target of 1 with none collected reads "Collect 1
        // skull to win."
        step.objectiveInfo = string.Format("Collect {0} {1}skull{2} to win.",
            victoryCountsForVictory - victoryCounter,
            (victoryCounter > 0 ? "more " : string.Empty),
            (victoryCountsForVictory - victoryCounter == 1 ? string.Empty : "s")
        );
        step.title = "Objective";
        // The newly spawned scalp is looked for under the InactiveResource tag; if none is found,
        // no widget is made.
        GameObject[] resources = GameObject.FindGameObjectsWithTag( "InactiveResource" );
        GameObject skull = null;
        foreach(GameObject go in resources)
        {
            ResourceCollectable rc = go.GetComponent<ResourceCollectable>();
            if(rc != null && rc.collectableType == ResourceCollectable.COLLECTABLE_TYPE.SCALP)
            {
                skull = go;
                break;
            }
        }
        
        GameObject skullObjective = null;
        if(skull != null)
        {
            lookAt = skull.transform;
            lookAtCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
            skullObjective = ObjectivesWidget.Create(step, HudInterface.Instance.objectivesTemplate, lookAt, lookAtCamera);
        }
        
        
        yield return new WaitForSeconds(8.0f);
        
        if( skullObjective != null )
        {
            Destroy(skullObjective);
            skullObjective = null;
        }
        
        HudInterface.Instance.showScalpsText();
    }
    /// <summary>
    /// Runs at every wave end in DEFEND_ITEM and loses the game once no object tagged Jar remains.
    /// </summary>
    public void checkForJar(int wave) 
    {
        GameObject jar = GameObject.FindGameObjectWithTag( "Jar" );
        
        if(jar == null)
        {
            loseGame();
        }
    }

    /// <summary>
    /// Takes recruits from the front of the roster, the end ReRosterizeRecruits refills. With no
    /// roster or an empty one, it builds a placeholder identity whose name and poolKey carry the
    /// CharacterManager object's instance ID.
    /// </summary>
    public HumanIdentity recruitNewHire() 
    { 
        HumanIdentity identity = null;
        
        // is it empty?
        if( recruitRoster == null || recruitRoster.Count == 0)
        {
            // use the default identity
            identity = new HumanIdentity();
            int uniqueInstanceId = CharacterManager.Instance.GetInstanceID();
            identity.DOB = "CLASSIFIED";
            identity.firstName = string.Format("AGENT {0}", uniqueInstanceId);
            identity.fullName = identity.firstName;
            identity.hometown = "CLASSIFIED";
            identity.poolKey = string.Format("agent_{0}", uniqueInstanceId);
            return identity;
        }
        
        // Removing index 0 shifts the rest down, so the roster works as a first-in, first-out
        // queue.
        identity = recruitRoster[0];
        recruitRoster.RemoveAt(0);
        return identity; 
    }
    /// <summary>
    /// Expects recruitRoster to have been set by Restart, Load, SetupNewGame or StartNext.
    /// </summary>
    public bool RecruitAvailable
    {
        get
        {
            return recruitRoster.Count > 0;
        }
    }
    /// <summary>
    /// Queue of identities for new hires: recruitNewHire takes from the front, Restart tops up the
    /// back to 25, and Store saves it under Roster.
    /// </summary>
    List<HumanIdentity>                 recruitRoster;
    
    /// <summary>
    /// Lines copied from the definition, exposed through GameDirective and saved in order under
    /// gameDirective.
    /// </summary>
    protected string [] gameDirective;
    
    /// <summary>
    /// Ends a campaign victory: deletes the save, records results, pays credits, unlocks trophies
    /// and following levels, reports the win, flushes the profile and identity pool, then raises
    /// GameIsWon.
    /// </summary>
    protected void winGame()
    {
        GameType.ClearSavedGame(LevelKey);
        
        results = new Results();

        results.win = true;
        // The win rating depends only on civilians lost: none gives 10, one gives 8, two or more
        // give 6. Every bonus is at least 2, so a win always pays credits; 6 on EASY, for example,
        // pays 12.
        results.starsAwardedTimesTwo = getStarsTimesTwoOnWin(civiliansLost);
        results.creditsAwarded = getCreditsForStarsTimesTwo(results.starsAwardedTimesTwo);
        results.finalWave = GameState.Instance.Wave;
 
        if(results.creditsAwarded > 0)
        {
        
            PlayerProfile.Profile.AddVirtualCurrency(results.creditsAwarded);
            PlayerProfile.showToastQueued( 
                string.Format("VICTORY: {0} CREDITS!", results.creditsAwarded),
                "Reward Credits",
                string.Format("You earned {0} CREDITS from the battle!", results.creditsAwarded),
                0,
                4.0f);
            
        }

        PlayerProfile.Profile.TrophyCollection.UnlockTrophy(LevelKey);
        
        // Gold profiles unlock every key in nextLevelKeys plus goldOnlyUnlockKey; other profiles
        // unlock only nextLevelUnlockKey.
        bool upgraded = (PlayerProfile.Profile.IS_GOLD());
        if(!upgraded)
        {
            LevelDescription level = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(LevelKey);
            if(level != null && !string.IsNullOrEmpty(level.nextLevelUnlockKey))
            {
                PlayerProfile.Profile.Upgrades.UnlockLevel(level.nextLevelUnlockKey, 1);
            }
        }
        // 10 half-stars is five stars.
        if(results.starsAwardedTimesTwo == 10)
        {
            PlayerProfile.Profile.TrophyCollection.UnlockTrophy("5stars");
            if(difficulty == DIFFICULTY.IMPOSSIBLE)
            {
                PlayerProfile.Profile.TrophyCollection.UnlockTrophy("5starsimpossible");        
            }
        }
        if(upgraded) // gold membership
        {
            LevelDescription level = PlayerProfile.ActiveCampaign.LevelDescriptions.Get(LevelKey);
            if(level != null && level.nextLevelKeys != null)
            {
                foreach(string key in level.nextLevelKeys)
                {
                    PlayerProfile.Profile.Upgrades.UnlockLevel(key, 1 );
                }
            }
            if(level != null && !string.IsNullOrEmpty(level.goldOnlyUnlockKey))
            {
                PlayerProfile.Profile.Upgrades.UnlockLevel(level.goldOnlyUnlockKey, 1 );
            }
        }
        
        // plugin report - game over, victory, with level name, mode, difficulty, next level, and number of stars
        PlayerProfile.ActiveCampaign.reportGameWin(
            LevelKey,
            this.Duration,
            this.Mode,
            this.Difficulty,
            GameState.Instance.Wave,
            results.starsAwardedTimesTwo
        );
        
        // Flushing happens before GameIsWon is raised, so listeners run after the rewards and
        // unlocks have been written.
        PlayerProfile.Profile.Flush();
        IdentityPool.Instance.Flush();
        
        if(GameIsWon != null)
        {
            GameIsWon();
        }
    }
    /// <summary>
    /// Ends the game as a loss: deletes the save and rates the game by the wave reached, where only
    /// horde games can earn stars. It then pays any credits, reports the loss, unlocks five-star
    /// trophies, submits a horde score and raises GameIsLost.
    /// </summary>
    protected void loseGame()
    {
        GameType.ClearSavedGame(LevelKey);
        
        results = new Results();
        
        results.win = false;
        // Campaign losses always give 0 half-stars, so 0 credits and no toast; a horde game ending
        // at wave 20 gives 6, which on TOUGH pays ceil(6 * 2.25) = 14 credits.
        results.starsAwardedTimesTwo = getStarsTimesTwoOnLoss(GameState.Instance.Wave);
        results.creditsAwarded = getCreditsForStarsTimesTwo(results.starsAwardedTimesTwo);
        results.finalWave = GameState.Instance.Wave;
        if(results.creditsAwarded > 0)
        {
            PlayerProfile.Profile.AddVirtualCurrency(results.creditsAwarded);
            PlayerProfile.showToastQueued( 
                string.Format("AWARD: {0} CREDITS!", results.creditsAwarded),
                "Reward Credits",
                string.Format("You earned {0} CREDITS from the battle", results.creditsAwarded),
                0,
                4.0f);
        }

        // plugin report - game over, victory, with level name, mode, difficulty, next level, and number of stars
        PlayerProfile.ActiveCampaign.reportGameLoss(
            LevelKey,
            this.Duration,
            this.Mode,
            this.Difficulty,
            GameState.Instance.Wave,
            results.starsAwardedTimesTwo
        );

        if(results.starsAwardedTimesTwo == 10)
        {
            PlayerProfile.Profile.TrophyCollection.UnlockTrophy("5stars");
            if(difficulty == DIFFICULTY.IMPOSSIBLE)
            {
                PlayerProfile.Profile.TrophyCollection.UnlockTrophy("5starsimpossible");        
            }
            if(duration == DURATION.HORDE)
            {
                PlayerProfile.Profile.TrophyCollection.UnlockTrophy("5starshorde");        
            }
        }
        
        // The horde score is the skull or runner count for the counting modes and the wave reached
        // for the others; TUTORIAL submits nothing.
        if( duration == DURATION.HORDE )
        {
            switch( mode )
            {
                case MODE.COLLECT_ITEM:       
                    PlugIns.Instance.submitHordeScore(levelKey, mode, difficulty, victoryCounter, string.Format("{0} Skulls", victoryCounter));
                    break;
                case MODE.COLLECT_RESOURCES:       
                    PlugIns.Instance.submitHordeScore(levelKey, mode, difficulty, GameState.Instance.Wave, string.Format("{0} Waves", GameState.Instance.Wave));
                    break;
                case MODE.DEFEND_ITEM:       
                    PlugIns.Instance.submitHordeScore(levelKey, mode, difficulty, GameState.Instance.Wave, string.Format("{0} Waves", GameState.Instance.Wave));
                    break;
                case MODE.DEFEND_PEOPLE:       
                    PlugIns.Instance.submitHordeScore(levelKey, mode, difficulty, victoryCounter, string.Format("{0} Runners", victoryCounter));
                    break;
                case MODE.TUTORIAL:
                    break;
            }
                    
        }

        if(GameIsLost != null)
        {
            GameIsLost();
        }
        
    }
    
    
    /// <summary>
    /// TOUGH maps to index 1 and a multiplier of 2.25.
    /// </summary>
    public static float getDifficultyCreditBonus(DIFFICULTY diffValue)
    {
        return creditBonuses[DifficultyIndex(diffValue)];
    }
    /// <summary>
    /// Rounds up, so 5 half-stars on TOUGH, 11.25, pays 12.
    /// </summary>
    public int getCreditsForStarsTimesTwo(int starsTimesTwo)
    {
        
        // get the difficulty multiplier
        return Mathf.CeilToInt (starsTimesTwo * getDifficultyCreditBonus( this.difficulty ));
    }
    /// <summary>
    /// For HORDE, finds the first threshold above endingWave and returns the index just below it:
    /// wave 3 gives 0 and wave 13 gives 4. A wave of 31 or more runs past the table, leaving index
    /// 11, which is clamped to 10; campaign always gives 0.
    /// </summary>
    public int getStarsTimesTwoOnLoss(int endingWave)
    {
        if(this.duration == GameType.DURATION.HORDE)
        {
            int index = 1;
            for(; index < waveRequiredForStarsTimesTwo.Length; index++)
            {
                if(endingWave < waveRequiredForStarsTimesTwo[index] )
                {
                    return Mathf.Clamp(index - 1, 0, 10); // round to star*2
                }
            }
            return Mathf.Clamp(index, 0, 10); // did get max
        }
        return 0; // not a 'win' condition, they lost
    }
    /// <summary>
    /// Two half-stars off per civilian lost, clamped to 6..10: none lost gives 10, one gives 8, and
    /// five gives 0, which is clamped up to 6.
    /// </summary>
    public int getStarsTimesTwoOnWin(int civsLost)
    {
            return Mathf.Clamp(10 - (civsLost * 2), 6, 10);
    }

}
