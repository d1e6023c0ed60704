using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>The settings pages and what persists across starts.</summary>
[Collection("Game")]
public class SettingsTests(GameFixture game)
{
    private const string Menu = "CanvasLayer/UI/SettingsMenu";
    /// <summary>
    /// The live settings object; a change to it takes effect at once, without Apply.
    /// </summary>
    private static SaveData_Device Settings => Atomcraft.Game.DeviceSettings;

    [Fact]
    public void DisplaySettingsApplyToTheWindowOnlyWhenApplied()
    {
        const string page = Menu + "/Display/ScrollContainer/VBoxContainer";
        bool fullscreen = Settings.Fullscreen;
        var resolution = Settings.DisplayResolution;
        // Fetched before the try, so the finally block can restore the selection.
        var options = Node<OptionButton>($"{page}/Resolution/OptionButton");
        try
        {
            Open("Display");
            // Only the chosen tab's page is shown.
            Assert.False(Node<Control>($"{Menu}/Localization").Visible);
            game.Run($"press {page}/Fullscreen/CheckBox");
            // OptionButton.Select does not emit item_selected, so Apply has to read the selection
            // from the control.
            options.Select(Consts.SUPPORTED_RESOLUTIONS.IndexOf(new Vector2I(1280, 800)));
            // Nothing is taken before Apply.
            Assert.Equal(fullscreen, Settings.Fullscreen);

            game.Run($"press {Menu}/Display/ButtonApplyChanges");
            Assert.Equal(!fullscreen, Settings.Fullscreen);
            Assert.Equal(new Vector2I(1280, 800), Settings.DisplayResolution);
            Assert.Equal(new Vector2I(1280, 800), DisplayServer.WindowGetSize());
            Assert.Equal(fullscreen ? DisplayServer.WindowMode.Windowed : DisplayServer.WindowMode.Fullscreen, DisplayServer.WindowGetMode());

            // A change left without Apply is gone when the page opens again.
            game.Run($"press {page}/Fullscreen/CheckBox", $"press {Menu}/ButtonAudio", $"press {Menu}/ButtonDisplay");
            // Reopening the tab shows the applied value, not the unapplied toggle.
            Assert.Equal(!fullscreen, Node<CheckBox>($"{page}/Fullscreen/CheckBox").ButtonPressed);
        }
        finally
        {
            // Sets the controls directly and applies them, so the window itself is put back too.
            Node<CheckBox>($"{page}/Fullscreen/CheckBox").ButtonPressed = fullscreen;
            options.Select(Consts.SUPPORTED_RESOLUTIONS.IndexOf(resolution));
            game.Run($"press {Menu}/Display/ButtonApplyChanges");
            Close();
        }
    }

    [Fact]
    public void AudioSlidersShowTheVolumesAsTheyAreAndSetThemLive()
    {
        const string page = Menu + "/Audio/ScrollContainer/VBoxContainer";
        float master = Settings.MasterVolume, music = Settings.MusicVolume;
        bool dripping = Settings.MuteDrippingSounds;
        try
        {
            // Set before opening, so the page must show these values.
            Settings.MasterVolume = 0.35f;
            Settings.MusicVolume = 0.5f;
            Open("Audio");
            Assert.Equal(0.35, Node<HSlider>($"{page}/MasterVolume/HSlider").Value, 3);
            // Opening must not write the slider values back.
            Assert.Equal(0.35f, Settings.MasterVolume, 3);
            Assert.Equal(0.5f, Settings.MusicVolume, 3);

            // The sliders take effect at once, without Apply.
            game.Run($"select {page}/Music/HSlider 0.8");
            Assert.Equal(0.8f, Settings.MusicVolume, 3);
            game.Run($"press {page}/MuteDrippingSounds/CheckBox");
            Assert.Equal(!dripping, Settings.MuteDrippingSounds);
        }
        finally
        {
            Settings.MasterVolume = master;
            Settings.MusicVolume = music;
            Settings.MuteDrippingSounds = dripping;
            Close();
        }
    }

