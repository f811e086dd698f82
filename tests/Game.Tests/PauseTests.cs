using UnityEngine;
using Xunit;

public class PauseTests
{
    static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

    static void StartLevel()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Run(1f, 0.1f);
    }

    [Fact]
    public void PauseStopsTimeWhileItsMenuOpensFastForwardSwitchesAndTheBridgeButtonSavesAndLeaves()
    {
        StartLevel();
        Assert.True(UICamera.Click(GameObject.Find("HUD/Pause")));
        float paused = Time.time;
        Host.Run(1f, 0.1f);
        PauseRadialMenu menu = Find<PauseRadialMenu>();
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(paused, Time.time);
        Assert.Equal(menu.RADIUS_EXPANDED, menu.radius);
        Assert.True(UICamera.Click(GameObject.Find("HUD/FastForward")));
        Assert.Equal(0f, Time.timeScale);

        Assert.True(UICamera.Click(menu.transform.Find("Resume").gameObject));
        Host.Run(1f, 0.1f);
        Assert.True(menu == null);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Time.time > paused);

        GameObject fastForward = GameObject.Find("HUD/FastForward");
        UICamera.Click(fastForward);
        Assert.Equal(4f, Time.timeScale);
        Assert.Equal("hud_play_n", fastForward.GetComponentInChildren<UISprite>().spriteName);
        UICamera.Click(fastForward);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("hud_ff_n", fastForward.GetComponentInChildren<UISprite>().spriteName);

        UICamera.Click(GameObject.Find("HUD/Pause"));
        Host.Step(0.1f);
        Assert.True(UICamera.Click(Find<PauseRadialMenu>().transform.Find("Bridge").gameObject));
        Host.Run(0.3f, 0.1f);
        Assert.Equal("mainmenu", Application.loadedLevelName);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameType.CheckForSavedGame("level01"));
        Assert.Empty(Host.Errors);
    }
}
