using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// What the player does in the tests: taps on the world and clicks on the menus, opening a bridge
/// screen, leaving a level for the map and resuming it, and holding the recruits at home.
/// </summary>
static class Player
{
    public static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

    /// <summary>A radial menu's button in the named slot.</summary>
    public static GameObject Button(Component menu, string slot) { return menu.transform.Find(slot + "/Button").gameObject; }

    /// <summary>The build menu's button for a kind of tower, named as the tutorials look it up.</summary>
    public static GameObject BuildButton(string kind) { return Find<TowerBuildMenu>().transform.Find(kind + "/" + kind + " Button").gameObject; }

    static Vector2 OnScreen(Vector3 world)
    {
        Camera cam = CameraController.Instance.gameCamera;
        Vector3 p = cam.ViewportToScreenPoint(cam.WorldToViewportPoint(world));
        return new Vector2(p.x, p.y);
    }

    /// <summary>A tap on the level at a point of the world, through the level camera.</summary>
    public static void Tap(Vector3 world)
    {
        Vector2 p = OnScreen(world);
        Host.Touch(0, p, TouchPhase.Began);
        Host.Step(0.05f);
        Host.Touch(0, p, TouchPhase.Ended);
        Host.Step(0.05f);
        Host.Step(0.05f);
        Host.Step(0.05f);
    }

    /// <summary>Starts the game and opens the bridge screen of the given focus button.</summary>
    public static void OpenScreen(string button)
    {
        Program.Boot();
        Host.Run(0.3f, 0.1f);
        Assert.True(UICamera.Click(GameObject.Find(button)));
        Host.Run(0.5f, 0.1f);
    }

    /// <summary>
    /// What a player does to win a level that no tower defends: as the first wave starts, each
    /// civilian is tapped and told to stop where it stands, out of the raiders' way.
    /// </summary>
    public static void HoldCiviliansHome(string report)
    {
        if (!report.StartsWith("Wave 1 started")) return;
        foreach (AICivilian civilian in Object.FindObjectsOfType(typeof(AICivilian)))
        {
            HudInterface.Instance.OnClick_Civilian(civilian.gameObject);
            foreach (CivilianRadialMenu menu in HudInterface.Instance.radialMenuAnchor.GetComponentsInChildren<CivilianRadialMenu>())
                if (menu.focus == civilian.gameObject) UICamera.Click(menu.transform.Find("Stop/Button").gameObject);
        }
    }

    /// <summary>A new game of level01's campaign for resources, with the recruits held at home.</summary>
    public static void StartLevelWithRecruitsHome()
    {
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        HoldCiviliansHome("Wave 1 started");
        Host.Run(0.3f, 0.05f);
    }

    /// <summary>The device's back key, pressed and let go.</summary>
    public static void Escape()
    {
        Host.Key(KeyCode.Escape, true);
        Host.Step(0.1f);
        Host.Key(KeyCode.Escape, false);
        Host.Step(0.1f);
    }

    public static void Pause()
    {
        UICamera.Click(GameObject.Find("HUD/Pause"));
        Host.Step(0.1f);
    }

    /// <summary>From the pause menu back to the bridge, which saves the level, and on to the map.</summary>
    public static void LeaveForTheMap()
    {
        UICamera.Click(Find<PauseRadialMenu>().transform.Find("Bridge").gameObject);
        Host.Run(0.3f, 0.1f);
        Assert.True(UICamera.Click(GameObject.Find("button_play")));
        Host.Run(0.5f, 0.1f);
    }

    /// <summary>The map's resume panel loads level01 again.</summary>
    public static void Resume()
    {
        UICamera.Click(Find<ResumePanel>().resumeButton.gameObject);
        for (int i = 0; i < 50 && Application.loadedLevelName != "level01"; i++) Host.Step(0.1f);
        Host.Step(0.01f);
    }
}
