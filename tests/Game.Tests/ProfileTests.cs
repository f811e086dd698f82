/*
 * Tests the player profile's money, upgrades, supplies, trophies and campaign records, and that
 * they persist across a restart. Purchases are refused without prerequisites, for real money,
 * twice, or for unknown keys, and a refused purchase leaves the balance untouched. The NVStore
 * group layout is written and read back. When the internal profile file cannot be read, the
 * external copy is used, and when both are gone a new profile is started and written.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests
{
    [Fact]
    public void ProfileAndOptionsSurviveARestart()
    {
        Fresh.Device();
        PlayerProfile profile = PlayerProfile.Profile;
        Assert.Equal(0, profile.VirtualCurrencyBalance);
        // These two credits together take the balance from 0 to 200.
        Assert.True(profile.Credits.UnlockCredit("rateme120"));
        Assert.True(profile.Credits.UnlockCredit("updateme80"));
        Assert.Equal(200, profile.VirtualCurrencyBalance);

        Assert.True(profile.PurchaseUpgrade("armor"));
        // Armor at 100 and the laser-pod offer at 50 leave 200 - 150 = 50. Armor level 2 is then
        // refused and changes nothing.
        Assert.True(profile.PurchaseSupply("laser_pods_baseoffer"));
        Assert.False(profile.PurchaseUpgrade("armor", 2));
        Assert.Equal(50, profile.VirtualCurrencyBalance);
        Assert.True(profile.TrophyCollection.UnlockTrophy("level01"));
        // The profile and the options are flushed separately before the restart. The campaign win
        // is reported between them.
        profile.Flush();
        PlayerProfile.ActiveCampaign.reportGameWin("level01", GameType.DURATION.CAMPAIGN, GameType.MODE.COLLECT_RESOURCES, GameType.DIFFICULTY.TOUGH, 4, 6);
        PlayerOptions.Options.MasterVolume = 0.25f;
        PlayerOptions.Options.ConfirmRecycle = false;
        PlayerOptions.Options.Flush();

        Fresh.Restart();
        profile = PlayerProfile.Profile;
        Assert.Equal(50, profile.VirtualCurrencyBalance);
        Assert.Equal(1, profile.Upgrades.UnlockedLevel("armor"));
        // One purchase of the laser-pod offer is expected to yield three pods.
        Assert.Equal(3, profile.LaserPodBalance);
        Assert.True(profile.Credits.IsOwned("rateme120"));
        Assert.Equal(System.DateTime.Now.ToString(Trophies.datePatt, System.Globalization.CultureInfo.InvariantCulture), profile.TrophyCollection.DateTrophyUnlocked("level01"));
        Campaign.CampaignRecord record = PlayerProfile.ActiveCampaign.getCampaignRecord("level01", GameType.MODE.COLLECT_RESOURCES);
        Assert.Equal(1, record.gameWins);
        // The last argument to reportGameWin, 6, comes back as bestStarsTimesTwo. TOUGH is kept as
        // the best difficulty won.
        Assert.Equal(6, record.bestStarsTimesTwo);
        Assert.Equal(GameType.DIFFICULTY.TOUGH, record.bestDifficultyWon);
        Assert.Equal(0.25f, PlayerOptions.Options.MasterVolume);
        Assert.False(PlayerOptions.Options.ConfirmRecycle);
        Assert.False(profile.IS_GOLD());
        Assert.Empty(Host.Errors);
    }
}

public class ProfileRuleTests
{
    static PlayerProfile RichProfile(int credits)
    {
        Fresh.Device();
        PlayerProfile profile = PlayerProfile.Profile;
        profile.AddVirtualCurrency(credits);
        return profile;
    }

    [Fact]
    public void PurchasesAreRefusedWithoutTheirPrerequisitesOrForOtherMoney()
    {
        PlayerProfile profile = RichProfile(1000);

        // Range before armor, minigun2, the real-money strikes_50 and an unknown key are all
        // refused. The 1000 credits stay untouched.
        Assert.False(profile.PurchaseUpgrade("range"));
        Assert.False(profile.PurchaseUpgrade("minigun2"));
        Assert.False(profile.PurchaseSupply("strikes_50"));
        Assert.False(profile.PurchaseUpgrade("nosuchupgrade"));
        Assert.Equal(1000, profile.VirtualCurrencyBalance);

        Assert.True(profile.PurchaseUpgrade("armor"));
        Assert.False(profile.PurchaseUpgrade("armor"));
        // Armor is refused a second time but now opens range, which leaves 1000 - 100 - 150 = 750.
        Assert.True(profile.PurchaseUpgrade("range"));
        Assert.Equal(1000 - 100 - 150, profile.VirtualCurrencyBalance);

        // The key is unlocked as "Level02" and read back as "level02". The lookup is expected to
        // ignore case.
        Assert.True(profile.Upgrades.UnlockLevel("Level02", 1));
        Assert.True(profile.IsUpgradeUnlocked("level02"));

        // This offer sells once: a second purchase is refused and the balance stays at 1.
        Assert.True(profile.PurchaseSupply("level15_laser_pods"));
        Assert.False(profile.PurchaseSupply("level15_laser_pods"));
        Assert.Equal(1, profile.LaserPodBalance);
    }

    [Fact]
    public void SuppliesAreSpentAndRestocked()
    {
        PlayerProfile profile = RichProfile(100);

        Assert.True(profile.PurchaseSupply("strikes_1_vc"));
        Assert.Equal(1, profile.StrikeTeamMissionBalance);
        // Spending more than is held returns false and leaves the balance at 0.
        Assert.True(profile.Supplies.SpendSupplies("strike_teams", 1));
        Assert.False(profile.Supplies.SpendSupplies("strike_teams", 1));
        Assert.Equal(0, profile.StrikeTeamMissionBalance);
        Assert.True(profile.PurchaseSupply("strikes_1_vc"));
        Assert.Equal(1, profile.StrikeTeamMissionBalance);
        // Two strike purchases at 30 credits each leave 100 - 60 = 40.
        Assert.Equal(40, profile.VirtualCurrencyBalance);
    }

    [Fact]
    public void ATrophyIsUnlockedOnce()
    {
        PlayerProfile profile = RichProfile(0);

        Assert.True(profile.TrophyCollection.UnlockTrophy("5stars"));
        Assert.False(profile.TrophyCollection.UnlockTrophy("5stars"));
        // An unknown trophy key is refused instead of being created.
        Assert.False(profile.TrophyCollection.UnlockTrophy("nosuchtrophy"));
        Assert.True(profile.IsTrophyUnlocked("5stars"));
    }

    [Fact]
    public void AGroupHoldingOnlyEmptyGroupsLeavesTheGroupsAfterItInPlace()
    {
        Fresh.Device();
        NVStore store = new NVStore("groups.xml");
        // Group a holds only an empty group. Reading the file back must still find group b and its
        // value after it.
        store.Root.AddGroup("a").AddGroup("empty");
        store.Root.AddGroup("b").AddValue("x", 1);
        Assert.True(store.Commit());
        NVStore read = new NVStore("groups.xml");
        Assert.True(read.Read());
        Assert.Equal(1, read.Root.GetGroup("b").GetValueInt("x"));
        Assert.NotNull(read.Root.GetGroup("a"));
    }

    [Fact]
    public void AnUnreadableProfileFallsBackToItsBackupAndAMissingOneStartsNew()
    {
        RichProfile(70);
        string device = Host.PersistentDataPath;

        // The restart happens before the internal file is overwritten, and the profile is first
        // read after it. The 70 credits then come from the external copy.
        Fresh.Restart();
        File.WriteAllText(Path.Combine(device, "internal", "tr3_profile.bin"), "not a profile");
        Assert.Equal(70, PlayerProfile.Profile.VirtualCurrencyBalance);

        Fresh.Restart();
        File.Delete(Path.Combine(device, "internal", "tr3_profile.bin"));
        File.Delete(Path.Combine(device, "external", "tr3_profile.bin"));
        // With both copies gone, a new profile with 0 credits is started and written to the
        // internal folder.
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.True(File.Exists(Path.Combine(device, "internal", "tr3_profile.bin")));
    }
}
