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
}
