/*
 * Checks GameType's star and credit rules for level01 and the leaderboard entry of a lost horde.
 * NewGame gives each game a fresh device and builds it from the level's definition that matches
 * mode and duration.
 */
using UnityEngine;
using Xunit;

public class GameTypeRuleTests
{
    static GameType NewGame(GameType.MODE mode, GameType.DURATION duration, GameType.DIFFICULTY difficulty)
    {
        Fresh.Device();
        // List.Find gives null when no definition matches, and that null is passed on to
        // SetupNewGame.
        GameTypeDefinition definition = PlayerProfile.ActiveCampaign.LevelDescriptions.Get("level01").gameTypes.gameTypeDefinitions
            .Find(d => d.mode == mode && d.duration == duration);
        GameType.SetupNewGame("level01", definition, difficulty, null);
        return GameType.Instance;
    }

    [Fact]
    public void StarsComeFromWavesReachedInAHordeAndFromCiviliansLostInACampaign()
    {
        GameType horde = NewGame(GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.HORDE, GameType.DIFFICULTY.EASY);
        // In a horde, a loss earns half-stars from the wave reached: wave 3 or below gives 0, 4
        // gives 1, 30 gives 9 and 31 gives 10.
        Assert.Equal(0, horde.getStarsTimesTwoOnLoss(3));
        Assert.Equal(1, horde.getStarsTimesTwoOnLoss(4));
        Assert.Equal(9, horde.getStarsTimesTwoOnLoss(30));
        Assert.Equal(10, horde.getStarsTimesTwoOnLoss(31));

        GameType campaign = NewGame(GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        // A lost campaign pays nothing; a win gives 10 half-stars, 8 after one lost civilian and 6
        // after five lost.
        Assert.Equal(0, campaign.getStarsTimesTwoOnLoss(30));
        Assert.Equal(10, campaign.getStarsTimesTwoOnWin(0));
        Assert.Equal(8, campaign.getStarsTimesTwoOnWin(1));
        Assert.Equal(6, campaign.getStarsTimesTwoOnWin(5));
    }

    [Fact]
    public void HarderGamesPayMoreCreditsForTheSameStars()
    {
        // 10 half-stars pay 20 on EASY and 30 on IMPOSSIBLE, and 5 half-stars pay 12 on TOUGH.
        Assert.Equal(20, NewGame(GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY).getCreditsForStarsTimesTwo(10));
        Assert.Equal(12, NewGame(GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.TOUGH).getCreditsForStarsTimesTwo(5));
        Assert.Equal(30, NewGame(GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.IMPOSSIBLE).getCreditsForStarsTimesTwo(10));
    }

    [Fact]
    public void ALostHordeSubmitsItsScoreToTheLevelsLeaderboard()
    {
        Fresh.Device();
        // scores is static, so it is cleared to let the single-entry assert see only this game's
        // entry.
        HeyzapLib.scores.Clear();

        GameType.Results results = Program.Play("level01", GameType.MODE.DEFEND_ITEM, GameType.DURATION.HORDE, GameType.DIFFICULTY.EASY, 120f, _ => { });

        Assert.False(results.win);
        string[] score = Assert.Single(HeyzapLib.scores);
        // The entry holds level01's jar leaderboard key, the score and its display text.
        Assert.Equal(new[] { "lb_level01_jar_free", "1", "1 Waves" }, score);
        Assert.Equal(1, PlayerProfile.ActiveCampaign.getHordeRecord("level01", GameType.MODE.DEFEND_ITEM).maxWave);
        Assert.Empty(Host.Errors);
    }
}
