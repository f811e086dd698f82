/*
 * Drives the options screens through the Player helpers and checks where each setting lands.
 * Volume goes to AudioListener and quality to QualitySettings. Object detail is checked through
 * GraphicsSettingsApplicator and through which Scenery objects a level keeps, disables or removes.
 * Options are expected to survive Fresh.Restart and to come back when a level starts. The expected
 * defaults depend on the device model, so one test swaps SystemInfo.deviceModel and restores it.
 */
using UnityEngine;
using Xunit;
using static Player;

public class OptionsTests
{
    /// <summary>
    /// GameObject.Find returns null for an object that does not exist. That lets the tests tell a
    /// removed scenery object (Assert.Null) from one that is only disabled (renderer.enabled
    /// false).
    /// </summary>
    static GameObject Scenery(string name) { return GameObject.Find("Scenery/" + name); }

    [Fact]
    public void OptionsChosenOnTheBridgeAreAppliedSavedAndComeBackInALevel()
    {
        Fresh.Device();
        OpenScreen("button_options");
        OptionsListener page = Find<OptionsListener>();
        // These are the defaults this test expects for the model Fresh.Device leaves in place:
        // FAST render quality and LOW detail.
        Assert.Equal("Headless", page.deviceType.text);
        Assert.Equal("FAST", page.renderQualityPopup.selection);
        Assert.Equal("LOW", page.objectDetailPopup.selection);

        // Setting the controls is expected to take effect at once, with no save or level load. The
        // volume reaches AudioListener, PRETTY becomes quality level 2, and HIGH reaches the
        // detail applicator.
        page.volumeSlider.sliderValue = 0.4f;
        page.renderQualityPopup.selection = "PRETTY";
        page.objectDetailPopup.selection = "HIGH";
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(PlayerOptions.GraphicsObjectDetailValue.HIGH, GraphicsSettingsApplicator.ObjectDetailValue());

        Assert.True(UICamera.Click(page.moreOptionsButton.gameObject));
        Host.Step(0.1f);
        Options2Panel page2 = Find<Options2Panel>();
        // On this device there is no clip-shader checkbox, and the value stays
        // KNOWN_CLIP_SHADERS_ALLOWED. On an unlisted model the checkbox exists and the value
        // starts as DISABLED.
        Assert.Null(page2.clipShadersCheckbox);
        Assert.Equal(PlayerOptions.ClipShaderValue.KNOWN_CLIP_SHADERS_ALLOWED, PlayerOptions.Options.AllowClipShaders);
        // This toggles ConfirmRecycle off. The test reads it back as false after the restart.
        Assert.True(UICamera.Click(page2.recycleConfirmCheckbox.gameObject));
        Assert.True(UICamera.Click(page2.recycleInfoButton.gameObject));
        Assert.Equal("Recycle Confirm", Find<MainMenuInfo>().titleText);
        // The second page's more-options button leads back: the Options2Panel is gone and the
        // first page is found again.
        Assert.True(UICamera.Click(page2.moreOptionsButton.gameObject));
        Host.Step(0.1f);
        Assert.Null(Find<Options2Panel>());
        Assert.NotNull(Find<OptionsListener>());

        Fresh.Restart();
        // Volume and quality are overwritten after the restart. The asserts below can then only
        // pass if starting a level reapplies the saved 0.4 and level 2.
        AudioListener.volume = 1f;
        QualitySettings.SetQualityLevel(0);
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Step(0.1f);
        Assert.False(PlayerOptions.Options.ConfirmRecycle);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        // Under HIGH detail, flowers are shown, the high materials are used, and trees and heat
        // haze are kept.
        Assert.True(Scenery("Flowers").renderer.enabled);
        Assert.Equal("rock_high", Scenery("Rocks").renderer.sharedMaterial.name);
        Assert.Equal("water_high", Scenery("Water").renderer.sharedMaterial.name);
        Assert.NotNull(Scenery("Trees"));
        Assert.NotNull(Scenery("HeatHaze"));
        // Host.Errors must be empty, so nothing may have logged an error during the whole run.
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ADeviceStartsFromItsDefaultsAndALevelDropsWhatItsDetailDoesNotAllow()
    {
        Fresh.Device();
        Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
        Host.Step(0.1f);

        // A fresh device gets quality level 0 and LOW detail. At LOW, shrubs stay, grass and
        // flowers are disabled, and low or plain materials are used. Trees are removed, and the
        // rocks lose their MaterialLOD component.
        Assert.Equal(0, QualitySettings.GetQualityLevel());
        Assert.True(Scenery("Shrubs").renderer.enabled);
        Assert.False(Scenery("Grass").renderer.enabled);
        Assert.False(Scenery("Flowers").renderer.enabled);
        Assert.Equal("rock_low", Scenery("Rocks").renderer.sharedMaterial.name);
        Assert.Equal("water_plain", Scenery("Water").renderer.sharedMaterial.name);
        Assert.Null(Scenery("Trees"));
        Assert.Null(Scenery("Rocks").GetComponent<MaterialLOD>());

        // The option is set directly, without the screens. Reloading the level applies it: NAKED
        // removes the water and disables the shrubs that LOW kept.
        PlayerOptions.Options.ObjectDetail = PlayerOptions.GraphicsObjectDetailValue.NAKED;
        Application.LoadLevel("level01");
        Host.Run(0.2f, 0.1f);
        Assert.Null(Scenery("Water"));
        Assert.False(Scenery("Shrubs").renderer.enabled);
    }

    [Fact]
    public void OnAnUnknownDeviceClipShadersAreOffUntilThePlayerAllowsThem()
    {
        string model = SystemInfo.deviceModel;
        // The model is restored in finally, so later tests see the original model even if an
        // assert fails. The tests run one at a time.
        SystemInfo.deviceModel = "Unlisted phone";
        try
        {
            Fresh.Device();
            // An unlisted model falls back to the "default" device, with MEDIUM detail and clip
            // shaders disabled. Heat haze is therefore dropped from the level.
            Assert.Equal("default", PlayerOptions.Options.Device);
            Assert.Equal(PlayerOptions.GraphicsObjectDetailValue.MEDIUM, PlayerOptions.Options.ObjectDetail);
            Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
            Host.Step(0.1f);
            Assert.Null(Scenery("HeatHaze"));

            OpenScreen("button_options");
            UICamera.Click(Find<OptionsListener>().moreOptionsButton.gameObject);
            Host.Step(0.1f);
            Options2Panel page2 = Find<Options2Panel>();
            Assert.Equal(PlayerOptions.ClipShaderValue.DISABLED, PlayerOptions.Options.AllowClipShaders);
            Assert.True(UICamera.Click(page2.clipShadersInfoButton.gameObject));
            Assert.Equal("Allow Clip Shaders", Find<MainMenuInfo>().titleText);
            // The checkbox turns DISABLED into ENABLED. The next level start then keeps HeatHaze.
            Assert.True(UICamera.Click(page2.clipShadersCheckbox.gameObject));
            Assert.Equal(PlayerOptions.ClipShaderValue.ENABLED, PlayerOptions.Options.AllowClipShaders);

            Program.Start("level01", GameType.MODE.COLLECT_RESOURCES, GameType.DURATION.CAMPAIGN, GameType.DIFFICULTY.EASY);
            Host.Step(0.1f);
            Assert.NotNull(Scenery("HeatHaze"));
            Host.Run(10.5f, 0.5f);
            // Flurry events are matched by their first entry. Once the level has run a while with
            // clip shaders allowed, a CONFIG.CLIP_SHADERS_OK event is expected.
            Assert.Contains(AndroidJava.Flurry.events, e => e[0] == "CONFIG.CLIP_SHADERS_OK");

            // Disabling the option again removes HeatHaze on the next load. The option change
            // alone does not touch the level already loaded.
            PlayerOptions.Options.AllowClipShaders = PlayerOptions.ClipShaderValue.DISABLED;
            Application.LoadLevel("level01");
            Host.Run(0.2f, 0.1f);
            Assert.Null(Scenery("HeatHaze"));
            Assert.Empty(Host.Errors);
        }
        finally
        {
            SystemInfo.deviceModel = model;
        }
    }

    [Fact]
    public void SlowFramesDropTheDetailOneLevel()
    {
        Fresh.Device();
        PlayerOptions.Options.ObjectDetail = PlayerOptions.GraphicsObjectDetailValue.HIGH;
        OpenScreen("button_options");
        // Short frames of 0.05 s keep HIGH detail. Longer 0.2 s frames over 12 s are expected to
        // drop it to MEDIUM, which is exactly one step down.
        Host.Run(5f, 0.05f);
        Assert.Equal(PlayerOptions.GraphicsObjectDetailValue.HIGH, GraphicsSettingsApplicator.ObjectDetailValue());

        Host.Run(12f, 0.2f);
        Assert.Equal(PlayerOptions.GraphicsObjectDetailValue.MEDIUM, GraphicsSettingsApplicator.ObjectDetailValue());
    }
}
