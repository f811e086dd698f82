using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A new device for each test, and a restart of the game on the same device: the host is reset and
/// the game's lazily built singletons are dropped, so they are built again from the saved files.
/// </summary>
static class Fresh
{
    static readonly (Type, string)[] singletons =
    {
        (typeof(PlayerProfile), "profile"), (typeof(PlayerProfile), "identity"), (typeof(PlayerProfile), "activeCampaign"),
        (typeof(PlayerOptions), "options"), (typeof(IdentityPool), "instance"), (typeof(PlayerHints), "instance"),
        (typeof(GameType), "instance"),
    };

    public static string Device()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Host.PersistentDataPath = dir;
        Restart();
        return dir;
    }

    public static void Restart()
    {
        Host.Reset();
        foreach ((Type type, string name) in singletons)
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    /// <summary>
    /// What a player does to win a level that no tower defends: as the first wave starts, each
    /// civilian is tapped and told to stop where it stands, out of the raiders' way.
    /// </summary>
    public static void HoldCiviliansHome(string report)
    {
        if (!report.StartsWith("Wave 1 started")) return;
        foreach (AICivilian civilian in UnityEngine.Object.FindObjectsOfType(typeof(AICivilian)))
        {
            HudInterface.Instance.OnClick_Civilian(civilian.gameObject);
            foreach (CivilianRadialMenu menu in HudInterface.Instance.radialMenuAnchor.GetComponentsInChildren<CivilianRadialMenu>())
                if (menu.focus == civilian.gameObject) UICamera.Click(menu.transform.Find("Stop/Button").gameObject);
        }
    }
}
