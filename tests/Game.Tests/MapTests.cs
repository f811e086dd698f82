/*
 * Walks the main-menu map with Player's screen helpers and UICamera clicks. It checks the select
 * panel before and after winning level01, unlocking level02 with credits, seating recruits on the
 * confirm panel and launching the level, and resuming or restarting a saved game. Each test starts
 * from Fresh.Device. State such as the campaign record, credits and saved game carries over
 * between the steps within a test.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class MapTests
{
    [Fact]
    public void TheMapShowsTheCampaignAndTheSelectPanelOffersTheLevelsGameTypesOnceTheFirstIsWon()
    {
        Fresh.Device();
        OpenScreen("button_play");
        // On a fresh campaign the map holds a single cell, for level01.
        Assert.Equal(new[] { "level01" }, Object.FindObjectsOfType(typeof(MapCell)).Select(c => ((MapCell)c).levelKey));
        SelectPanel select = Find<SelectPanel>();
        Assert.Equal("Outpost", select.titleLabel.text);
        // Before any game is won, the panel has no mode list.
        Assert.Null(select.modeList);
        // level01 can be started at once, so continue is live and unlock is not.
        Assert.True(select.continueButton.collider.enabled);
        Assert.False(select.unlockButton.collider.enabled);

        // HoldCiviliansHome is passed as the line callback, keeping the civilians in while the
        // level is won.
        Program.Play("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY, 120f, HoldCiviliansHome);
        Host.Step(0.05f);
        UICamera.Click(Find<EndGameSummary>().mapButton.gameObject);
        Host.Run(0.5f, 0.1f);
        // Back on the map after the win, level02 shows as Refinery and the select panel has moved
        // to it.
        MapCell refinery = GameObject.Find("screen_map/Screen_Map/ScrollingMap/level02").GetComponent<MapCell>();
        Assert.Equal("Refinery", refinery.label.text);
        select = Find<SelectPanel>();
        Assert.Equal("Refinery", select.titleLabel.text);
        Assert.True(select.continueButton.collider.enabled);

        // Clicking level01 again reopens the panel on it, now with its game types listed.
        UICamera.Click(GameObject.Find("screen_map/Screen_Map/ScrollingMap/level01"));
        Host.Step(0.1f);
        select = Find<SelectPanel>();
        Assert.Equal("Outpost", select.titleLabel.text);
        Assert.Equal(new[] { "Resources", "Runners", "Skulls", "The Jar", "Training" }, select.modeList.items);
        Assert.Equal(new[] { "Campaign", "Horde" }, select.durationList.items);
        // Runners is the default selection and its level description is shown; its leaderboard
        // button is off.
        Assert.Equal("Runners", select.modeList.selection);
        Assert.Equal("Hold the outpost", select.descLabel.text);
        Assert.False(select.leaderboardButton.collider.enabled);
        // Selecting Resources switches the definition and shows the campaign record with one win
        // and no losses.
        select.modeList.selection = "Resources";
        Assert.Equal(GameType.MODE.COLLECT_RESOURCES, select.gameTypeDefinition.mode);
        Assert.Equal("Campaign Record: 1-0-0", select.descLabel.text);
        Assert.True(select.starsIndicator.enabled);
        // The Resources game offers EASY and TOUGH and turns the leaderboard on.
        Assert.Equal(new[] { "EASY", "TOUGH" }, select.difficultyList.items);
        Assert.True(select.leaderboardButton.collider.enabled);
        // Switching the duration to Horde brings back the level description.
        select.durationList.selection = "Horde";
        Assert.Equal(GameType.DURATION.HORDE, select.gameTypeDefinition.duration);
        Assert.Equal("Hold the outpost", select.descLabel.text);

        // the panel opens on the game last confirmed, a won one: its list shows the difficulty it plays
        PlayerProfile.ActiveCampaign.SetDefaultMode("level01", GameType.MODE.COLLECT_RESOURCES);
        PlayerProfile.ActiveCampaign.SetDefaultDuration("level01", GameType.DURATION.CAMPAIGN);
        // Clicking level02 and then level01 reopens the panel, so it reads the new defaults.
        UICamera.Click(GameObject.Find("screen_map/Screen_Map/ScrollingMap/level02"));
        Host.Step(0.1f);
        UICamera.Click(GameObject.Find("screen_map/Screen_Map/ScrollingMap/level01"));
        Host.Step(0.1f);
        select = Find<SelectPanel>();
        Assert.Equal("Resources", select.modeList.selection);
        Assert.Equal(GameType.DifficultyString(select.gameDifficulty), select.difficultyList.selection);

        // a cell whose level the campaign lacks is left as it is, also when a level is unlocked
        GameObject stray = (GameObject)Object.Instantiate(GameObject.Find("screen_map/Screen_Map/ScrollingMap/level01"));
        // The copy is keyed to level09, which the campaign does not contain.
        stray.GetComponent<MapCell>().levelKey = "level09";
        Host.Step(0.1f);
        // Unlocking a level while the stray cell exists must log no errors.
        PlayerProfile.Profile.Upgrades.UnlockLevel("level03", 1);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void ALockedLevelOpensTheUnlockDialogWhichUnlocksItForCreditsOrOffersCredits()
    {
        Fresh.Device();
        // Unlocking the level01 trophy makes level02 appear on the map while still locked.
        PlayerProfile.Profile.TrophyCollection.UnlockTrophy("level01");
        OpenScreen("button_play");
        UICamera.Click(GameObject.Find("screen_map/Screen_Map/ScrollingMap/level02"));
        Host.Step(0.1f);
        SelectPanel select = Find<SelectPanel>();
        // A locked level can't be continued; its unlock button opens the dialog.
        Assert.False(select.continueButton.collider.enabled);
        UICamera.Click(select.unlockButton);
        Host.Step(0.1f);
        UnlockDialog dialog = Find<UnlockDialog>();
        // The cost shown is 200 credits, in the label's own markup.
        Assert.Equal("Cost: [C0C0C0]200 C[-]", dialog.costText.text);
        // With 0 credits the unlock button is off, and get-more leaves the balance at 0.
        Assert.False(dialog.unlockImageButton.EnabledState);
        UICamera.Click(dialog.getMoreButton.gameObject);
        Host.Step(0.1f);
        Assert.Equal(0, PlayerProfile.Profile.VirtualCurrencyBalance);

        PlayerProfile.Profile.AddVirtualCurrency(250);
        // With 250 credits the button turns on; unlocking spends 200 and leaves 50, closes the
        // dialog and enables continue.
        Assert.True(dialog.unlockImageButton.EnabledState);
        UICamera.Click(dialog.unlockButton.gameObject);
        Host.Step(0.1f);
        Assert.Null(Find<UnlockDialog>());
        Assert.Equal(50, PlayerProfile.Profile.VirtualCurrencyBalance);
        Assert.True(select.continueButton.collider.enabled);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void ConfirmTakesRecruitsUpToTheRosterAndEngageLaunchesTheLevel()
    {
        Fresh.Device();
        OpenScreen("button_play");
        UICamera.Click(Find<SelectPanel>().continueButton);
        Host.Step(0.1f);
        ConfirmPanel confirm = Find<ConfirmPanel>();
        // Each cell carries one recruit's identity.
        IdentityCell[] cells = confirm.identitiesRoot.GetComponentsInChildren<IdentityCell>();
        Assert.NotEmpty(cells);
        HumanIdentity first = cells[0].identity, second = cells[1].identity, third = cells[2].identity;
        // Cells 1 and 2 fill passenger seats 0 and 1 in click order, and seat 2 stays disabled
        // after the click on cell 0.
        UICamera.Click(cells[1].gameObject);
        UICamera.Click(cells[2].gameObject);
        UICamera.Click(cells[0].gameObject);
        // Unity's bool conversion checks that cell 0 still exists after its click.
        Assert.True(cells[0]);
        Assert.Same(second, confirm.passengers[0].Identity);
        Assert.Same(third, confirm.passengers[1].Identity);
        Assert.False(confirm.passengers[2].collider.enabled);
        // Clicking a seated passenger empties that seat.
        UICamera.Click(confirm.passengers[1].gameObject);
        Assert.Null(confirm.passengers[1].Identity);

        // Engage loads level01 with the remaining recruit, the second identity, among its
        // civilians.
        UICamera.Click(confirm.transform.Find("Engage").gameObject);
        Host.Run(3f, 0.1f);
        Assert.Equal("level01", Application.loadedLevelName);
        Assert.NotNull(GameState.Instance);
        Assert.Equal("level01", GameType.Instance.LevelKey);
        Assert.Contains(Object.FindObjectsOfType(typeof(AICivilian)), c => ((AICivilian)c).identity == second);
        Assert.Empty(Host.Errors);
    }

    /// <summary>
    /// Runs a level for a while, pauses and leaves for the map, which then offers the saved game.
    /// </summary>
    static void ReturnToTheMapMidLevel()
    {
        Host.Run(2f, 0.1f);
        Pause();
        LeaveForTheMap();
    }

    [Fact]
    public void ALevelWithASavedGameOffersResumeWhichLoadsItOrRestartWhichDeletesTheSave()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.DEFEND_ITEM, GameType.DURATION.HORDE, GameType.DIFFICULTY.EASY);
        ReturnToTheMapMidLevel();
        ResumePanel resume = Find<ResumePanel>();
        // With a saved game the map shows the resume panel instead of the select panel, labelled
        // with the saved mode, duration and difficulty.
        Assert.Null(Find<SelectPanel>());
        Assert.Equal("The Jar", resume.modeLabel.text);
        Assert.Equal("Horde", resume.durationLabel.text);
        Assert.Equal("EASY", resume.difficultyLabel.text);
        // Restart deletes the save and replaces the resume panel with the select panel.
        UICamera.Click(resume.restartButton.gameObject);
        Host.Step(0.1f);
        Assert.False(GameType.CheckForSavedGame("level01"));
        Assert.Null(Find<ResumePanel>());
        Assert.NotNull(Find<SelectPanel>());

        Program.Start("level01", GameType.MODE.DEFEND_ITEM, GameType.DURATION.HORDE, GameType.DIFFICULTY.EASY);
        ReturnToTheMapMidLevel();
        // Resume reloads level01 in the saved DEFEND_ITEM mode.
        UICamera.Click(Find<ResumePanel>().resumeButton.gameObject);
        Host.Run(3f, 0.1f);
        Assert.Equal("level01", Application.loadedLevelName);
        Assert.Equal(GameType.MODE.DEFEND_ITEM, GameType.Instance.Mode);
        Assert.Empty(Host.Errors);
    }
}