    [Fact]
    public void AReboundKeyIsTakenFromTheActionThatHadItAppliedSavedAndResetToTheDefaults()
    {
        try
        {
            Open("Controls");
            var jump = Row("KB_Jump");
            var nextSlot = Row("KB_NextSlot");
            string jumpPath = ((string)jump.GetPath())["/root/Game/".Length..];

            game.Run($"press {jumpPath}/ButtonRebind");
            Assert.True(InputManager.IsListeningForRebind);
            Assert.Equal("MENU_CONTROL_PRESS_A_KEY", jump.GetNode<Label>("ButtonRebind/LabelBoundInputEvent").Text);
            game.Run($"type {jumpPath}/ButtonRebind x");
            Assert.False(InputManager.IsListeningForRebind);
            // The new key is only pending on the row until Apply.
            Assert.Equal(Key.X, ((InputEventKey)jump.BoundInputEvent).Keycode);
            Assert.Equal("X", jump.GetNode<Label>("ButtonRebind/LabelBoundInputEvent").Text);
            // X was Next Slot's default key (see the reset below), so it is taken from that row.
            Assert.Null(nextSlot.BoundInputEvent);
            // The input map stays unchanged until Apply.
            Assert.Equal(Key.Space, ((InputEventKey)InputMap.ActionGetEvents("KB_Jump")[0]).Keycode);

            game.Run($"press {Menu}/Controls/ButtonApplyChanges");
            Assert.Equal(Key.X, ((InputEventKey)InputMap.ActionGetEvents("KB_Jump")[0]).Keycode);
            Assert.Empty(InputMap.ActionGetEvents("KB_NextSlot"));
            // Checks the applied map through real input, then releases X so it is not left held.
            Input.ParseInputEvent(new InputEventKey { Keycode = Key.X, Pressed = true });
            Assert.True(Input.IsActionPressed("KB_Jump"));
            Assert.False(Input.IsActionPressed("KB_NextSlot"));
            Input.ParseInputEvent(new InputEventKey { Keycode = Key.X, Pressed = false });

            // What is saved to DeviceSettings.json binds the same key when it is read at the next start.
            FileManager.SaveDeviceSettings();
            InputMap.ActionEraseEvents("KB_Jump");
            FileManager.LoadDeviceSettings();
            Settings.ApplySettings();
            Assert.Equal(Key.X, ((InputEventKey)InputMap.ActionGetEvents("KB_Jump")[0]).Keycode);
            Assert.Empty(InputMap.ActionGetEvents("KB_NextSlot"));

            game.Run($"press {Menu}/Controls/ButtonResetToDefaults");
            Assert.Equal(Key.Space, ((InputEventKey)InputMap.ActionGetEvents("KB_Jump")[0]).Keycode);
            Assert.Equal(Key.X, ((InputEventKey)InputMap.ActionGetEvents("KB_NextSlot")[0]).Keycode);
            Assert.Equal("Space", jump.GetNode<Label>("ButtonRebind/LabelBoundInputEvent").Text);
        }
        finally
        {
            // Ends a rebind left listening if the test failed midway.
            InputManager.StopListeningForRebind();
            // Restores the default bindings for the other tests.
            game.Run($"press {Menu}/Controls/ButtonResetToDefaults");
            Close();
        }
    }

    [Fact]
    public void SimulationSettingsResizeTheSimulatedAreaWhenApplied()
    {
        var area = Settings.AvatarSimulationArea;
        bool spaceship = Settings.SpaceshipSimulationAreaActive;
        var options = Node<OptionButton>($"{Menu}/Simulation/OptionButton_AvatarSimulationArea");
        try
        {
            Open("Simulation");
            options.Select(Consts.SUPPORTED_SIM_RESOLUTIONS.IndexOf(new Vector2I(6, 4)));
            game.Run($"press {Menu}/Simulation/CheckBox_SimulateAroundSpaceship", $"press {Menu}/Simulation/ButtonApplyChanges");

            Assert.Equal(new Vector2I(6, 4), Settings.AvatarSimulationArea);
            Assert.Equal((6, 4), (Simulation.AvatarSimulationArea.ChunksWide, Simulation.AvatarSimulationArea.ChunksTall));
            // Each chunk is 64 cells, so 6 × 4 chunks give 384 × 256.
            Assert.Equal(new Vector2I(6 * 64, 4 * 64), Simulation.WindowDimensions);
            Assert.Equal(!spaceship, Simulation.IsSpaceshipSimulationAreaActive);
        }
        finally
        {
            options.Select(Consts.SUPPORTED_SIM_RESOLUTIONS.IndexOf(area));
            Node<CheckBox>($"{Menu}/Simulation/CheckBox_SimulateAroundSpaceship").ButtonPressed = spaceship;
            game.Run($"press {Menu}/Simulation/ButtonApplyChanges");
            Close();
        }
    }

    [Fact]
    public void GameplaySettingsAreTakenOnApply()
    {
        const string page = Menu + "/Gameplay/ScrollContainer/VBoxContainer";
        bool camera = Settings.HardAttachCamera, wheel = Settings.SwitchMousewheelToolbarDirection;
        var pickupLog = Settings.PickupLogDisplaySetting;
        try
        {
            Open("Gameplay");
            game.Run($"press {page}/HardAttachCamera/CheckBox", $"press {page}/SwitchMousewheelToolbarDirection/CheckBox");
            // Index 2 is expected to be DoNotShow.
            Node<OptionButton>($"{page}/PickupLogDisplay/OptionButton").Select(2);
            Assert.Equal(camera, Settings.HardAttachCamera);

            game.Run($"press {Menu}/Gameplay/ButtonApplyChanges");
            Assert.Equal(!camera, Settings.HardAttachCamera);
            Assert.Equal(!wheel, Settings.SwitchMousewheelToolbarDirection);
            Assert.Equal(PickupLogSetting.DoNotShow, Settings.PickupLogDisplaySetting);
        }
        finally
        {
            // Restored on the settings object directly, without going through Apply.
            Settings.HardAttachCamera = camera;
            Settings.SwitchMousewheelToolbarDirection = wheel;
            Settings.PickupLogDisplaySetting = pickupLog;
            Close();
        }
    }

