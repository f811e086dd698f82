/*
 * Runs the in-match overlay. Camera click events arrive through the OnClick handlers, which use
 * the pause state, tick state and game mode to decide whether to only select the clicked object or
 * also toggle its radial menu. Selection lives in six private fields, one per kind, and every
 * select call first clears all of them, so a select leaves just the new object selected and each
 * change is announced through that kind's event. Status messages and toasts are queued by priority
 * and timestamp and drained one at a time in Update, toasts first, each waiting until the label
 * and the toast anchor are free. Dialogs are parented under uiAnchor and radial menus under
 * radialMenuAnchor, and the child counts of these anchors report whether anything is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HudInterface : MonoBehaviour
{
    #region Constant and Static Data
    private const int
        LAYER_DEFAULT = 0,
        LAYER_SELECTED = 12;

    /// <summary>
    /// Half a second. fadeOut and fadeIn return it as the fade duration, and the fader coroutines
    /// step through it in 0.1 s ticks.
    /// </summary>
    private const float fadeOutTime = 0.5f;

    /// <summary>
    /// Shared tints for callers of showMessageQueued. Color32 channels run 0–255, so the trouble
    /// colour is strongly red and the dialog colour is a pale blue.
    /// </summary>
    public static Color
        MessageDialogColor = new Color32(192, 192, 255, 255),
        MessageInfoColor = new Color32(255, 255, 255, 255),
        MessageTroubleColor = new Color32(255, 32, 32, 255);
        
    #endregion
    
    #region HudDisplay classes
    /// <summary>
    /// Adds an insertion stamp to a message so the queue sort can keep messages of equal priority
    /// in arrival order.
    /// </summary>
    public class HudDisplayMessage : HudMessage
    {
        public int timeStamp;
        public HudDisplayMessage(string _message, Color _color, float _duration, int _priority, int _timeStamp)
            : base(_message, _color, _duration, _priority)
        {
            timeStamp = _timeStamp;
        }
    }

    /// <summary>
    /// Same stamping for toasts, drawn from a separate counter, so toast order is independent of
    /// message order.
    /// </summary>
    public class HudDisplayToast : ToastRadialMenu.HudToast
    {
        public int timeStamp;
        public HudDisplayToast(string _toastText, string _title, string _message, float _duration, int _priority, int _timeStamp)
            : base(_toastText, _title, _message, _duration, _priority)
        {
            timeStamp = _timeStamp;
        }
    }
    #endregion

    #region Scoreboard attributes
    public UILabel waveText;
    public UILabel resourceText;
    public UILabel goalText;
    public UIImageButtonExt strikeTeamButton;
    #endregion

    #region UI panel stuff
    public GameObject pauseMenuTemplate;
    [System.NonSerialized]
    public GameObject pauseDialog;

    public GameObject buildPanelTemplate;
    [System.NonSerialized]
    public GameObject buildPanel; // The GameObject that represents this panel

    public GameObject scalpsWidgetTemplate;
    [System.NonSerialized]
    public GameObject scalpsWidget; // The GameObject that represents this Text
    public Transform attachScalpsWidget;

    /// <summary>
    /// Holds the open turret upgrade radial menu. Non-null means one is open, and both
    /// showUpgradeMenu and OnOccupiedBuildSiteIsCommandTarget test it.
    /// </summary>
    [System.NonSerialized]
    public GameObject upgradePanel; // The GameObject that represents this panel
    
    // Some views of the screen
    public Transform uiAnchor = null;           // Place this here to make a panel stick to the ground AND game window
    
    [System.NonSerialized]
    public GameObject selectionCam = null;
    #endregion

    #region Circular menu attributes
    public GameObject
        turretUpgradeMenuTemplate,
        turretUpgradeMenuExtTemplate;

    // Where to put our radial menus
    public Transform radialMenuAnchor;
    #endregion

    #region Collectable menu
    /// <summary>
    /// Non-null only while this class treats the resource menu as open. HideResourceMenu nulls it
    /// at once, even though the menu object then animates away.
    /// </summary>
    GameObject collectableMenu = null;
    public GameObject collectableMenuTemplate = null;
    #endregion

    #region Civilian menu
    GameObject civilianMenu = null;
    public GameObject civilianMenuTemplate = null;
    public GameObject civilianCreateWaypointAnchor = null;
    #endregion

    #region PauseRadialMenu
    public GameObject pauseRadialMenuTemplate = null;
    GameObject pauseRadialMenu = null;
    #endregion

    #region RaiderRadialMenu
    public GameObject raiderRadialMenuTemplate = null;
    GameObject raiderRadialMenu = null;
    #endregion
    
    // User status messages go here
    public UILabel inGameMessageLabel;
    /// <summary>
    /// Pending status messages, kept sorted so that index 0 is the next one to show.
    /// showMessageQueued creates the list if a message arrives before Start.
    /// </summary>
    private List<HudDisplayMessage> messageQueue;
    /// <summary>
    /// Increments once per queued message, which gives each message a unique, growing stamp for
    /// tie-breaks.
    /// </summary>
    private int messageTimestamp = 0;    
    
    // Achievement Toast
    private List<HudDisplayToast> toastQueue;
    private int toastTimestamp = 0;
    /// <summary>
    /// Parent for the toast on screen. Update treats any child here as a toast still showing and
    /// holds both queues until it is gone.
    /// </summary>
    public Transform anchorToast;
    public GameObject progressStarsTemplate;
    public GameObject campaignStarsTemplate;

    // UI Tinting
    public UISlicedSprite inGameMessageBackground;

    public GameObject objectivesTemplate = null;

    public GameObject ingameUpsellTemplate;

    public GameObject notification3DTemplate;

    public GameObject inGameStoreTemplate;

    public GameObject boresightTemplate;
    
    // Track scoreboard current and original attributes
    Vector3 resourceTextInitialScale = new Vector3(26, 26, 1);
    /// <summary>
    /// Both rest scales are read from the labels in Start, and the flash tweens scale back to them.
    /// The (26,26,1) default only applies until Start overwrites it.
    /// </summary>
    Vector3 waveTextInitialScale;

    /// <summary>
    /// Kept from OnEnable so that OnDisable unsubscribes from the same GameState object it
    /// subscribed to.
    /// </summary>
    private GameState gameState;
    
    #region Selection state
    /// <summary>
    /// Subscribes while enabled and unsubscribes in OnDisable, so a disabled HUD ignores resource
    /// and wave changes.
    /// </summary>
    private void OnEnable()
    {
        gameState = GameState.Instance;

        // register for the GameState events that affect the HUD
        gameState.ResourceCountChanged += ResourceCountChanged;
        gameState.WaveStarted += WaveChanged;
    }

    private void OnDisable()
    {
        // unregister for the GameState events that affect the HUD
        gameState.ResourceCountChanged -= ResourceCountChanged;
        gameState.WaveStarted -= WaveChanged;
    }

    private GameObject navigationArrow = null;
    private static HudInterface instance = null;
    
    /// <summary>
    /// Each selection delegate receives the newly selected object, or null when that selection is
    /// cleared.
    /// </summary>
    public delegate void CivilianSelectedDelegate(GameObject whom);
    public delegate void ResourceSelectedDelegate(GameObject whom);
    public delegate void BuildSiteSelectedDelegate(GameObject whom);
    public delegate void RaiderSelectedDelegate(GameObject whom);
    public delegate void ExitSelectedDelegate(GameObject whom);
    public delegate void GoalSelectedDelegate(GameObject whom);

    public event CivilianSelectedDelegate CivilianSelectedEvent;
    public event ResourceSelectedDelegate ResourceSelectedEvent;
    public event BuildSiteSelectedDelegate BuildSiteSelectedEvent;
    public event RaiderSelectedDelegate RaiderSelectedEvent;
    public event ExitSelectedDelegate ExitSelectedEvent;
    public event GoalSelectedDelegate GoalSelectedEvent;

    /// <summary>
    /// Counts the dialogs parented under uiAnchor. Destroy takes effect at the end of the frame, so
    /// this can still be true right after hideAllDialogs.
    /// </summary>
    public bool IsAnyUIActive { get { return (uiAnchor.transform.childCount > 0); } }
    public bool IsAnyRadialMenuActive { get { return (radialMenuAnchor.transform.childCount > 0); } }
    
    /// <summary>
    /// Reads paused straight from Time.timeScale, so anything that sets the scale to 0, including
    /// setTimeScale while the pause menu is up, counts as paused.
    /// </summary>
    public bool IsGamePaused { 
        get 
        { 
            return Time.timeScale == 0.0f; 
        } 
    }
    
    /// <summary>
    /// Finds the GameObject named "HUD" on first use and caches its HudInterface. While no such
    /// object exists it returns null and searches again on the next access.
    /// </summary>
    public static HudInterface Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject iface = GameObject.Find("HUD");
                if (iface != null)
                {
                    instance = iface.GetComponent<HudInterface>();
                }
            }


            return (instance);
        }
    }

    /// <summary>
    /// Returns only the cache and never searches, so it stays null until Instance has found the HUD
    /// once.
    /// </summary>
    public static HudInterface InstanceOrNull
    {
        get
        {
            return (instance);
        }
    }

    private GameObject selectedCivilian = null;
    /// <summary>
    /// This setter is public. Like the private selection properties below, it raises its event only
    /// when the value actually changes, so assigning the current object again raises nothing.
    /// </summary>
    public GameObject SelectedCivilian
    {
        get { return selectedCivilian; }
        set
        {
            if (value != selectedCivilian)
            {
                selectedCivilian = value;
                if (CivilianSelectedEvent != null)
                    CivilianSelectedEvent(selectedCivilian);
            }
        }
    }
        
    private GameObject selectedResource = null;
    private GameObject SelectedResource
    {
        get { return selectedResource; }
        set
        {
            if (value != selectedResource)
            {
                selectedResource = value;
                if (ResourceSelectedEvent != null)
                    ResourceSelectedEvent(selectedResource);
            }
        }
    }

    private GameObject selectedBuildSite = null;
    private GameObject SelectedBuildSite
    {
        get { return selectedBuildSite; }
        set
        {
            if (value != selectedBuildSite)
            {
                selectedBuildSite = value;
                if (BuildSiteSelectedEvent != null)
                    BuildSiteSelectedEvent(selectedBuildSite);
            }
        }
    }
    
    private GameObject selectedRaider = null;
    private GameObject SelectedRaider
    {
        get { return selectedRaider; }
        set
        {
            if (value != selectedRaider)
            {
                selectedRaider = value;
                if (RaiderSelectedEvent != null)
                    RaiderSelectedEvent(selectedRaider);
            }
        }
    }

    GameObject selectedExit = null;
    private GameObject SelectedExit
    {
        get { return selectedExit; }
        set
        {
            if (value != selectedExit)
            {
                selectedExit = value;
                if (ExitSelectedEvent != null)
                    ExitSelectedEvent(selectedExit);
            }
        }
    }

    GameObject selectedGoal = null;
    private GameObject SelectedGoal
    {
        get { return selectedGoal; }
        set
        {
            if (value != selectedGoal)
            {
                selectedGoal = value;
                if (GoalSelectedEvent != null)
                    GoalSelectedEvent(selectedGoal);
            }
        }
    }
    #endregion Selection State

    #region menu control
    /// <summary>
    /// The field is cleared immediately while the menu animates out, so a new menu can be created
    /// at once without the old one counting as open.
    /// </summary>
    public void HideResourceMenu()
    {
        if (collectableMenu != null) {
            // Make slow so people can see their selection a split second longer!
            collectableMenu.GetComponent<CollectableRadialMenu>().AnimatedDestroy();
            collectableMenu = null;
        }
    }
    /// <summary>
    /// Any open resource menu is dismissed first, so only one exists. The new menu is parented to
    /// radialMenuAnchor with its local transform reset, so it sits exactly at the anchor.
    /// </summary>
    public void ShowResourceMenu(GameObject resource)
    {
        HideResourceMenu();

        collectableMenu = CollectableRadialMenu.Create(resource, collectableMenuTemplate);
        collectableMenu.transform.parent = radialMenuAnchor;
        collectableMenu.transform.localPosition = Vector3.zero;
        collectableMenu.transform.localScale = Vector3.one;
        collectableMenu.transform.localRotation = Quaternion.identity;
    }

    public void HideRaiderMenu()
    {
        if (raiderRadialMenu != null)
        {
            // Make slow so people can see their selection a split second longer!
            raiderRadialMenu.GetComponent<RaiderRadialMenu>().AnimatedDestroy();
            raiderRadialMenu = null;
        }
    }

    /// <summary>
    /// Replaces any open raider menu and places the new one at radialMenuAnchor with an identity
    /// local transform.
    /// </summary>
    public void ShowRaiderMenu(GameObject raider)
    {
        HideRaiderMenu();

        raiderRadialMenu = RaiderRadialMenu.Create(raider, raiderRadialMenuTemplate);
        raiderRadialMenu.transform.parent = radialMenuAnchor;
        raiderRadialMenu.transform.localPosition = Vector3.zero;
        raiderRadialMenu.transform.localScale = Vector3.one;
        raiderRadialMenu.transform.localRotation = Quaternion.identity;
    }

    public void HideCivilianMenu()
    {
        if (civilianMenu != null)
        {
            // Make slow so people can see their selection a split second longer!
            civilianMenu.GetComponent<CivilianRadialMenu>().AnimatedDestroy();
            civilianMenu = null;
        }
    }
        
    /// <summary>
    /// Replaces any open civilian menu and places the new one at radialMenuAnchor with an identity
    /// local transform.
    /// </summary>
    public void ShowCivilianMenu(GameObject civilian)
    {
        HideCivilianMenu();

        civilianMenu = CivilianRadialMenu.Create(civilian, civilianMenuTemplate);
        civilianMenu.transform.parent = radialMenuAnchor;
        civilianMenu.transform.localPosition = Vector3.zero;
        civilianMenu.transform.localScale = Vector3.one;
        civilianMenu.transform.localRotation = Quaternion.identity;
    }
    #endregion
    

    #region HUD status messages
    void Start() 
    {   
        // showMessageQueued may already have created the list if a message arrived before Start,
        // so an existing list is kept rather than replaced.
        if (messageQueue == null)
        {
            messageQueue = new List<HudDisplayMessage>();
        }

        // The toast list is created only here. showToastQueued adds only to an existing list, so
        // toasts queued before Start are dropped.
        toastQueue = new List<HudDisplayToast>();

        // Initialize UI state

        resourceTextInitialScale = resourceText.transform.localScale;
        waveTextInitialScale = waveText.transform.localScale;

        // Cover all the different context sensitive possibilites
        CameraController mainCamera = FindObjectOfType(typeof(CameraController)) as CameraController;
        // Routes each kind of camera click to its OnClick handler. OnDestroy removes the same nine
        // handlers.
        mainCamera.ResourceClickedEvent += OnClick_Resource;
        mainCamera.CivilianClickedEvent += OnClick_Civilian;
        mainCamera.KillPlaneClickedEvent += OnClick_KillPlane;
        mainCamera.PathClickedEvent += OnClick_Path;
        mainCamera.BuildSiteClickedEvent += OnClick_BuildSite;
        mainCamera.RaiderClickedEvent += OnClick_Raider;
        mainCamera.WaypointClickedEvent += OnClick_Waypoint;
        mainCamera.ExitClickedEvent += OnClick_Exit;
        mainCamera.GoalClickedEvent += OnClick_Goal;
    }

    void OnDestroy()
    {
        // Looks up the camera controller again and skips unhooking when none is found.
        CameraController mainCamera = FindObjectOfType(typeof(CameraController)) as CameraController;
        if (mainCamera != null)
        {
            mainCamera.ResourceClickedEvent -= OnClick_Resource;
            mainCamera.CivilianClickedEvent -= OnClick_Civilian;
            mainCamera.KillPlaneClickedEvent -= OnClick_KillPlane;
            mainCamera.PathClickedEvent -= OnClick_Path;
            mainCamera.BuildSiteClickedEvent -= OnClick_BuildSite;
            mainCamera.RaiderClickedEvent -= OnClick_Raider;
            mainCamera.WaypointClickedEvent -= OnClick_Waypoint;
            mainCamera.ExitClickedEvent -= OnClick_Exit;
            mainCamera.GoalClickedEvent -= OnClick_Goal;
        }
    }

    /// <summary>
    /// Shows at most one toast and one message per frame. A toast or a message starts only while
    /// the message label is disabled.
    /// </summary>
    void Update()
    {
        // The slot is free when no toast object is parented under anchorToast. A toast created
        // below is parented there and holds the slot while it exists.
        bool bToastAvailable = (anchorToast.transform.childCount == 0);
        if ((toastQueue != null) && (toastQueue.Count > 0) && (inGameMessageLabel != null) && !inGameMessageLabel.enabled && bToastAvailable)
        {
            HudDisplayToast hudDisplayToast = toastQueue[0];
            toastQueue.RemoveAt(0);

            // Two reserved titles, compared case-insensitively, select a star widget whose count
            // is parsed from the message text. Any other title builds a generic toast from the
            // whole entry.
            if (hudDisplayToast.title.ToLower().CompareTo("progress_stars") == 0)
            {
                int stars = 0;
                // TryParse writes 0 when the text is not an integer. For example, "3" gives 3
                // stars and "x" gives 0.
                int.TryParse(hudDisplayToast.message, out stars);
                ProgressStarsToast.Create(progressStarsTemplate, stars, anchorToast);
            }
            else if (hudDisplayToast.title.ToLower().CompareTo("campaign_stars") == 0)
            {
                int stars = 6;
                int.TryParse(hudDisplayToast.message, out stars);
                CampaignStarsToast.Create(campaignStarsTemplate, stars, anchorToast);
            }
            else 
            {
                ToastRadialMenu.Create(hudDisplayToast, anchorToast);
            }
            // Marks the slot as taken, so the message block below must wait and a toast and a
            // message never start in the same frame.
            bToastAvailable = false;
        }

        if ((messageQueue != null) && (messageQueue.Count > 0) && bToastAvailable && (inGameMessageLabel != null) && !inGameMessageLabel.enabled)
        {
            // The sort in showMessageQueued keeps the highest-priority, earliest entry at index 0.
            HudMessage hudMessage = messageQueue[0];
            messageQueue.RemoveAt(0);

            inGameMessageLabel.text = hudMessage.message;
            inGameMessageLabel.color = hudMessage.color;
            inGameMessageLabel.enabled = true;

            inGameMessageBackground.enabled = true;

            // Sizes the background to the label's rendered extent plus 6 units of padding on each
            // axis. For example, a label scaled 20 with relativeSize.x 8 gives a width of 166.
            inGameMessageBackground.transform.localScale = new Vector3(
                    inGameMessageLabel.transform.localScale.x * inGameMessageLabel.relativeSize.x + 6,
                    inGameMessageLabel.transform.localScale.y * inGameMessageLabel.relativeSize.y + 6,
                    inGameMessageLabel.transform.localScale.z);

            // The coroutine is started by name and hides the label and background after the
            // message's duration. Once the label is disabled, Update can show the next entry.
            StartCoroutine("killHudMessage", hudMessage.duration);
        }
    }

    /// <summary>
    /// Queues a message instead of showing it at once. Update displays it when the label and the
    /// toast slot are free, and it stays up for 4 seconds by default.
    /// </summary>
    public void showMessageQueued(string message, Color color, int priority = 0, float duration = 4.0f)
    {
        if (messageQueue == null)
        {
            messageQueue = new List<HudDisplayMessage>();
        }

        if (messageQueue != null)
        {            
            messageQueue.Add(new HudDisplayMessage(message, color, duration, priority, messageTimestamp++));

            if (messageQueue.Count > 1)
            {
                // Sorts by the key priority×1000 − stamp, highest first. Priority 1 with stamp 5
                // scores 995 and comes before priority 0 with stamp 2, which scores −2. Two
                // priority-0 messages stamped 2 and 3 score −2 and −3, so the older one comes
                // first.
                messageQueue.Sort(delegate(HudDisplayMessage x, HudDisplayMessage y)
                {
                    return (y.priority * 1000 - y.timeStamp) - (x.priority * 1000 - x.timeStamp);
                });
            }
        }
    }

    /// <summary>
    /// Forwards the fields of a prebuilt HudMessage. A fresh stamp is assigned, so the message
    /// queues as the newest in its priority.
    /// </summary>
    public void showMessageQueued(HudMessage message)
    {
        showMessageQueued(message.message, message.color, message.priority, message.duration);
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so if Time.timeScale is 0 a shown message stays up until
    /// time resumes.
    /// </summary>
    IEnumerator killHudMessage(float time)
    {
        yield return new WaitForSeconds(time);
        inGameMessageLabel.enabled = false;
        inGameMessageBackground.enabled = false;
    }

    /// <summary>
    /// Uses the same priority and stamp ordering as messages, with the toast counter. Nothing is
    /// queued while toastQueue is still null.
    /// </summary>
    public void showToastQueued(string toastText, string title, string message, int priority = 0, float duration = 4.0f)
    {
        if (toastQueue != null)
        {
            toastQueue.Add(new HudDisplayToast(toastText, title, message, duration, priority, toastTimestamp++));

            if (toastQueue.Count > 1)
            {
                toastQueue.Sort(delegate(HudDisplayToast x, HudDisplayToast y)
                {
                    return (y.priority * 1000 - y.timeStamp) - (x.priority * 1000 - x.timeStamp);
                });
            }
        }
    }

    public void showInfoDialog(string title, string message)
    {
        MainMenuInfo.Create(title, message, uiAnchor);
    }

    /// <summary>
    /// Mutes the listener at once rather than ramping down, and returns the nominal fade time.
    /// </summary>
    public float fadeOut()
    {
        AudioListener.volume = 0.0f;
        return (fadeOutTime);
    }

    /// <summary>
    /// Ramps the volume from the master level toward 0 in 0.1 s steps of scaled time. At time 0.5
    /// the volume is the full master level, and at 0.4 it is 0.8 of it. After the loop the volume
    /// is set to exactly 0, whatever the float steps reached.
    /// </summary>
    IEnumerator fader()
    {
        float time = fadeOutTime;
        while (time >= 0)
        {
            AudioListener.volume = time / fadeOutTime * PlayerOptions.Options.MasterVolume;
            time -= 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        AudioListener.volume = 0.0f;
    }

    /// <summary>
    /// Restores the player's master volume at once and returns the same 0.5 s.
    /// </summary>
    public float fadeIn()
    {
        AudioListener.volume = PlayerOptions.Options.MasterVolume;
        return (fadeOutTime);
    }

    /// <summary>
    /// Mirror of fader: at time 0.1 the volume is 0.2 of master. The final assignment lands on the
    /// exact master level regardless of float step error.
    /// </summary>
    IEnumerator faderIn()
    {
        float time = 0.0f;
        while (time <= fadeOutTime)
        {
            AudioListener.volume = time / fadeOutTime * PlayerOptions.Options.MasterVolume;
            time += 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        AudioListener.volume = PlayerOptions.Options.MasterVolume;
    }
    #endregion

    #region Scoreboard text
    /// <summary>
    /// Writes the same "Wave N" text as WaveChanged, but without the flash.
    /// </summary>
    public void updateWaveText(int wave)
    {
        waveText.text = "Wave " + wave;
    }

    public void updateGoalText(int goalCount)
    {
        goalText.text = goalCount.ToString();
    }
    #endregion

    #region popup menu

    /// <summary>
    /// Opens only when no build menu exists. hideAllDialogs first closes every dialog and the other
    /// radial menus, then the new menu is placed at radialMenuAnchor with an identity local
    /// transform.
    /// </summary>
    public void showBuildMenu(GameObject focusOn)
    {
        if (buildPanel == null)
        {
            hideAllDialogs();

            buildPanel = TowerBuildMenu.Create(focusOn, buildPanelTemplate);
            buildPanel.transform.parent = radialMenuAnchor;
            buildPanel.transform.localPosition = Vector3.zero;
            buildPanel.transform.localRotation = Quaternion.identity;
            buildPanel.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The panel field is cleared at once while the menu animates out. If a site is still selected,
    /// OnSelected is then broadcast again through its hierarchy.
    /// </summary>
    public void hideBuildMenu()
    {
        if (buildPanel != null)
        {
            buildPanel.GetComponent<TowerBuildMenu>().AnimatedDestroy();
            buildPanel = null;
        }

        if (selectedBuildSite != null)
        {
            selectedBuildSite.BroadcastMessage("OnSelected");
        }
    }

    /// <summary>
    /// Toggles the pause menu. With no pause menu, it clears all selections and creates one.
    /// Otherwise the existing one is animated away.
    /// </summary>
    public void showPauseDialog()
    {
        if (pauseRadialMenu == null)
        {            
            clearAllSelections();            
            pauseRadialMenu = PauseRadialMenu.Create();        
        }
        else
        {
            pauseRadialMenu.GetComponent<PauseRadialMenu>().AnimatedDestroy();
        }    
    }

    /// <summary>
    /// While the pause menu exists, the requested scale is ignored and time stays stopped. For
    /// example, setTimeScale(2) with the menu up gives 0.
    /// </summary>
    public void setTimeScale(float newScale)
    {
        Time.timeScale = (pauseRadialMenu == null) ? newScale : 0.0f;
    }

    /// <summary>
    /// Destroys every dialog under uiAnchor and closes the build, upgrade, resource and civilian
    /// menus. Raider and pause menus are left open, and selections are kept.
    /// </summary>
    public void hideAllDialogs()
    {
        foreach (Transform child in uiAnchor)
        {
            Destroy(child.gameObject);
        }

        hideBuildMenu();
        hideUpgradeMenu();

        HideResourceMenu();
        HideCivilianMenu();       

        if (selectedBuildSite != null)
        {
            // A selected build site keeps its selection, and its BuildSite component is also told
            // OnSelected directly.
            selectedBuildSite.GetComponent<BuildSite>().OnSelected();
        }
    }

    /// <summary>
    /// Needs no open upgrade menu, a non-null target and at least one child under the target's
    /// "Attach" child. Otherwise it does nothing.
    /// </summary>
    public void showUpgradeMenu(GameObject focusOn)
    {
        if ((upgradePanel == null) && (focusOn != null) && (focusOn.transform.FindChild("Attach").childCount > 0))
        {            
            hideAllDialogs();
            // The extended template is picked when a pod is enabled and the turret accepts pods.
            // Failing that, it is picked when the turret's boresight can be switched on or off.
            // For example, with no pods enabled but boresightCanBeEnabled true, the extended menu
            // is still used.
            bool bAttachPods = GameState.Instance.IsEnabledAnyPod();
            BaseTurret baseTurret = focusOn.transform.FindChild("Attach").GetChild(0).GetComponent<BaseTurret>();
            if (baseTurret != null)
            {
                bAttachPods &= baseTurret.acceptsPods();
            }
            if (!bAttachPods && baseTurret != null)
            {
                bAttachPods |= (baseTurret.boresightCanBeDisabled || baseTurret.boresightCanBeEnabled);
            }
            // The menu targets the turret object, which is the first child of Attach, not the
            // build site itself.
            upgradePanel = TowerUpgradeMenu.Create(focusOn.transform.FindChild("Attach").GetChild(0).gameObject, (bAttachPods ? turretUpgradeMenuExtTemplate : turretUpgradeMenuTemplate));
            upgradePanel.transform.parent = radialMenuAnchor;
            upgradePanel.transform.localScale = Vector3.one;
            upgradePanel.transform.localPosition = Vector3.zero;
            upgradePanel.transform.localRotation = Quaternion.identity;
            // Flags the selected site as the menu's target. hideUpgradeMenu sends false to undo
            // this.
            selectedBuildSite.BroadcastMessage("OnMenuTarget", true);
        }
    }

    /// <summary>
    /// Clears the panel field immediately while the menu animates out. A still-selected site then
    /// gets OnSelected and OnMenuTarget(false) through its whole hierarchy.
    /// </summary>
    public void hideUpgradeMenu()
    {
        if (upgradePanel != null)
        {
            upgradePanel.GetComponent<RadialMenu>().AnimatedDestroy();
            upgradePanel = null;
        }

        if (selectedBuildSite != null)
        {
            selectedBuildSite.BroadcastMessage("OnSelected");
            selectedBuildSite.BroadcastMessage("OnMenuTarget", false);
        }
    }

    /// <summary>
    /// Iterating a Transform yields its direct children, so the recursion sets the layer
    /// depth-first on the root and its entire subtree.
    /// </summary>
    void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform ancestor in root)
        {
            MoveToLayer(ancestor, layer);
        }
    }

    #endregion
    
    #region Scoreboard commands
    // The user gained resources.  Flash the resource count
    public void ResourceCountChanged(float newValue)
    {
        // Subscribed to GameState in OnEnable. The count is floored for display, so 152.9 shows as
        // "Resources 152".
        resourceText.text = "Resources " + Mathf.FloorToInt(newValue);
        // The flash: the colour drops to light grey and tweens back to white over 1 s, while the
        // scale jumps to 1.07× the rest size and tweens back over the same second.
        resourceText.color = new Color32(224, 224, 224, 255);        
        TweenColor.Begin(resourceText.gameObject, 1.0f, Color.white);
        resourceText.transform.localScale = 1.07f * resourceTextInitialScale;
        TweenScale.Begin(resourceText.gameObject, 1.0f, resourceTextInitialScale);
    }

    // A new wave has started.  Flash the wave number.
    public void WaveChanged(int newValue)
    {
        // A started wave flashes harder than a resource change, at 1.12× scale instead of 1.07×,
        // with the same 1 s grey-to-white tween.
        waveText.text = "Wave " + newValue;        
        waveText.color = new Color32(224, 224, 224, 255);
        TweenColor.Begin(waveText.gameObject, 1.0f, Color.white);

        waveText.transform.localScale = 1.12f * waveTextInitialScale;
        TweenScale.Begin(waveText.gameObject, 1.0f, waveTextInitialScale);
    }

    /// <summary>
    /// Creates the widget under attachScalpsWidget on the first call only, then passes the text on
    /// to it on every call.
    /// </summary>
    public void UpdateScalpsText(string text)
    {
        if (scalpsWidget == null)
        {
            scalpsWidget = Instantiate(scalpsWidgetTemplate) as GameObject;
            scalpsWidget.transform.parent = attachScalpsWidget;
            scalpsWidget.transform.localPosition = Vector3.zero;
            scalpsWidget.transform.localRotation = Quaternion.identity;
            scalpsWidget.transform.localScale = Vector3.one;
        }
        scalpsWidget.GetComponent<ScalpsWidget>().updateScalpsText(text);
    }

    /// <summary>
    /// Hides by disabling every UIWidget in the widget's hierarchy rather than deactivating the
    /// object, so showScalpsText can re-enable them. Does nothing before the widget exists.
    /// </summary>
    public void hideScalpsText()
    {
        if (scalpsWidget != null)
        {
            UIWidget[] widgetsWith = scalpsWidget.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in widgetsWith)
            {
                widget.enabled = false;
            }
        }
    }

    public void showScalpsText()
    {
        if (scalpsWidget != null)
        {
            UIWidget[] widgetsWith = scalpsWidget.GetComponentsInChildren<UIWidget>();
            foreach (UIWidget widget in widgetsWith)
            {
                widget.enabled = true;
            }
        }
        else
        {
            // When there is no widget yet, this creates one showing "0/0".
            UpdateScalpsText("0" + "/" + "0"); // Just show the zero's state, better than nothing.
        }
    }
    #endregion

    #region game state events
    /// <summary>
    /// Clicking the kill plane or the path deselects everything and closes every selection menu.
    /// </summary>
    public void OnClick_KillPlane(Vector3 position)
    {
        clearAllSelections();
    }

    public void OnClick_Path(Vector3 position)
    {
        DoNothing();
        clearAllSelections();
    }

    /// <summary>
    /// A child under the site's "Attach" child means the site is occupied, which leads to the
    /// upgrade menu; otherwise the build menu is used. Clicks are ignored while paused.
    /// </summary>
    public void OnClick_BuildSite(GameObject buildSite)
    {
        if (buildSite.transform.FindChild("Attach").childCount == 0)
        {
            if (!IsGamePaused) OnEmptyBuildSiteIsCommandTarget(buildSite);
        }
        else
        {
            if (!IsGamePaused) OnOccupiedBuildSiteIsCommandTarget(buildSite);
        }
    }

    /// <summary>
    /// A command (select plus menu toggle) needs an unpaused, ticking game. Tutorial mode also gets
    /// it when paused or not ticking. In every other case the civilian is only selected.
    /// </summary>
    public void OnClick_Civilian(GameObject civilian)
    {
        if (!IsGamePaused && GameState.Instance.IsTicking)
        {
            OnCivilianIsCommandTarget(civilian);
        } else if (GameType.Instance.Mode == GameType.MODE.TUTORIAL){
            OnCivilianIsCommandTarget(civilian);
        } else {
            selectCivilian(civilian);
        }
    }

    /// <summary>
    /// A command needs an unpaused, ticking game. Otherwise the raider is only selected, with no
    /// menu.
    /// </summary>
    public void OnClick_Raider(GameObject raider)
    {
        if (!IsGamePaused && GameState.Instance.IsTicking)
        {
            OnRaiderIsCommandTarget(raider);
        }
        else
        {
            selectRaider(raider);
        }
    }

    /// <summary>
    /// With a civilian selected, a waypoint click sends it to the waypoint and clears the other
    /// selections while keeping the civilian selected. With no civilian selected, it clears
    /// everything.
    /// </summary>
    public void OnClick_Waypoint(GameObject waypoint)
    {
        if (SelectedCivilian != null)
        {
            clearResourceSelection();
            clearBuildSiteSelection();
            clearRaiderSelection();
            SelectedCivilian.GetComponent<AICivilian>().GotoLocation(waypoint.transform.position);
        }
        else
        {
            clearAllSelections();
        }
    }

    /// <summary>
    /// While ticking, an unparented object or one tagged "Resource" becomes a command target with a
    /// menu. A parented object with another tag is only selected, as is any resource while paused
    /// or not ticking.
    /// </summary>
    public void OnClick_Resource(GameObject resource)
    {
        if (!IsGamePaused && GameState.Instance.IsTicking)
        {
            if (resource.transform.parent == null || resource.tag.CompareTo("Resource") == 0)
            {
                OnResourceIsCommandTarget(resource);
            }
            else
            {
                selectResource(resource);
            }
        }
        else
        {
            selectResource(resource);
        }
    }

    /// <summary>
    /// Goals respond only to an unpaused, ticking game. Otherwise the click is ignored and the
    /// selection is left untouched.
    /// </summary>
    public void OnClick_Goal(GameObject goal)
    {
        if (!IsGamePaused && GameState.Instance.IsTicking)
        {
            OnGoalIsCommandTarget(goal);
        }        
    }

    /// <summary>
    /// Exits need an unpaused, ticking game and a game type that lets civilians exit. Otherwise the
    /// click does nothing.
    /// </summary>
    public void OnClick_Exit(GameObject exit)
    {
        if (!IsGamePaused && GameState.Instance.IsTicking && GameType.Instance.CiviliansCanExit)
        {
            OnExitIsCommandTarget(exit);
        }
    }
    #endregion

    public void DoNothing() 
    { 
    }

    /// <summary>
    /// Acts only on objects that have an AICivilian reporting IsAvailable while the game ticks, and
    /// otherwise does nothing. The civilian drops its current collectables before the new pickup is
    /// scheduled.
    /// </summary>
    public void PickupResource(GameObject civilian, GameObject resource)
    {
        AICivilian aic = civilian.GetComponent<AICivilian>();
        if (aic != null)
        {
            if (aic.IsAvailable)
            {
                if(GameState.Instance.IsTicking)
                {
                    aic.DropCollectableResources ();
                    aic.SchedulePickup (resource);
		            
                    // Loads the marker prefab from Resources by name and places it at the
                    // resource's position.
                    Instantiate(Resources.Load("NavigationArrow"), resource.transform.position, Quaternion.identity);
                }
            }
        }
    }

    #region Selection targets
    #region Civilian Selection
    /// <summary>
    /// clearAllSelections runs first, so the civilian menu and any other selection are gone before
    /// the new civilian receives OnSelected.
    /// </summary>
    public void selectCivilian(GameObject civilian) 
    {
        clearAllSelections();

        civilian.SendMessage("OnSelected");
        SelectedCivilian = civilian;
        if (CivilianSelectedEvent != null && (GameState.Instance.IsTicking || GameType.Instance.Mode == GameType.MODE.TUTORIAL))
        {
            //If we are ticking fire the selection event, which could open menus, but if we are not ticking don't fire the event.
            CivilianSelectedEvent(civilian);
        }            
        
    }

    /// <summary>
    /// Clicking a new civilian selects it, and because selecting closes the civilian menu, the
    /// check below then opens one. Clicking the same civilian again finds the menu open and closes
    /// it, and a third click reopens it.
    /// </summary>
    public void OnCivilianIsCommandTarget(GameObject civilian) 
    {
        bool fShowMenu = (civilian == selectedCivilian);

        if (!fShowMenu)
        {
            selectCivilian(civilian);
        }

        if (civilianMenu != null)
        {
            HideCivilianMenu();
        }
        else
        {
            ShowCivilianMenu(civilian);
        }
    }
    #endregion

    #region Resource Selection
    /// <summary>
    /// Clears everything first. Beyond the setter's change event, the extra selection event fires
    /// only while ticking.
    /// </summary>
    public void selectResource(GameObject resource)
    {        
        clearAllSelections();

        resource.SendMessage("OnSelected");
        SelectedResource = resource;
        if (ResourceSelectedEvent != null && GameState.Instance.IsTicking)
        {
            //If we are ticking fire the selection event, which could open menus, but if we are not ticking don't fire the event.
            ResourceSelectedEvent(resource);
        }            
    }

    /// <summary>
    /// Same toggle as for civilians: the first click on a new resource selects it and opens its
    /// menu, and repeated clicks alternately close and reopen the menu.
    /// </summary>
    public void OnResourceIsCommandTarget(GameObject resource)
    {
        bool fShowMenu = (resource == selectedResource);

        if (!fShowMenu)
        {
            selectResource(resource);
        }
        
        if (collectableMenu != null)
        {
            HideResourceMenu();
        }
        else
        {
            ShowResourceMenu(resource);
        }
    }
    #endregion

    #region Goal Selection
    public void selectGoal(GameObject goal)
    {
        clearAllSelections();

        goal.SendMessage("OnSelected");
        SelectedGoal = goal;
        if (GoalSelectedEvent != null && GameState.Instance.IsTicking)
        {
            //If we are ticking fire the selection event, which could open menus, but if we are not ticking don't fire the event.
            GoalSelectedEvent(goal);
        }
    }

    /// <summary>
    /// Goals have no menu. Clicking a different goal selects it, and clicking the selected goal
    /// again does nothing.
    /// </summary>
    public void OnGoalIsCommandTarget(GameObject goal)
    {
        bool fSelectGoal = (goal != SelectedGoal);;

        if (fSelectGoal)
        {
            selectGoal(goal);
        }        
    }
    #endregion

    #region Exit Selection
    public void selectExit(GameObject exit)
    {
        clearAllSelections();

        exit.SendMessage("OnSelected");
        SelectedExit = exit;
        if (ExitSelectedEvent != null && GameState.Instance.IsTicking)
        {
            //If we are ticking fire the selection event, which could open menus, but if we are not ticking don't fire the event.
            ExitSelectedEvent(exit);
        }
    }

    /// <summary>
    /// Exits behave like goals: only a different exit changes the selection, and no menu is
    /// involved.
    /// </summary>
    public void OnExitIsCommandTarget(GameObject exit)
    {
        bool fSelectExit = (exit != SelectedExit);

        if (fSelectExit)
        {
            selectExit(exit);
        }    
    }
    #endregion

    #region Raider Selection
    public void selectRaider(GameObject raider)
    {
        clearAllSelections();

        raider.SendMessage("OnSelected");
        SelectedRaider = raider;
        if (RaiderSelectedEvent != null && GameState.Instance.IsTicking)
        {
            //If we are ticking fire the selection event, which could open menus, but if we are not ticking don't fire the event.
            RaiderSelectedEvent(raider);
        }
    }

    /// <summary>
    /// Same select-then-toggle sequence as for civilians, using the raider menu.
    /// </summary>
    public void OnRaiderIsCommandTarget(GameObject raider)
    {
        bool fShowMenu = (raider == selectedRaider);

        if (!fShowMenu)
        {
            selectRaider(raider);
        }

        if (raiderRadialMenu != null)
        {
            HideRaiderMenu();
        }
        else
        {
            ShowRaiderMenu(raider);
        }
    }
    #endregion

    #region Build Site Selection
    /// <summary>
    /// A new site is selected, which closes the build menu through clearAllSelections, so the check
    /// below opens one. Clicking the same site again toggles the build menu closed and open.
    /// </summary>
    public void OnEmptyBuildSiteIsCommandTarget(GameObject buildSite)
    {
        bool fNewSelection = (buildSite != SelectedBuildSite);

        if (fNewSelection)
        {
            SelectBuildSite(buildSite);
        }

        if (buildPanel == null)
        {
            showBuildMenu(buildSite);
        }
        else
        {
            hideBuildMenu();
        }
    }

    /// <summary>
    /// Same toggle with the upgrade menu. showUpgradeMenu may still open nothing when the site
    /// holds no turret.
    /// </summary>
    public void OnOccupiedBuildSiteIsCommandTarget(GameObject buildSite)
    {
        bool fNewSelection = (buildSite != SelectedBuildSite);

        if (fNewSelection)
        {
            SelectBuildSite(buildSite);
        }

        if (upgradePanel == null)
        {            
            showUpgradeMenu(buildSite);
        }
        else
        {
            hideUpgradeMenu();
        }
    }

    /// <summary>
    /// BroadcastMessage reaches every component in the site's hierarchy, unlike the SendMessage
    /// used for the other kinds, so objects under the site also receive OnSelected.
    /// </summary>
    public void SelectBuildSite(GameObject buildSite)
    {        
        clearAllSelections();

        buildSite.BroadcastMessage("OnSelected");
        SelectedBuildSite = buildSite;
        if (BuildSiteSelectedEvent != null && GameState.Instance.IsTicking)
        {
            //If we are ticking fire the selection event, which could open menus, but if we are not ticking don't fire the event.
            BuildSiteSelectedEvent(buildSite);
        }
    }
    #endregion
    #endregion Selection Targets

    #region Clear selections
    /// <summary>
    /// Clears the selection only when the given object is the selected civilian. Passing any other
    /// object leaves the selection unchanged.
    /// </summary>
    public void ClearCivilianSelection(GameObject whom)
    {        
        if (selectedCivilian == whom)
        {
            clearCivilianSelection();
            HideCivilianMenu();
        }            
    }

    /// <summary>
    /// Same rule for resources: only a match sends OnDeselected, clears the field and closes the
    /// resource menu.
    /// </summary>
    public void ClearResourceSelection(GameObject whom)
    {            
        if (selectedResource == whom)
        {
            selectedResource.SendMessage("OnDeselected");
            SelectedResource = null;
            HideResourceMenu();
        }
    }

    /// <summary>
    /// Each private clear sends OnDeselected to the current object before nulling the field, which
    /// also raises that kind's event with null.
    /// </summary>
    void clearExitSelection()
    {
        if (selectedExit != null)
        {
            selectedExit.SendMessage("OnDeselected");
            SelectedExit = null;
        }
    }

    void clearGoalSelection()
    {
        if (selectedGoal != null)
        {
            selectedGoal.SendMessage("OnDeselected");
            SelectedGoal = null;
        }
    }

    /// <summary>
    /// The resource menu is hidden even when nothing is selected.
    /// </summary>
    void clearResourceSelection()
    {
        if (selectedResource != null)
        {
            selectedResource.SendMessage("OnDeselected");
            SelectedResource = null;
        }
        HideResourceMenu();
    }

    private void clearCivilianSelection() 
    {
        if (selectedCivilian != null)
        {
            selectedCivilian.SendMessage("OnDeselected");
            SelectedCivilian = null;
        }
        HideCivilianMenu();

        // The camera's target lock is released on every call, even with nothing selected.
        // clearRaiderSelection does the same.
        CameraController.Instance.TargetLock = null;
    }

    void clearRaiderSelection()
    {
        if (selectedRaider != null)
        {
            selectedRaider.SendMessage("OnDeselected");
            SelectedRaider = null;
        }
        HideRaiderMenu();

        CameraController.Instance.TargetLock = null;
    }

    /// <summary>
    /// Clearing a build site also closes both the build and upgrade menus. Those hides run after
    /// the field is nulled, so they do not send OnSelected again.
    /// </summary>
    void clearBuildSiteSelection()
    {
        if (selectedBuildSite != null)
        {
            selectedBuildSite.BroadcastMessage("OnDeselected");
            SelectedBuildSite = null;
        }
        hideBuildMenu();
        hideUpgradeMenu();
    }

    /// <summary>
    /// Clears every kind in turn. Because every select method calls this first, a select leaves
    /// just the new object selected.
    /// </summary>
    public void clearAllSelections()
    {
        clearResourceSelection();
        clearCivilianSelection();
        clearBuildSiteSelection();
        clearRaiderSelection();
        clearExitSelection();
        clearGoalSelection();
    }
    #endregion

    #region in and out game menus
   
    /// <summary>
    /// Closes everything, then parents the summary under uiAnchor only if Create returned an
    /// object.
    /// </summary>
    public void showEndGameDialog(HashSet<string> unlockedTrophies)
    {
        hideAllDialogs();

        GameObject endGameSummary = EndGameSummary.Create(unlockedTrophies);

        if (endGameSummary != null)
        {
            endGameSummary.transform.parent = uiAnchor;
            endGameSummary.transform.localPosition = Vector3.zero;
            endGameSummary.transform.localRotation = Quaternion.identity;
            endGameSummary.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Closes all dialogs first, loads the prefab from Resources by name and parents it under
    /// uiAnchor with a reset local transform. The dropship and locate openers follow the same
    /// steps.
    /// </summary>
    public void showStrikeTeamSelect()
    {
        hideAllDialogs();

        GameObject strikeTeamSelect = (GameObject)Instantiate(Resources.Load("StrikeTeamSelect"));

        if (strikeTeamSelect != null)
        {
            strikeTeamSelect.transform.parent = uiAnchor;
            strikeTeamSelect.transform.localPosition = Vector3.zero;
            strikeTeamSelect.transform.localRotation = Quaternion.identity;
            strikeTeamSelect.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Starts the capture coroutine by name, so the post happens a second later.
    /// </summary>
    public void postScreenshotToFacebook()
    {
        StartCoroutine("ScreenshotDelay");
    }

    /// <summary>
    /// The 1 s wait counts scaled time. The whole screen is read into an RGB24 texture, encoded as
    /// PNG and posted through PlayerProfile.Identity with a caption that includes the player's
    /// first name.
    /// </summary>
    IEnumerator ScreenshotDelay()
    {
        yield return new WaitForSeconds(1.0f);
        Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        // ReadPixels copies from the currently active render target into the texture.
        tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
        yield return null;
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);
        PlayerProfile.Identity.PostScreenShot(bytes, string.Format("{0} is stomping Raiders - in {1}", PlayerProfile.Identity.FirstName, "Tower Raiders 3"));
    }

    public void showDropShipSelect()
    {
        hideAllDialogs();

        GameObject dropShipSelect = (GameObject)Instantiate(Resources.Load("CallCivilianDropship"));

        if (dropShipSelect != null)
        {
            dropShipSelect.transform.parent = uiAnchor;
            dropShipSelect.transform.localPosition = Vector3.zero;
            dropShipSelect.transform.localRotation = Quaternion.identity;
            dropShipSelect.transform.localScale = Vector3.one;
        }
    }

    public void showStrikeTeamLocate(int strikeTeamIndex)
    {
        hideAllDialogs();

        GameObject strikeTeamLocate = (GameObject)Instantiate(Resources.Load("StrikeTeamLocate"));

        if (strikeTeamLocate != null)
        {
            strikeTeamLocate.transform.parent = uiAnchor;
            strikeTeamLocate.transform.localPosition = Vector3.zero;
            strikeTeamLocate.transform.localRotation = Quaternion.identity;
            strikeTeamLocate.transform.localScale = Vector3.one;
        }

        // After the dialog is placed, the chosen index is written onto the StrikeTeamLocate
        // component of the prefab's "StrikeTeamLocator" child.
        StrikeTeamLocate strikeTeamLocateScript = strikeTeamLocate.transform.FindChild("StrikeTeamLocator").GetComponent<StrikeTeamLocate>();
        strikeTeamLocateScript.strikeTeamIndex = strikeTeamIndex;
    }

    /// <summary>
    /// Here the prefab is instantiated before hideAllDialogs and parented only afterwards, so the
    /// new dialog is not among the uiAnchor children that get destroyed. showDropShipPurchase uses
    /// the same order.
    /// </summary>
    public void showStrikeTeamPurchase()
    {

        GameObject strikeTeamPurchase = (GameObject)Instantiate(Resources.Load("InGamePurchaseStrikeTeams"));

        if (strikeTeamPurchase != null)
        {
            hideAllDialogs();

            strikeTeamPurchase.transform.parent = uiAnchor;
            strikeTeamPurchase.transform.localPosition = Vector3.zero;
            strikeTeamPurchase.transform.localRotation = Quaternion.identity;
            strikeTeamPurchase.transform.localScale = Vector3.one;
        }
    }

    public void showDropShipPurchase()
    {
        GameObject dropShipPurchase = (GameObject)Instantiate(Resources.Load("InGamePurchaseRecruits"));

        if (dropShipPurchase != null)
        {
            hideAllDialogs();

            dropShipPurchase.transform.parent = uiAnchor;
            dropShipPurchase.transform.localPosition = Vector3.zero;
            dropShipPurchase.transform.localRotation = Quaternion.identity;
            dropShipPurchase.transform.localScale = Vector3.one;
        }
    }
    #endregion
    
    /// <summary>
    /// GameState is notified first, then the scene named "mainmenu" is loaded in place of this one.
    /// </summary>
    public void ExitGame()
    {
        GameState.Instance.OnExitGame();
        Application.LoadLevel("mainmenu");
    }
    
    #region popup dialog queue methods
    /// <summary>
    /// Maps a dialog key, case-insensitively, to an opener: "call_recruit" opens the dropship
    /// select and "call_strike" opens the strike-team select. Null, empty or unknown keys do
    /// nothing.
    /// </summary>
    public void pushDialog(string dialog)
    {
        if (!string.IsNullOrEmpty(dialog))
        {
            if (dialog.ToLower().CompareTo("call_recruit")==0)
            {
                showDropShipSelect();
            }
            else if (dialog.ToLower().CompareTo("call_strike") == 0)
            {
                showStrikeTeamSelect();
            }
        }
    }
    #endregion
}
