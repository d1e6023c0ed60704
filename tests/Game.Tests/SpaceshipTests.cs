using Atomcraft;
using Godot;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>The spaceship: its interior, hold, piloting and teleports, the scanner's quest, travel and the endings.</summary>
[Collection("Game")]
public class SpaceshipTests(GameFixture game) : IDisposable
{
    /// <summary>The player's inventory and tools, the avatar's place and the ship's hold and systems, put back after each test.</summary>
    private readonly (SimCommandTests.SavedPlayer Player, Vector2 Place, SimSpaceshipSnapshot Ship) _saved = Start(game);

    /// <summary>
    /// Static because it runs from a field initialiser. xUnit builds a new instance for every test,
    /// so the state is taken before each test and Dispose puts it back after it. The session is
    /// ensured first because the avatar and ship are read here.
    /// </summary>
    private static (SimCommandTests.SavedPlayer, Vector2, SimSpaceshipSnapshot) Start(GameFixture game)
    {
        game.EnsureSession();
        return (new SimCommandTests.SavedPlayer(), Avatars.LocalAvatar.GlobalPosition, new SimSpaceshipSnapshot(Atomcraft.Game.LocalSpaceship));
    }

    public void Dispose()
    {
        _saved.Player.Dispose();
        Avatar.GlobalPosition = _saved.Place;
        Ship.InventorySlots = _saved.Ship.InventorySlots;
        Ship.SystemsState = _saved.Ship.SystemsState;
    }

    private const string Interior = "CanvasLayer/UI/SpaceshipInterior";
    private const string Hold = "CanvasLayer/UI/SpaceshipInventory";
    private const string Navigation = "CanvasLayer/UI/SpaceshipNavigation";

    private static SimPlayerSnapshot Player => Atomcraft.Game.LocalPlayerSnapshot;
    private static SimSpaceshipSnapshot Ship => Atomcraft.Game.LocalSpaceship;
    private static Spaceship ShipNode => Atomcraft.Game.World.Spaceship;
    private static Avatar Avatar => Avatars.LocalAvatar;

    private static short Id(string material) => Materials.ToMaterialTypeId(material);

    /// <summary>A session on the gameplay page with no window open; the scanner's quest is taken unless a test asks otherwise.</summary>
    private void InGameplay()
    {
        game.EnsureSession();
        if (UI.CurrentPageId != PageId.Gameplay) Atomcraft.Game.UI.SetUIPage(PageId.Gameplay);
        Gameplay.SetCurrentWindowId(WindowId.None);
        // With the scanner's quest marked as taken, entering the ship opens no artifact detector
        // dialog. The scanner test sets None after this call.
        Atomcraft.Game.LocalQuestStep = QuestStep.GotArtifactDetector;
        // Every test starts on foot, with the ship idle.
        if (Avatar.SpaceshipActive)
        {
            Avatar.SetSpaceshipMode(false);
            ShipNode.SetIdleMode();
        }
    }

