// The first scene and the objects the "mainmenu" scene, the bridge, would hold. Scenes are not
// written: the first scene is the one object that Boot makes, and when the game loads "mainmenu"
// the host calls Build and these objects are made in its place. The views ship in src/Resources.
using UnityEngine;

public static class MenuScene
{
    static GameObject Spawn(string prefab) { return LevelScene.Spawn(prefab, prefab); }

    static Transform Attach(GameObject parent, string name, Vector3 localPosition)
    {
        Transform t = new GameObject(name).transform;
        t.parent = parent.transform;
        t.localPosition = localPosition;
        return t;
    }

    /// <summary>
    /// The first scene: the store handler, the picture cache, and the ExpansionDownloadManager that asks the Android
    /// side whether the expansion file must be downloaded and, when it need not, loads "mainmenu".
    /// </summary>
    public static void Boot()
    {
        StoreHandler();
        new GameObject("FacebookImageCache").AddComponent<FacebookImageCache>();
        new GameObject("Boot").AddComponent<ExpansionDownloadManager>();
    }

    /// <summary>
    /// The first scene's "AppStoreHandler", which keeps itself across scenes.
    /// </summary>
    public static void StoreHandler()
    {
        if (AppStoreInterface.Instance == null) new GameObject("AppStoreHandler").AddComponent<AppStoreInterface>();
    }

    /// <summary>
    /// The bridge: the Orbiter in its orbit with the camera rig inside it, the HUD with its
    /// anchors and thrust buttons, one screen for each panel, whose focus button on the bridge
    /// moves the camera to it, and the graphics settings that the options apply.
    /// </summary>
    public static void Build()
    {
        GameObject ship = new GameObject("Orbiter");
        ship.transform.position = new Vector3(0, -420, 0);
        Orbiter orbiter = ship.AddComponent<Orbiter>();
        orbiter.musicAudioSource = ship.AddComponent<AudioSource>();
        orbiter.orbit = new GameObject("Orbit").transform;
        orbiter.attachCarePackage = Attach(ship, "attach_care_package", new Vector3(0, -10, 5));
        orbiter.attachCreditPackageLaunch = Attach(ship, "attach_credit_launch", new Vector3(40, 0, 0));
        orbiter.attachCreditPackageReceive = Attach(ship, "attach_credit_receive", new Vector3(0, 0, 5));

        GameObject rig = Spawn("BridgeCameraRig");
        rig.transform.parent = ship.transform;
        rig.transform.localPosition = Vector3.zero;

        GameObject hud = Spawn("MainMenuHud");
        hud.GetComponentInChildren<screen_orbitercontrol>().orbiter = orbiter;
        Spawn("LeaderboardCheckin").transform.parent = hud.transform;

        foreach (string screen in new[] { "map", "store", "options", "trophies", "social" })
        {
            MainMenuPanel panel = Spawn("screen_" + screen).GetComponentInChildren<MainMenuPanel>();
            panel.cameraAnimTarget = rig.animation;
            panel.cameraPan = rig.GetComponentInChildren<CameraPan>();
            if (panel is MapMenuPanel) orbiter.mapPanel = (MapMenuPanel)panel;
            if (screen == "store") orbiter.storePanel = panel;
            if (screen == "options" || screen == "trophies" || screen == "store") Spawn("panel_" + screen).transform.parent = panel.transform;
            if (screen == "social") Spawn("panel_facebook_off").transform.parent = panel.transform;
        }

        GameObject graphics = new GameObject("GraphicsSettings");
        graphics.SetActive(false);
        graphics.AddComponent<GraphicsSettingsApplicator>().affectPlayerSettings = true;
        graphics.SetActive(true);
    }
}
