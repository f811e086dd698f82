/*
 * Plays the level01 and level03 tutorials by waiting for each objective text in the
 * ObjectivesWidget and then performing the requested tap or click. Objective returns that text, or
 * null while no widget exists. Until steps the simulation in 0.05 s increments until a condition
 * holds or its time limit passes, then asserts the condition. LeaveForTheBridgeAndResume pauses,
 * goes to the map and resumes, so the tests can check what tutorial state survives a resume.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Player;

public class TutorialTests
{
    static string Objective()
    {
        ObjectivesWidget widget = Find<ObjectivesWidget>();
        return widget == null ? null : widget.textLabel.text;
    }

    /// <summary>
    /// done is checked again after the loop, so a timeout fails on the assertion. The default 20 s
    /// allows about 400 steps.
    /// </summary>
    static void Until(System.Func<bool> done, float seconds = 20f)
    {
        for (float t = 0; t < seconds && !done(); t += 0.05f) Host.Step(0.05f);
        Assert.True(done());
    }

    static void LeaveForTheBridgeAndResume()
    {
        Pause();
        LeaveForTheMap();
        Resume();
        Host.Run(0.5f, 0.05f);
    }

    [Fact]
    public void TheFirstTutorialWalksThePlayerFromARecruitToATowerStartsTheWavesAndOutlivesAResumeOnlyUntilItEnds()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.TUTORIAL, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Until(() => Objective() == "Tap a recruit");
        // At the first objective the game is not ticking. It starts ticking only after the minigun
        // is built.
        Assert.False(GameState.Instance.IsTicking);

        AICivilian recruit = (AICivilian)Object.FindObjectOfType(typeof(AICivilian));
        Tap(recruit.transform.position);
        Until(() => Objective() == "Send a recruit to a crate");
        UICamera.Click(Find<ResourceActionIcon>().gameObject);
        Until(() => Find<TutorialInfoButton>() != null, 60f);
        Host.Step(0.05f);

        UICamera.Click(Find<TutorialInfoButton>().infoButton.gameObject);
        Host.Step(0.05f);
        UICamera.Click(Find<MainMenuInfo>().cancelButton.gameObject);
        Until(() => Objective() == "Tap a build site");
        Tap(GameObject.Find("tr3_buildsite26").transform.position);
        Until(() => Objective() == "Build a minigun");
        Host.Step(0.05f);
        // At the build objective the widget carries a LineRenderer.
        Assert.NotNull(Find<ObjectivesWidget>().GetComponent<LineRenderer>());
        UICamera.Click(BuildButton("Minigun"));
        Until(() => GameState.Instance.IsTicking);
        LeaveForTheBridgeAndResume();
        // After the first resume exactly one TutorialLevel01 exists. Once it ends, with the wave
        // at 2 or more, a further resume must not bring it back and the game keeps ticking.
        Assert.Single(Object.FindObjectsOfType(typeof(TutorialLevel01)));
        Until(() => Find<TutorialLevel01>() == null, 60f);
        Assert.True(GameState.Instance.Wave >= 2);
        LeaveForTheBridgeAndResume();
        Assert.Null(Find<TutorialLevel01>());
        Assert.True(GameState.Instance.IsTicking);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }

    [Fact]
    public void TheBoresightTutorialGivesPodsAndWaitsForACommandTowerAndABoresight()
    {
        Fresh.Device();
        // level03 is unlocked first because this test starts it directly.
        PlayerProfile.Profile.Upgrades.UnlockLevel("level03", 1);
        Program.Start("level03", GameType.MODE.TUTORIAL, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Until(() => Objective() == "Mount all three pods on a tower");
        // At the pod objective, the tutorial has given the player one radar pod.
        Assert.Equal(1, PlayerProfile.Profile.RadarPodBalance);
        Tap(GameObject.Find("tr3_buildsite47").transform.position);
        UICamera.Click(BuildButton("Minigun"));
        Host.Run(0.5f, 0.05f);
        Tap(GameObject.Find("tr3_buildsite47").transform.position);
        UICamera.Click(Find<TowerUpgradeMenu>().moreMenuButton.gameObject);
        Host.Step(0.05f);
        TowerPodMenu pods = Find<TowerPodMenu>();
        // Mounting all three pods on the tower advances the objective to boresighting, and
        // toggling boresight on that same site lets the game start ticking.
        foreach (UIButtonDelegate pod in new[] { pods.laserPodButton, pods.missilePodButton, pods.radarPodButton }) UICamera.Click(pod.gameObject);
        Until(() => Objective() == "Boresight a tower near the command tower");
        Tap(GameObject.Find("tr3_buildsite47").transform.position);
        UICamera.Click(Find<TowerUpgradeMenu>().boresightToggleButton.gameObject);
        Until(() => GameState.Instance.IsTicking);
        Assert.True(Host.Errors.Count == 0, string.Join("\n", Host.Errors));
    }
}
