/*
 * Plays level01 to a win and to a loss, checking the results, the profile's rewards and records,
 * and the end-game summary buttons. It also kills a raider to check where its loot goes. Summary
 * steps once more and then finds the EndGameSummary, which is null if none is shown.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Player;

public class LevelPlayTests
{
    static EndGameSummary Summary()
    {
        Host.Step(0.05f);
        return (EndGameSummary)Object.FindObjectOfType(typeof(EndGameSummary));
    }

    [Fact]
    public void ALevelSurvivedToItsLastWaveIsWonAndRewardsTheProfile()
    {
        Fresh.Device();
        // On a fresh device level02 is still locked, and starting it is expected to throw
        // ArgumentException.
        Assert.Throws<System.ArgumentException>(() => Program.Start("level02", GameType.MODE.DEFEND_ITEM, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY));
        List<string> waves = new List<string>();

        // Each reported line is recorded and passed to HoldCiviliansHome, so the helper sees every
        // wave message.
        GameType.Results results = Program.Play("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY, 120f, line => { waves.Add(line); HoldCiviliansHome(line); });

        Assert.True(results.win);
        Assert.Contains(waves, line => line.StartsWith("Wave 2 ended"));
        // 10 half-stars are five stars, which pay 20 credits on EASY; the fresh profile starts at
        // 0, so its balance is then 20.
        Assert.Equal(10, results.starsAwardedTimesTwo);
        Assert.Equal(20, results.creditsAwarded);
        PlayerProfile profile = PlayerProfile.Profile;
        Assert.Equal(20, profile.VirtualCurrencyBalance);
        // The win unlocks the level's trophy and the five-star trophy, and opens level02.
        Assert.True(profile.IsTrophyUnlocked("level01"));
        Assert.True(profile.IsTrophyUnlocked("5stars"));
        Assert.True(profile.IsUpgradeUnlocked("level02"));
        Assert.Equal(1, PlayerProfile.ActiveCampaign.getCampaignRecord("level01", GameType.MODE.COLLECT_RESOURCES).gameWins);

        EndGameSummary summary = Summary();
        Assert.Equal("VICTORY", summary.titleLabel.text);
        Assert.Contains("Outpost", summary.trophiesLabel.text);
        Assert.NotNull(summary.nextButton);
        // The map button loads mainmenu and sets the post-game destination to MAP.
        Assert.True(UICamera.Click(summary.mapButton.gameObject));
        Host.Step(0.05f);
        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.Equal(GameType.POSTGAME_DESTINATION.MAP, GameType.Instance.PostgameDestination);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ALevelWhoseJarIsCarriedOffIsLost()
    {
        Fresh.Device();

        GameType.Results results = Program.Play("level01", GameType.MODE.DEFEND_ITEM, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.HARD, 120f, _ => { });

        Assert.False(results.win);
        // On HARD the jar is lost during wave 1.
        Assert.Equal(1, results.finalWave);
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.False(PlayerProfile.Profile.IsTrophyUnlocked("level01"));
        Campaign.ModeRecord record = PlayerProfile.ActiveCampaign.getRecord("level01", GameType.DURATION.CAMPAIGN, GameType.MODE.DEFEND_ITEM);
        // The record counts one start and one loss, and the loss gives no credits or trophy.
        Assert.Equal(1, record.gameStarts);
        Assert.Equal(1, record.gameLosses);

        EndGameSummary summary = Summary();
        Assert.Equal("DEFEAT", summary.titleLabel.text);
        // A defeat summary has no next button.
        Assert.Null(summary.nextButton);
        Assert.True(UICamera.Click(summary.retryButton.gameObject));
        Host.Step(0.05f);
        Assert.Equal("level01", Application.loadedLevelName);
        // Retry reloads level01 with GameResults cleared for the new game.
        Assert.Null(GameType.Instance.GameResults);
        Assert.Empty(Host.Errors);
    }
}

public class RaiderTests
{
    [Fact]
    public void ARaiderDamagedToDeathDiesAndItsLootGoesToThePickupSpot()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(4f);
        AIRaider raider = (AIRaider)Object.FindObjectOfType(typeof(AIRaider));
        Vector3 spot = raider.transform.position;

        Destructable body = raider.GetComponent<Destructable>();
        // Damage returns false while the raider survives the 5 and true on the 50 that kills it.
        Assert.False(body.Damage(5f, 0f, GameState.Instance.playerTeam, spot));
        Assert.True(body.Damage(50f, 0f, GameState.Instance.playerTeam, spot));
        Host.Step(0.05f);
        Assert.Equal(AIRaider.AI_STATE.DEAD, raider.State);
        Host.Run(6f);

        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.True(raider == null);
        Vector3[] pickups = System.Array.ConvertAll(Object.FindObjectsOfType(typeof(ResourceSpawner)), s => ((ResourceSpawner)s).transform.position);
        // Loot is matched on its value and on x and z only, so its height above the spawner is
        // ignored.
        Assert.Contains(Object.FindObjectsOfType(typeof(ResourceCollectable)), loot => ((ResourceCollectable)loot).VALUE == raider.resourceValue
            && System.Array.Exists(pickups, p => p.x == ((ResourceCollectable)loot).transform.position.x && p.z == ((ResourceCollectable)loot).transform.position.z));
        // On failure, the message lists every recorded error.
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }
}
