/*
 * Drives level01 through the host with simulated taps and UICamera clicks on radial menus. It
 * checks civilians, crates and raiders, a recruit's level curve, and the level camera's pan, zoom,
 * turn and tap events. Each test that runs a level starts from Fresh.Device, so saved files and
 * the game's singletons begin empty. It then starts or plays the level, advances it with Host.Step
 * or Host.Run, and finally requires Host.Errors to be empty. CameraTests.Drag builds one- and
 * two-finger gestures from Began, Moved and Ended touches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class CivilianTests
{
    /// <summary>
    /// Picks the first civilian whose IsAvailable is true; First throws when none is, which fails
    /// the test.
    /// </summary>
    static AICivilian Civilian() { return Object.FindObjectsOfType(typeof(AICivilian)).Cast<AICivilian>().First(c => c.IsAvailable); }

    [Fact]
    public void CiviliansBringResourcesHomeAndFollowTheOrdersOfTheirMenu()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Step(0.05f);
        // balance starts equal to start, so the wait loop below runs until the first
        // ResourceCountChanged event replaces it.
        float start = GameState.Instance.ResourceBalance, balance = start;
        // The lambda captures the local balance, so each event writes the new count straight into
        // the loop's condition.
        GameState.Instance.ResourceCountChanged += v => balance = v;
        // Waits at most 800 steps of 0.05, 40 in all, and stops at the first change; the assert
        // then expects that first delivery to add exactly 10.
        for (int i = 0; i < 800 && balance == start; i++) Host.Step(0.05f);
        Assert.Equal(start + 10, balance);

        AICivilian civilian = Civilian();
        Tap(civilian.transform.position);
        CivilianRadialMenu menu = Find<CivilianRadialMenu>();
        Assert.Same(civilian.gameObject, menu.focus);
        // In a resources game the civilian menu has no Exit button; the defend-people test below
        // is where Exit is offered.
        Assert.Null(menu.transform.Find("Exit"));
        // Stop and Home are expected to change the state at once, before any further step.
        UICamera.Click(Button(menu, "Stop"));
        Assert.Equal(AICivilian.AI_STATE.IDLE, civilian.State);
        UICamera.Click(Button(menu, "Home"));
        Assert.Equal(AICivilian.AI_STATE.RUN_TO_GOAL, civilian.State);
        Host.Run(0.5f, 0.05f);

        Tap(civilian.transform.position);
        // Waypoint opens a CivilianCreateWaypoint, and the next tap on the ground sets the
        // civilian's goal.
        UICamera.Click(Button(Find<CivilianRadialMenu>(), "Waypoint"));
        Assert.NotNull(Find<CivilianCreateWaypoint>());
        Vector3 there = new Vector3(60, 0, -20);
        // The distance is taken before the order so that progress can be measured after the run.
        float away = Vector3.Distance(there, civilian.transform.position);
        Tap(there);
        Assert.Equal(AICivilian.AI_STATE.GOTO_LOCATION, civilian.State);
        // Precision 0 makes xUnit round both values to whole numbers, so an arrow at x 60.3 still
        // matches 60.
        Assert.Equal(there.x, GameObject.Find("NavigationArrow(Clone)").transform.position.x, 0);
        Host.Run(1f, 0.05f);
        // Passing needs the civilian more than 10 units nearer than at the order; with away at 50
        // it must end under 40.
        Assert.True(Vector3.Distance(there, civilian.transform.position) < away - 10);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void AResourcesMenuCancelsOrSchedulesItsPickupAndARaidersMenuRaisesItsTargetting()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(0.5f, 0.05f);
        HoldCiviliansHome("Wave 1 started");
        Host.Run(0.5f, 0.05f);
        // Only crates of type RESOURCES count, and the first one found is used.
        ResourceCollectable crate = Object.FindObjectsOfType(typeof(ResourceCollectable)).Cast<ResourceCollectable>().First(c => c.collectableType == ResourceCollectable.COLLECTABLE_TYPE.RESOURCES);
        Assert.True(crate.IsScheduledForPickup);
        Tap(crate.transform.position);
        CollectableRadialMenu menu = Find<CollectableRadialMenu>();
        // A crate that is already scheduled offers Cancel and no Schedule button.
        Assert.Null(menu.transform.Find("Schedule"));
        UICamera.Click(Button(menu, "Cancel"));
        Assert.False(crate.IsScheduledForPickup);

        // Waits up to 100 steps for a raider to appear; if none does, raider below is null and the
        // test fails on its transform.
        for (int i = 0; i < 100 && Find<AIRaider>() == null; i++) Host.Step(0.05f);
        Host.Run(1f, 0.05f);
        AIRaider raider = Find<AIRaider>();
        Tap(raider.transform.position);
        RaiderRadialMenu raiderMenu = Find<RaiderRadialMenu>();
        Assert.Same(raider.gameObject, raiderMenu.focus);
        UICamera.Click(Button(raiderMenu, "Increase"));
        // Increase is expected to lift the raider's Destructable to maximum targetting priority at
        // once.
        Assert.True(raider.GetComponent<Destructable>().TargettingPriorityIsMaximum);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RunnersOrderedOutOfTheExitWinADefendPeopleGame()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.DEFEND_PEOPLE, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        // Tracks the runners already ordered, so each one gets the Exit order only once.
        HashSet<AICivilian> ordered = new HashSet<AICivilian>();
        // Runs up to 1200 steps and ends early as soon as GameResults is set at the end of the
        // game.
        for (int i = 0; i < 1200 && GameType.Instance.GameResults == null; i++)
        {
            Host.Step(0.05f);
            // On each step, looks for a Runner-tagged civilian not yet ordered; if there is none,
            // the loop just moves to the next step.
            AICivilian runner = Object.FindObjectsOfType(typeof(AICivilian)).Cast<AICivilian>().FirstOrDefault(c => c.tag == "Runner" && !ordered.Contains(c));
            if (runner == null) continue;
            Tap(runner.transform.position);
            UICamera.Click(Button(Find<CivilianRadialMenu>(), "Exit"));
            Assert.Equal(AICivilian.AI_STATE.GOTO_EXIT, runner.State);
            ordered.Add(runner);
        }
        // Exactly two runners must have been ordered out before the game ended in a win.
        Assert.Equal(2, ordered.Count);
        Assert.True(GameType.Instance.GameResults.win);
        // Both cover hints are expected to be unlocked by the end of the game.
        Assert.False(PlayerHints.Instance.isHintLocked("CoverRunner"));
        Assert.False(PlayerHints.Instance.isHintLocked("CoverDoor"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ACrateIsReservedForOneCivilianAndACancelledOneForNone()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(0.5f, 0.05f);
        ResourceCollectable[] crates = Object.FindObjectsOfType(typeof(ResourceCollectable)).Cast<ResourceCollectable>().ToArray();
        AICivilian[] civilians = Object.FindObjectsOfType(typeof(AICivilian)).Cast<AICivilian>().ToArray();
        // Right after the start, every crate is tagged InactiveResource and every civilian is
        // already heading for a resource.
        Assert.All(crates, c => Assert.Equal("InactiveResource", c.tag));
        Assert.All(civilians, c => Assert.Equal(AICivilian.AI_STATE.GOTO_RESOURCE, c.State));

        HoldCiviliansHome("Wave 1 started");
        // After HoldCiviliansHome, every crate is marked as scheduled.
        Assert.All(crates, c => Assert.True(c.IsScheduledForPickup));
        // Freeing crate 0 leaves exactly one crate that a searching civilian can reserve.
        crates[0].IsScheduledForPickup = false;
        // Setting FIND_RESOURCE is expected to act at once: civilian 0 reserves the freed crate
        // and moves on to GOTO_RESOURCE, while civilian 1 finds nothing free and stays searching.
        civilians[0].State = AICivilian.AI_STATE.FIND_RESOURCE;
        civilians[1].State = AICivilian.AI_STATE.FIND_RESOURCE;
        Assert.Equal(AICivilian.AI_STATE.GOTO_RESOURCE, civilians[0].State);
        Assert.Equal(AICivilian.AI_STATE.FIND_RESOURCE, civilians[1].State);
        // crates[1] is expected to be left unscheduled after the two state changes.
        Assert.False(crates[1].IsScheduledForPickup);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ARecruitLevelsUpAsExperienceDoublesAndStopsAtTen()
    {
        HumanIdentity recruit = new HumanIdentity { firstName = "Ann" };
        int levelUps = 0, bumps = 0;
        // Counts level-ups over the first 15 bumps, where exactly one is expected.
        for (; bumps < 15; bumps++) if (recruit.bumpSpeedExperience()) levelUps++;
        Assert.Equal(1, levelUps);
        // One speed level gives a factor of 1.05, compared to three decimals.
        Assert.Equal(1.05f, recruit.SpeedFactor, 3);
        // Continues the same counter up to 45 bumps: the second level needs 30 more, twice the
        // first 15.
        for (; bumps < 45; bumps++) if (recruit.bumpSpeedExperience()) levelUps++;
        Assert.Equal(2, levelUps);
        // 20000 more bumps push the level to its cap of 10, and no further level-up is reported.
        for (int i = 0; i < 20000; i++) if (recruit.bumpSpeedExperience()) levelUps++;
        Assert.Equal(10, recruit.speedLevel);
        Assert.Equal(10, levelUps);
        int carryUps = 0, resistUps = 0;
        // Carry and resist share one loop, and each must report exactly 10 level-ups in 80000
        // bumps.
        for (int i = 0; i < 80000; i++)
        {
            if (recruit.bumpCarryExperience()) carryUps++;
            if (recruit.bumpResistExperience()) resistUps++;
        }
        Assert.Equal(new[] { 10, 10 }, new[] { carryUps, resistUps });
    }

    [Fact]
    public void AHordeIsLostOnceTheRaidersHaveCarriedOffTheCivilians()
    {
        Fresh.Device();
        // Plays a horde with 300f as the time argument and ignores each reported line; the game is
        // expected to end lost with two civilians taken.
        GameType.Results results = Program.Play("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.HORDE, GameType.DIFFICULTY.EASY, 300f, _ => { });
        Assert.False(results.win);
        Assert.Equal(2, GameType.Instance.CiviliansLost);
        Assert.Empty(Host.Errors);
    }
}

public class CameraTests
{
    /// <summary>
    /// Finger f starts at from + spread·f and moves over five steps by a growing fraction of by,
    /// while its offset grows from spread·f to 2·spread·f; it ends at the last moved point. With
    /// spread (100,0), two fingers start 100 apart and end 200 apart, a pinch out.
    /// </summary>
    static void Drag(int fingers, Vector2 from, Vector2 by, Vector2 spread)
    {
        for (int f = 0; f < fingers; f++) Host.Touch(f, from + spread * f, TouchPhase.Began);
        Host.Step(0.05f);
        for (int step = 1; step <= 5; step++)
        {
            for (int f = 0; f < fingers; f++) Host.Touch(f, from + by * (step / 5f) + spread * f * (1 + step / 5f), TouchPhase.Moved);
            Host.Step(0.05f);
        }
        for (int f = 0; f < fingers; f++) Host.Touch(f, from + by + spread * f * 2, TouchPhase.Ended);
        Host.Step(0.05f);
        // Runs the host on after the release, before the test reads the camera.
        Host.Run(1f, 0.05f);
    }

    [Fact]
    public void TheLevelCameraPansZoomsAndTurnsWithinItsBoundsAndTapsSelectWhatTheyHit()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        CameraController camera = CameraController.Instance;
        List<string> hits = new List<string>();
        // Each event appends a label, so hits records which events fired and in what order.
        camera.GoalClickedEvent += go => hits.Add("goal");
        camera.ExitClickedEvent += go => hits.Add("exit");
        camera.WaypointClickedEvent += go => hits.Add("waypoint");
        camera.CivilianClickedEvent += go => hits.Add("civilian");
        camera.PathClickedEvent += at => hits.Add("path");
        Host.Run(0.5f, 0.05f);

        Tap(GameObject.Find("Goal").transform.position);
        Tap(GameObject.Find("Exit").transform.position);
        // The first Waypoint found must exist, or the cast yields null and .transform throws.
        Tap(((Waypoint)Object.FindObjectOfType(typeof(Waypoint))).transform.position);
        // A point on open ground is expected to raise PathClickedEvent only.
        Tap(new Vector3(-60, 0, 30));
        // The civilian handler must not fire for any of the four taps.
        Assert.Equal(new[] { "goal", "exit", "waypoint", "path" }, hits);

        Vector3 start = camera.transform.localPosition;
        // Screen.width / 2 is integer division, done before the Vector2 is built.
        Vector2 middle = new Vector2(Screen.width / 2, Screen.height / 2);
        Drag(1, middle, new Vector2(200, 0), Vector2.zero);
        Assert.NotEqual(start, camera.transform.localPosition);
        // A drag far beyond the map must still leave x and z within 120 plus fovBoundsFudge either
        // way.
        Drag(1, middle, new Vector2(-5000, 5000), Vector2.zero);
        Assert.InRange(camera.transform.localPosition.x, -120 - camera.fovBoundsFudge, 120 + camera.fovBoundsFudge);
        Assert.InRange(camera.transform.localPosition.z, -120 - camera.fovBoundsFudge, 120 + camera.fovBoundsFudge);

        float zoom = camera.zoomLerp;
        // A zero by with a growing spread moves two fingers apart in place, which must raise
        // zoomLerp.
        Drag(2, middle, Vector2.zero, new Vector2(100, 0));
        Assert.True(camera.zoomLerp > zoom);
        float turn = camera.thetaRot;
        // Moving both fingers 300 to the right while they spread must change thetaRot.
        Drag(2, middle, new Vector2(300, 0), new Vector2(50, 0));
        Assert.NotEqual(turn, camera.thetaRot);
        Assert.Empty(Host.Errors);
    }
}
