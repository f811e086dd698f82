/*
 * Checks that a level left for the bridge mid-wave comes back after a device restart in the same
 * state and plays on to the same end. It also checks quitting from the bridge and from a level,
 * and that an unreadable save starts a new game. PlayTheJar plays the same scripted game twice,
 * once straight through and once interrupted. Units and Roster take snapshots that must match
 * before and after resuming. Raiders are counted through GameState's notification, which has to be
 * subscribed again on the resumed GameState.Instance.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class SaveTests
{
    /// <summary>
    /// Each live character or collectable becomes "name@position", and dead Destructables are
    /// skipped. The list is sorted so that the order objects are found in does not matter when two
    /// snapshots are compared.
    /// </summary>
    static string[] Units()
    {
        return Object.FindObjectsOfType(typeof(Character)).Concat(Object.FindObjectsOfType(typeof(ResourceCollectable)))
            .Where(c => ((Component)c).GetComponent<Destructable>() == null || !((Component)c).GetComponent<Destructable>().IsDead)
            .Select(c => ((Component)c).name + "@" + ((Component)c).transform.position).OrderBy(s => s).ToArray();
    }

    static string Roster()
    {
        // The recruit roster is a private instance field of GameType, so it is read by reflection.
        // Names are joined in list order, so a resumed roster must also keep its order.
        var roster = (System.Collections.Generic.List<HumanIdentity>)typeof(GameType).GetField("recruitRoster", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameType.Instance);
        return string.Join(",", roster.Select(h => h.firstName));
    }

    /// <summary>
    /// The Jar at level01 with an upgraded minigun that carries a laser pod, played until wave 2
    /// has sent its first raider; then either played on, or left for the bridge, the device
    /// restarted and the level resumed from the map. Returns the results and the raiders that came.
    /// </summary>
    static (GameType.Results, int) PlayTheJar(bool restartMidWave)
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.DEFEND_ITEM, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        int raiders = 0;
        GameState.Instance.RaiderCreatedNotification += raider => raiders++;
        PlayerProfile.Profile.AddVirtualCurrency(50);
        PlayerProfile.Profile.PurchaseSupply("laser_pods_baseoffer");
        PlayerProfile.Profile.Upgrades.UnlockLevel("minigun2", 1);
        Host.Run(0.3f, 0.1f);
        // The tower is built on BuildSite4 first. Then 100 resources are credited so that its
        // upgrade to level 2 is affordable, and the laser pod bought above is attached.
        Tap(GameObject.Find("BuildSite4").transform.position);
        UICamera.Click(BuildButton("Minigun"));
        Host.Run(0.5f, 0.1f);
        GameState.Instance.creditPlayerResources(100);
        Tap(GameObject.Find("BuildSite4").transform.position);
        UICamera.Click(Find<TowerUpgradeMenu>().upgradeButton.gameObject);
        Host.Run(0.5f, 0.1f);
        Tap(GameObject.Find("BuildSite4").transform.position);
        UICamera.Click(Find<TowerUpgradeMenu>().moreMenuButton.gameObject);
        Host.Step(0.1f);
        UICamera.Click(Find<TowerPodMenu>().laserPodButton.gameObject);
        // The level runs until wave 2 has begun and two raiders have been counted. It stops after
        // at most 2000 steps of 0.05 s, which is 100 s of game time.
        for (int i = 0; i < 2000 && (GameState.Instance.Wave < 2 || raiders < 2); i++) Host.Step(0.05f);

        if (restartMidWave)
        {
            Pause();
            // Wave, resources, units and roster are captured while paused. That way the snapshot
            // is the state that the bridge button saves.
            int wave = GameState.Instance.Wave;
            float balance = GameState.Instance.ResourceBalance;
            string[] units = Units();
            string roster = Roster();
            Assert.Contains(units, u => u.StartsWith("Raider1"));
            Assert.Single(units, u => u.StartsWith("ResourceCollectable"));

            LeaveForTheMap();
            Fresh.Restart();
            OpenScreen("button_play");
            Resume();
            // The subscription from before the restart belongs to the old game. Without this line,
            // raiders after the resume would go uncounted.
            GameState.Instance.RaiderCreatedNotification += raider => raiders++;
            Assert.Equal(wave, GameState.Instance.Wave);
            // The resource balance only has to be at least the saved value, while units and roster
            // must match exactly.
            Assert.True(GameState.Instance.ResourceBalance >= balance);
            BaseTurret tower = GameObject.Find("BuildSite4/Attach").GetComponentInChildren<BaseTurret>();
            Assert.Equal(2, tower.GetComponent<Character>().upgradeLevel);
            Assert.True(tower.hasLaserPod());
            Assert.Single(Object.FindObjectsOfType(typeof(BaseTurret)));
            Assert.Equal(units, Units());
            Assert.Equal(roster, Roster());
            Assert.True(GameState.Instance.IsTicking);
        }

        // The game plays on until results exist, within 3000 steps of 0.05 s. Once the level has
        // ended, no saved game may remain.
        for (int i = 0; i < 3000 && GameType.Instance.GameResults == null; i++) Host.Step(0.05f);
        Assert.NotNull(GameType.Instance.GameResults);
        Assert.False(GameType.CheckForSavedGame("level01"));
        Assert.Empty(Host.Errors);
        return (GameType.Instance.GameResults, raiders);
    }

    [Fact]
    public void ALevelLeftForTheBridgeResumesAfterARestartWhereItWasAndPlaysOnToTheSameEnd()
    {
        (GameType.Results unbroken, int unbrokenRaiders) = PlayTheJar(false);
        (GameType.Results resumed, int resumedRaiders) = PlayTheJar(true);
        // The interrupted game must count the same raiders and end with the same outcome and final
        // wave as the unbroken one.
        Assert.Equal(unbrokenRaiders, resumedRaiders);
        Assert.Equal(unbroken.win, resumed.win);
        Assert.Equal(unbroken.finalWave, resumed.finalWave);
    }

    [Fact]
    public void QuittingFromTheBridgeKeepsTheOptionsAndQuittingInALevelSavesIt()
    {
        Fresh.Device();
        Program.Boot();
        Host.Run(0.5f, 0.1f);
        VersionPrompt prompt = Find<VersionPrompt>();
        // The version prompt's ignore box is ticked and then cancelled. After the restart the
        // prompt is expected not to appear.
        UICamera.Click(prompt.ignoreCheckbox.gameObject);
        UICamera.Click(prompt.cancelButton.gameObject);
        Host.Step(0.1f);
        // From the bridge, two back presses are expected to quit the application.
        Escape();
        Escape();
        Assert.True(Host.HasQuit);

        Fresh.Restart();
        Program.Boot();
        Host.Run(0.5f, 0.1f);
        Assert.Null(Find<VersionPrompt>());
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(3f, 0.1f);
        // Quitting inside a level is expected to leave a saved game. The save is checked after the
        // next restart.
        Application.Quit();
        Host.Step(0.1f);
        Assert.True(Host.HasQuit);
        Assert.Empty(Host.Errors);

        Fresh.Restart();
        Assert.True(GameType.CheckForSavedGame("level01"));
    }

    [Fact]
    public void ASaveThatCannotBeReadStartsANewGame()
    {
        string device = Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(8f, 0.1f);
        Assert.True(GameState.Instance.Wave > 0);
        Pause();
        LeaveForTheMap();
        // Every file matching level01.save* in any folder under the device path is overwritten.
        // Resuming must then start a new game at wave 0, with no raiders and no logged errors.
        foreach (string save in Directory.GetFiles(device, "level01.save*", SearchOption.AllDirectories)) File.WriteAllText(save, "not a save");

        Resume();
        Assert.Equal(0, GameState.Instance.Wave);
        Assert.DoesNotContain(Units(), u => u.StartsWith("Raider1"));
        Assert.Empty(Host.Errors);
    }
}