    /// <summary>Gives a material (1000) or a tool with the console's give command.</summary>
    private void Give(string name)
    {
        // ToggleConsole flips the console, so it is tapped only when the console is not already in
        // the wanted state.
        if (!Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        game.Run("type CanvasLayer/UI/Console/Panel/LineEdit give " + name);
        if (Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        game.Run("wait 2");
    }

    private void Console(string command)
    {
        if (!Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        game.Run("type CanvasLayer/UI/Console/Panel/LineEdit " + command);
    }

    /// <summary>Stands the avatar at the ship (the walk there is not under test) and enters it with the interact key.</summary>
    private void EnterShip()
    {
        Avatar.GlobalPosition = ShipNode.GlobalPosition;
        game.Run("wait 2", "tap KB_InteractWithBackground", "wait 2");
        Assert.Equal(PageId.SpaceshipInterior, UI.CurrentPageId);
    }

    private void SelectTool(string name)
    {
        // Steps back through at most 8 slots. The assert fails if the tool is not among them.
        for (int i = 0; i < 8 && ToolbarHUD.CurrentToolType.Name != name; i++) game.Run("tap KB_PrevToolSlot");
        Assert.Equal(name, ToolbarHUD.CurrentToolType.Name);
    }

    /// <summary>The path of the hold's row that lists the material.</summary>
    private static string Row(string material)
    {
        var list = Atomcraft.Game.Instance.GetNode<Node>($"{Hold}/Window/ScrollContainer/VBoxContainer");
        // First throws when no visible row lists the material.
        var row = list.GetChildren().OfType<ShipInventoryMaterialUIElement>().First(r => r.Visible && r.MaterialTypeName == material);
        return $"{Hold}/Window/ScrollContainer/VBoxContainer/{row.Name}";
    }

    private static List<string> ListedMaterials() => Atomcraft.Game.Instance
        .GetNode<Node>($"{Hold}/Window/ScrollContainer/VBoxContainer").GetChildren()
        .OfType<ShipInventoryMaterialUIElement>().Where(r => r.Visible).Select(r => r.MaterialTypeName).ToList();

    private JObject SavedWorld()
    {
        // Saves first and then reads the written file, so the checks see the world as it is
        // stored.
        FileManager.SaveGame(Simulation.CurrentState);
        return JObject.Parse(File.ReadAllText(Path.Combine(game.UserDir, "Worlds", "Testworld", "Testworld.world")));
    }

    private void WaitFor(Func<bool> condition, int frames)
    {
        // Polls every 30 frames, at most frames / 30 times, so 1800 gives up to 60 waits. The
        // condition is asserted once more at the end, which means a limit under 30 waits no frames
        // at all.
        for (int i = 0; i < frames / 30 && !condition(); i++) game.Run("wait 30");
        Assert.True(condition());
    }

    /// <summary>The path of the button in the list under the menu whose name label shows the text.</summary>
    private static string ButtonNamed(string menu, string text)
    {
        var list = Atomcraft.Game.Instance.GetNode<Node>($"{menu}/ScrollContainer/MarginContainer/VBoxContainer");
        // The label text must match exactly, and First throws when no visible button carries it.
        var button = list.GetChildren().OfType<Control>().First(b => b.Visible && b.GetNode<Label>("LabelName").Text == text);
        return $"{menu}/ScrollContainer/MarginContainer/VBoxContainer/{button.Name}";
    }

    /// <summary>Loads the test world again through the menus, as a player back at the main menu does.</summary>
    private void LoadWorldFromMainMenu()
    {
        game.Run("press CanvasLayer/UI/MainMenu/FullGame/ButtonSinglePlayer");
        game.Run($"press {ButtonNamed("CanvasLayer/UI/SelectPlayerMenu", "Tester")}");
        game.Run($"press {ButtonNamed("CanvasLayer/UI/SelectWorldMenu", "Testworld")}");
        // Waits up to 1800 frames for the session, the gameplay page and a valid avatar, then 10
        // more frames before closing any open window.
        WaitFor(() => Atomcraft.Game.InSession && UI.CurrentPageId == PageId.Gameplay && GodotObject.IsInstanceValid(Avatars.LocalAvatar), 1800);
        game.Run("wait 10");
        Gameplay.SetCurrentWindowId(WindowId.None);
    }

    /// <summary>From the interior, flies to the planet picked on the navigation screen and waits for the landing.</summary>
    private void FlyTo(int planet, string baseName)
    {
        EnterShip();
        game.Run($"press {Interior}/Navigation/Button");
        Assert.Equal(PageId.SpaceshipNavigation, UI.CurrentPageId);
        // Planets count from 0 and buttons from 1, so planet 1 is Planet_2.
        string screen = game.Run($"press {Navigation}/Sun/Planet_{planet + 1}/Button", $"screen {Navigation}/PlanetDetailsScreen");
        // The trailing newline makes the whole name match, not just a prefix of it.
        Assert.Contains($"LabelPlanetName: {PlanetTypes.Get(planet).SpaceshipScreenText}\n", screen);
        game.Run($"press {Navigation}/PlanetDetailsScreen/TextureButtonBlastOff");
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
        Assert.True(ShipNode.IsTakingOff);
        WaitFor(() => UI.CurrentPageId == PageId.InterplanetaryTravel, 1800);
        Assert.False(EndingManager.IsEndingActive);
        WaitFor(() => UI.CurrentPageId == PageId.Gameplay, 900);
        Assert.Equal(baseName, Atomcraft.Game.SaveData_World.PlanetTypeBaseName);
        WaitFor(() => !Client.MidCinematic, 900);
    }

    [Fact]
    public void EnteringTheShipPausesTheWorldAndAPaidRepairFixesASystem()
    {
        InGameplay();
        // With the engine broken and no silicon held, the first repair press must fail.
        Ship.SystemsState.IsEngineFunctional = false;
        Player.RemoveAllOfMaterial(Id("Silicon"));
        Avatar.GlobalPosition = ShipNode.GlobalPosition;
        Assert.Contains("EnterSpaceship/Label", game.Run("wait 2", "screen CanvasLayer/UI/Gameplay/Banner"));
        EnterShip();

        Assert.True(Atomcraft.Game.Server.IsPaused);
        string screen = game.Run($"screen {Interior}");
        foreach (string shown in new[] { "ButtonShipInventory/Label: SPACESHIP_MENU_SHIP_INVENTORY", "ButtonRepairShip/Label", "ButtonLaunchIntoSpace/Label", "ButtonExitShip/Label", "Engine/Button", "Navigation/Button", "MaterialsScience/Button" })
            Assert.Contains(shown, screen);

        // Without its 64 silicon the engine stays broken.
        game.Run($"press {Interior}/Engine/Button");
        Assert.False(Ship.SystemsState.IsEngineFunctional);
        game.Run($"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
        Assert.False(Atomcraft.Game.Server.IsPaused);

        Give("Silicon");
        EnterShip();
        game.Run($"press {Interior}/Engine/Button");
        Assert.True(Ship.SystemsState.IsEngineFunctional);
        // The repair costs 64 silicon, so 1000 - 64 = 936 are left.
        Assert.Equal(1000 - 64, Player.GetAmountOfMaterial(Id("Silicon")));
        game.Run($"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
        Assert.False(Atomcraft.Game.Server.IsPaused);
        // The repair is read back from the saved file, not from memory.
        Assert.True((bool)SavedWorld()["Spaceship"]!["SystemsState"]!["IsEngineFunctional"]!);

        // The hub's spaceship tab shows the engines fixed.
        const string hub = "CanvasLayer/UI/Gameplay/HubWindow";
        screen = game.Run("tap ToggleHubWindow", $"press {hub}/Tabs/HBoxContainer/Tab_Spaceship/Button", $"screen {hub}/Spaceship/BG/Engines");
        Assert.Contains("Fixed/LabelFixed: SPACESHIP_SYSTEM_ENGINES_FIXED", screen);
        Assert.DoesNotContain("Broken", screen);
        game.Run("tap ToggleHubWindow");
        Assert.False(Gameplay.WindowIsOpen);
    }

    [Fact]
    public void MaterialsMoveBetweenThePlayerAndTheShipsHoldAndTheHoldIsSaved()
    {
        InGameplay();
        Give("Copper");
        // Counted across player and hold, since the hold may already carry copper. After
        // Everything moves right, the hold has the whole total.
        int copper = Player.GetAmountOfMaterial(Id("Copper")) + Ship.GetAmountOfMaterial(Id("Copper"));
        EnterShip();
        game.Run($"press {Interior}/SpaceshipMenu/ButtonShipInventory");
        Assert.Equal(PageId.SpaceshipInventory, UI.CurrentPageId);
        Assert.Contains("Copper", ListedMaterials());

        game.Run($"press {Hold}/Window/Everything/ButtonRight");
        Assert.Equal(0, Player.GetAmountOfMaterial(Id("Copper")));
        Assert.Equal(copper, Ship.GetAmountOfMaterial(Id("Copper")));
        Assert.Contains($"LabelShipCount: {copper}\n", game.Run($"screen {Row("Copper")}"));

        game.Run($"press {Hold}/Window/Everything/ButtonLeft");
        Assert.Equal(copper, Player.GetAmountOfMaterial(Id("Copper")));
        Assert.Equal(0, Ship.GetAmountOfMaterial(Id("Copper")));

        game.Run($"press {Row("Copper")}/ButtonSpecific", $"type {Hold}/SpecificTransferDialogue/LocalizedNumberEntry 250",
            $"press {Hold}/SpecificTransferDialogue/ButtonRight");
        // 250 go to the hold and the player keeps the rest of the total.
        Assert.Equal(250, Ship.GetAmountOfMaterial(Id("Copper")));
        Assert.Equal(copper - 250, Player.GetAmountOfMaterial(Id("Copper")));
        game.Run($"press {Hold}/SpecificTransferDialogue/CloseButton", $"press {Hold}/Window/CloseButton",
            $"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);

        var hold = SavedWorld()["Spaceship"]!["InventorySlots"]!;
        Assert.Equal(250, (int)hold.First(slot => (string)slot["MaterialTypeName"]! == "Copper")["Amount"]!);
    }

    [Fact]
    public void FiltersSearchAndSortChooseWhatTheHoldLists()
    {
        InGameplay();
        Give("Water");
        Give("Iron");
        Give("Gold");
        EnterShip();
        game.Run($"press {Interior}/SpaceshipMenu/ButtonShipInventory");
        var all = ListedMaterials();
        Assert.Contains("Water", all);
        Assert.Contains("Iron", all);

        game.Run($"press {Hold}/Window/FilterToggles/ButtonLiquid");
        Assert.All(ListedMaterials(), name => Assert.Equal(MaterialState.Liquid, Materials.TryGetBaseMaterial(Id(name)).State));
        Assert.Contains("Water", ListedMaterials());
        game.Run($"press {Hold}/Window/FilterToggles/ButtonLiquid");

        // Only materials in the ship once its filter is on.
        game.Run($"press {Row("Gold")}/ButtonRightAll", $"press {Hold}/Window/FilterToggles/ButtonSpaceship");
        Assert.Contains("Gold", ListedMaterials());
        Assert.DoesNotContain("Iron", ListedMaterials());
        game.Run($"press {Hold}/Window/FilterToggles/ButtonSpaceship", $"press {Row("Gold")}/ButtonLeftAll");

        // A partial, lower-case search still finds Iron.
        game.Run($"type {Hold}/Window/SearchTextEdit iro");
        Assert.Contains("Iron", ListedMaterials());
        Assert.DoesNotContain("Water", ListedMaterials());
        Assert.DoesNotContain("Gold", ListedMaterials());
        game.Run($"press {Hold}/Window/ButtonClearTextEdit");
        Assert.Equal(all.Count, ListedMaterials().Count);

        // The sort style lives in the profile, so it is set back by hand at the end.
        var style = Atomcraft.Game.LocalProfile.SpaceshipInventorySortStyle;
        game.Run($"press {Hold}/Window/SortingStyles/ButtonSizeAscending");
        Assert.Equal(InventorySortStyle.SizeAscending, Atomcraft.Game.LocalProfile.SpaceshipInventorySortStyle);
        // Size order follows the total held by player and ship together.
        var amounts = ListedMaterials().Select(name => Player.GetAmountOfMaterial(Id(name)) + Ship.GetAmountOfMaterial(Id(name))).ToList();
        Assert.Equal(amounts.OrderBy(a => a), amounts);
        game.Run($"press {Hold}/Window/SortingStyles/ButtonAlphabetize");
        Assert.Equal(ListedMaterials().OrderBy(name => name, StringComparer.CurrentCultureIgnoreCase), ListedMaterials());
        Atomcraft.Game.LocalProfile.SpaceshipInventorySortStyle = style;

        game.Run($"press {Hold}/Window/CloseButton", $"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
    }

    [Fact]
    public void StoreAllKeepsHeldMaterialsWithThePlayerAndAnAmountIsCappedAtWhatTheSourceHolds()
    {
        InGameplay();
        Give("Iron");
        Give("Water");
        EnterShip();
        game.Run($"press {Interior}/SpaceshipMenu/ButtonShipInventory");
        int iron = Player.GetAmountOfMaterial(Id("Iron"));

        // Hold keeps iron with the player, so Everything moves the water but not the iron.
        game.Run($"press {Row("Iron")}/ButtonHold", $"press {Hold}/Window/Everything/ButtonRight");
        Assert.Equal(iron, Player.GetAmountOfMaterial(Id("Iron")));
        Assert.Equal(0, Player.GetAmountOfMaterial(Id("Water")));
        int water = Ship.GetAmountOfMaterial(Id("Water"));
        game.Run($"press {Row("Iron")}/ButtonHold");

        // Asks for 500 more than the ship holds. The transfer is capped, so all the water comes
        // back and the hold ends empty.
        game.Run($"press {Row("Water")}/ButtonSpecific", $"type {Hold}/SpecificTransferDialogue/LocalizedNumberEntry {water + 500}",
            $"press {Hold}/SpecificTransferDialogue/ButtonLeft");
        Assert.Equal(water, Player.GetAmountOfMaterial(Id("Water")));
        Assert.Equal(0, Ship.GetAmountOfMaterial(Id("Water")));

        // Back closes the amount dialogue first, then the hold.
        game.Run("tap Back");
        Assert.False(SpaceshipInventory.IsSpecificTransferDialogueOpen);
        game.Run($"press {Hold}/Window/CloseButton", $"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
    }

    [Fact]
    public void TheBurrowerKeyPilotsTheShipWithTheAvatarAboardUntilTheNextClick()
    {
        InGameplay();
        if (!Player.HasEquipment(Data.ToolTypes.GetIDFromName("Burrower Key"))) Give("Burrower Key");
        Avatar.GlobalPosition = ShipNode.GlobalPosition;
        SelectTool("Burrower Key");
        var start = ShipNode.GlobalPosition;

        // The click enters spaceship mode. 30 frames of Up then raise the ship more than 50
        // pixels, since smaller Y is higher.
        game.Run("tap LMB", "wait 1");
        Assert.True(Avatar.SpaceshipActive);
        Assert.False(Avatar.Visible);
        game.Run("hold KB_Up", "wait 30", "release KB_Up", "hold KB_Left", "wait 10", "release KB_Left");
        Assert.True(ShipNode.GlobalPosition.Y < start.Y - 50);
        // The avatar rides along (placed at the ship before the ship's own move of the frame).
        Assert.True(Avatar.GlobalPosition.DistanceTo(ShipNode.GlobalPosition) < 20);

        var leftAt = ShipNode.GlobalPosition;
        game.Run("tap LMB");
        Assert.False(Avatar.SpaceshipActive);
        Assert.True(Avatar.Visible);
        // The avatar is left near where the ship stood when the click came.
        Assert.True(Avatar.GlobalPosition.DistanceTo(leftAt) < 50);
        // The ship goes back to hovering at its home.
        game.Run("wait 2");
        Assert.True(ShipNode.GlobalPosition.DistanceTo(start) < 40);
    }

    [Fact]
    public void TheBeltTeleportsToTheShipAndTheTeleporterToTheCursorEachFor400Energy()
    {
        InGameplay();
        var save = Atomcraft.Game.LocalPlayerSaveData;
        int capacity = save.GetUpgradeLevel("ElectricCapacity");
        try
        {
            // Capacity level 1 holds for the test and is put back in finally.
            save.SetUpgradeLevel("ElectricCapacity", 1);
            foreach (string tool in new[] { "TeleportationBelt", "Teleporter" })
                if (!Player.HasEquipment(Data.ToolTypes.GetIDFromName(tool))) Give(tool);
            var away = ShipNode.GlobalPosition + new Vector2(800, 0);

            SelectTool("TeleportationBelt");
            Avatar.GlobalPosition = away;
            // 300 is short of the 400 cost, so the belt leaves the avatar where it stands.
            Simulation.SetElectricityCurrentCharge(300);
            game.Run("tap LMB");
            Assert.True(Avatar.GlobalPosition.DistanceTo(away) < 50);

            Simulation.SetElectricityCurrentCharge(600);
            game.Run("tap LMB");
            Assert.True(Avatar.GlobalPosition.DistanceTo(ShipNode.GlobalPosition) < 50);
            // 600 - 400 = 200. The upper bound allows up to 10 more.
            Assert.InRange(Simulation.ElectricityCurrentCharge, 200, 210);

            SelectTool("Teleporter");
            Simulation.SetElectricityCurrentCharge(600);
            game.Run("mouse 1400 540", "wait 1");
            var cursor = Utils.TileposToGlobal(Utils.GetTileMousePosition());
            // The cursor is more than 200 pixels away, so the jump can be told apart from standing
            // still.
            Assert.True(cursor.DistanceTo(Avatar.GlobalPosition) > 200);
            game.Run("tap LMB");
            Assert.True(Avatar.GlobalPosition.DistanceTo(cursor) < 50);
            Assert.InRange(Simulation.ElectricityCurrentCharge, 200, 210);
        }
        finally
        {
            save.SetUpgradeLevel("ElectricCapacity", capacity);
        }
    }

    [Fact]
    public void TheShipsScannerHandsOutTheArtifactDetectorOnTheFirstVisitOnly()
    {
        InGameplay();
        // The quest not taken and no detector held is the state of a first visit.
        Atomcraft.Game.LocalQuestStep = QuestStep.None;
        Player.RemoveEquipmentType(Data.ToolTypes.GetIDFromName("Artifact Detector"));
        EnterShip();
        // The scanner's text reads in, then the detector fades in with its button.
        string screen = game.Run("wait 200", $"screen {Interior}/ArtifactDetectorDialog");
        Assert.Contains("TextCrawl: TEXT_CRAWL_SCANNER", screen);
        Assert.Contains("ButtonGetArtifactDetector", screen);
        game.Run($"press {Interior}/ArtifactDetectorDialog/ButtonGetArtifactDetector", "wait 1");

        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
        Assert.Equal(QuestStep.GotArtifactDetector, Atomcraft.Game.LocalQuestStep);
        Assert.True(Player.HasEquipment(Data.ToolTypes.GetIDFromName("Artifact Detector")));

        EnterShip();
        Assert.DoesNotContain("ArtifactDetectorDialog", game.Run($"screen {Interior}"));
        game.Run($"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
        // The save stores GotArtifactDetector as the number 1.
        Assert.Equal(1, SavedWorld()["CurrentQuestStep"]!.Value<int>());
    }

    [Fact]
    public void LaunchingIsRefusedUntilAHundredElementsAreRestored()
    {
        InGameplay();
        // A copy, set back in finally after the test clears and refills the live dictionary.
        var restored = new Dictionary<int, int>(Atomcraft.Game.SaveData_World.RestoredElements);
        try
        {
            Atomcraft.Game.SaveData_World.RestoredElements.Clear();
            // Elements 1 to 99 are restored, one short of the hundred.
            for (int element = 1; element <= 99; element++) Atomcraft.Game.SaveData_World.AddRestoredElement(new AtomicNumber(element), 1000);
            EnterShip();
            game.Run($"press {Interior}/SpaceshipMenu/ButtonLaunchIntoSpace", "wait 1");
            Assert.Equal(PageId.SpaceshipInterior, UI.CurrentPageId);
            Assert.False(EndingManager.IsEndingActive);
            Assert.False(ShipNode.IsTakingOff);
            game.Run($"press {Interior}/SpaceshipMenu/ButtonExitShip", "wait 1");
        }
        finally
        {
            Atomcraft.Game.SaveData_World.RestoredElements = restored;
        }
    }

    [Fact]
    public void NavigatingToAnotherPlanetFliesThereAndBringsUpItsWorld()
    {
        InGameplay();
        var world = Atomcraft.Game.SaveData_World;
        // These references are assigned back only after primora is loaded again, so the world
        // keeps the NPC states and artifact locations it had before the flight.
        var npcStates = world.NPCStates;
        var artifacts = world.ArtifactLocations;
        string planets = Path.Combine(game.UserDir, "Worlds", "Testworld");
        var field = Simulation.CurrentState.Field;
        // A stretch of ground under the ship.
        var cells = Enumerable.Range(0, 200).Select(i => new Vector2I(Spaceship.TilePos.X - 100 + i, Spaceship.TilePos.Y + 40)).ToList();
        var ground = cells.Select(cell => field.Get(cell.X, cell.Y)).ToList();
        try
        {
            // The navigation system must work for the flight to go ahead.
            Ship.SystemsState.IsNavigationFunctional = true;
            // A different map object afterwards shows the new planet came up.
            var primora = Atomcraft.Game.SaveData_Map;
            FlyTo(1, "cryalune");
            // A planet never visited is generated and saved, and its map becomes the world's; the
            // ship settles at its new home.
            WaitFor(() => Atomcraft.Game.SaveData_Map != primora, 2400);
            Assert.True(File.Exists(Path.Combine(planets, "cryalune", "Map.json")));
            Assert.Equal("cryalune", (string)JObject.Parse(File.ReadAllText(Path.Combine(planets, "Testworld.world")))["PlanetTypeBaseName"]!);
            WaitFor(() => ShipNode.GlobalPosition.DistanceTo(Atomcraft.Game.SaveData_Map.SpaceshipPosition) < 40, 600);
            Assert.NotEqual(ground, cells.Select(cell => field.Get(cell.X, cell.Y)).ToList());
        }
        finally
        {
            // Back home the way an arrival does it: a planet visited before is loaded from its files.
            world.PlanetTypeBaseName = "primora";
            Assert.Equal(LoadOrCreatePlanetResult.Success, FileManager.LoadOrCreatePlanet(world, Simulation.CurrentState));
            world.NPCStates = npcStates;
            world.ArtifactLocations = artifacts;
            // The ship's home must match primora's stored map once the planet is loaded again.
            Assert.Equal(FileManager.LoadMap(world, "primora").SpaceshipPosition, Atomcraft.Game.SaveData_Map.SpaceshipPosition);
            Assert.Equal(ground, cells.Select(cell => field.Get(cell.X, cell.Y)).ToList());
        }
    }

    [Fact]
    public void LaunchingWithAHundredElementsRestoredPlaysTheEndingAndReturnsToTheMainMenuWithTheWorldSaved()
    {
        InGameplay();
        var world = Atomcraft.Game.SaveData_World;
        var restored = new Dictionary<int, int>(world.RestoredElements);
        var repaired = world.NPCStates.ToDictionary(npc => npc.NPCTypeName, npc => npc.IsShipRepaired);
        try
        {
            for (int element = 1; element <= 100; element++) world.AddRestoredElement(new AtomicNumber(element), 1000);
            // One friend's ship repaired: the friends come along.
            foreach (var npc in world.NPCStates) npc.IsShipRepaired = npc.NPCTypeName == "Fire NPC";
            EnterShip();
            game.Run($"press {Interior}/SpaceshipMenu/ButtonLaunchIntoSpace");
            Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
            Assert.True(EndingManager.IsEndingActive);
            Assert.True(ShipNode.IsTakingOff);

            WaitFor(() => UI.CurrentPageId == PageId.InterplanetaryTravel, 1800);
            Assert.Equal(EndingType.EscapeWithFriends, InterplanetaryTravel.EndingType);
            Assert.True(Atomcraft.Game.Server.IsPaused);
            var scene = Atomcraft.Game.Instance.GetNode<Control>("CanvasLayer/UI/InterplanetaryTravel/Background_Space");
            // The space scene may take up to 4200 frames to show.
            WaitFor(() => scene.Visible, 4200);
            Assert.Contains("Background_Space/TextCrawl", game.Run("wait 10", "screen CanvasLayer/UI/InterplanetaryTravel"));

            // The first press shows the whole closing text, the next one leaves.
            var text = scene.GetNode<TextCrawlWithSizeFitter>("TextCrawl");
            game.Run("tap UI_ACCEPT");
            Assert.True(text.IsTextFinished);
            game.Run("tap UI_ACCEPT", "wait 70");
            Assert.Equal(PageId.MainMenu, UI.CurrentPageId);
            Assert.False(Atomcraft.Game.InSession);
            Assert.False(EndingManager.IsEndingActive);
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(game.UserDir, "Worlds", "Testworld", "Testworld.world")));
            // The world was saved on the way to the main menu.
            Assert.True(saved["RestoredElements"]!.Count() >= 100);
        }
        finally
        {
            // The ending leaves the session, so the world is loaded again through the menus for
            // the tests that follow. If a failure stopped on another page, exiting to the main
            // menu comes first.
            if (!Atomcraft.Game.InSession)
            {
                if (UI.CurrentPageId != PageId.MainMenu) Atomcraft.Game.Instance.ExitToMainMenu();
                LoadWorldFromMainMenu();
            }
            Atomcraft.Game.SaveData_World.RestoredElements = restored;
            foreach (var npc in Atomcraft.Game.SaveData_World.NPCStates)
                npc.IsShipRepaired = repaired.TryGetValue(npc.NPCTypeName, out bool was) && was;
        }
        // Checked after finally, so the reload through the menus must end on the gameplay page.
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
    }
}