    [Fact]
    public void DeviceSettingsBindingsAndProfilesSurviveARestart()
    {
        // An empty user folder makes this a first start.
        var userDir = Directory.CreateTempSubdirectory("settings").FullName;
        const string gameplay = Menu + "/Gameplay/ScrollContainer/VBoxContainer";
        const string firstRow = Menu + "/Controls/ScrollContainer/VBoxContainer/ControlRebindingUIElement";

        // Only this first start shows the localization intro; the second start's script does not
        // press it.
        StartTests.Start(userDir,
            "press CanvasLayer/UI/LocalizationIntro/ButtonOk", "press CanvasLayer/UI/SafetyNotice/ButtonOK",
            "press CanvasLayer/UI/MainMenu/FullGame/ButtonSettings",
            $"press {Menu}/ButtonGameplay", $"press {gameplay}/HardAttachCamera/CheckBox", $"press {Menu}/Gameplay/ButtonApplyChanges",
            $"press {Menu}/ButtonAudio", $"select {Menu}/Audio/ScrollContainer/VBoxContainer/MasterVolume/HSlider 0.3",
            $"press {Menu}/ButtonControls", $"press {firstRow}/ButtonRebind", $"type {firstRow}/ButtonRebind k", $"press {Menu}/Controls/ButtonApplyChanges",
            $"press {Menu}/TextureButtonClose",
            "press CanvasLayer/UI/MainMenu/FullGame/ButtonSinglePlayer",
            "type CanvasLayer/UI/NewPlayerMenu/LineEdit Keeper", "press CanvasLayer/UI/NewPlayerMenu/ButtonCreate",
            "quit");
        var saved = File.ReadAllText(Path.Combine(userDir, "DeviceSettings.json"));
        Assert.Contains("\"HardAttachCamera\":true", saved);
        // The trailing comma makes the match exact, so 0.3 was saved as given.
        Assert.Contains("\"MasterVolume\":0.3,", saved);
        Assert.True(File.Exists(Path.Combine(userDir, "Keeper.profile")));

        var second = StartTests.Start(userDir,
            "press CanvasLayer/UI/SafetyNotice/ButtonOK",
            "press CanvasLayer/UI/MainMenu/FullGame/ButtonSettings",
            $"press {Menu}/ButtonGameplay", $"screen {gameplay}/HardAttachCamera",
            $"press {Menu}/ButtonAudio", $"screen {Menu}/Audio/ScrollContainer/VBoxContainer/MasterVolume",
            $"press {Menu}/ButtonControls", $"screen {firstRow}",
            $"press {Menu}/TextureButtonClose",
            "press CanvasLayer/UI/MainMenu/FullGame/ButtonSinglePlayer", "screen CanvasLayer/UI/SelectPlayerMenu",
            "quit");
        Assert.Contains("CheckBox:  [x]", second);
        Assert.Contains("HSlider: 0.3", second);
        Assert.Contains("LabelBoundInputEvent: K", second);
        // Searches only the text after the player-selection page was dumped.
        Assert.Contains("Keeper", second[second.IndexOf("> screen CanvasLayer/UI/SelectPlayerMenu")..]);
    }

    private T Node<T>(string path) where T : class => game.Tree.Root.GetNode<T>("Game/" + path);

    private ControlRebindingUIElement Row(string action) =>
        Node<VBoxContainer>($"{Menu}/Controls/ScrollContainer/VBoxContainer").GetChildren().OfType<ControlRebindingUIElement>().Single(r => r.ActionName == action);

    /// <summary>Opens the settings from the in-game menu (or the main menu outside a session) at a tab.</summary>
    private void Open(string tab)
    {
        // Reaches the settings from whichever menu fits, or stays if it is already open.
        if (UI.CurrentPageId != PageId.SettingsMenu)
        {
            if (Atomcraft.Game.InSession)
            {
                Atomcraft.Game.UI.SetUIPage(PageId.InGameMenu);
                game.Run("press CanvasLayer/UI/InGameMenu/ButtonSettings");
            }
            else
            {
                Atomcraft.Game.UI.SetUIPage(PageId.MainMenu);
                game.Run("press CanvasLayer/UI/MainMenu/FullGame/ButtonSettings");
            }
        }
        Assert.Equal(PageId.SettingsMenu, UI.CurrentPageId);
        game.Run($"press {Menu}/Button{tab}");
    }

    private void Close()
    {
        // Only when the settings page is still open.
        if (UI.CurrentPageId == PageId.SettingsMenu) game.Run($"press {Menu}/TextureButtonClose");
    }
}
