using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The player's doings in a single-player session, through the host's commands: the console, the
/// hub window's controls, the mouse. Scenes are not written, so a control the mouse must point at
/// gets the place and size its scene gave it (Place).
/// </summary>
internal static class Play
{
    public const string Hub = "CanvasLayer/UI/Gameplay/HubWindow/";
    public const string Tabs = Hub + "Tabs/HBoxContainer/";

    /// <summary>
    /// The as cast yields null when the node is of another type.
    /// </summary>
    public static T Node<T>(string path) where T : class => Atomcraft.Game.Instance.GetNode(path) as T;

    /// <summary>Closes whatever gameplay window is open, as its close button does.</summary>
    public static void CloseWindows(GameFixture game)
    {
        game.EnsureSession();
        // Commands go through the closed console, so it is shut first. Then windows are closed one
        // at a time until none is current.
        if (Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        while (Gameplay.CurrentWindowId != WindowId.None) Gameplay.CloseCurrentWindow();
        game.Run("mouse 1900 1060", "wait");
    }

    /// <summary>Types the lines into the console (ToggleConsole opens and closes it).</summary>
    public static string Console(GameFixture game, params string[] lines)
    {
        var output = game.Run("tap ToggleConsole");
        foreach (var line in lines) output += game.Run("type CanvasLayer/UI/Console/Panel/LineEdit " + line);
        // Assumes the console was closed on entry: the first tap opens it and the last closes it.
        // The output of every command is concatenated.
        return output + game.Run("tap ToggleConsole", "wait 3");
    }

    /// <summary>Every node under the node, depth first.</summary>
    public static IEnumerable<Node> Descendants(Node node) =>
        node.GetChildren().SelectMany(child => new[] { child }.Concat(Descendants(child)));

    public static short Id(string material) => Materials.ToMaterialTypeId(material);

    public static int Amount(string material) => Atomcraft.Game.LocalPlayerSnapshot.GetAmountOfMaterial(Id(material));

    public static string Press(GameFixture game, Node node) => game.Run("press " + node.GetPath());

    /// <summary>Gives the control the place and size its scene would (global coordinates).</summary>
    public static void Place(Control control, float x, float y, float size = 40)
    {
        control.Size = new Vector2(size, size);
        control.GlobalPosition = new Vector2(x, y);
    }

    public static void Point(GameFixture game, Control control)
    {
        // Points at the centre of the global rect; a control that was never given a size would be
        // pointed at its corner.
        var center = control.GetGlobalRect().GetCenter();
        game.Run($"mouse {center.X} {center.Y}", "wait");
    }

    /// <summary>What the game logs while the action runs.</summary>
    public static string Log(Action action)
    {
        var log = new StringWriter();
        var console = System.Console.Out;
        System.Console.SetOut(log);
        try { action(); }
        finally { System.Console.SetOut(console); }
        return log.ToString();
    }

    public static void Click(GameFixture game, Control control)
    {
        Point(game, control);
        game.Run("tap LMB");
    }
}

/// <summary>The hub window and its tabs.</summary>
[Collection("Game")]
public class HubTests(GameFixture game)
{
    private static Control Page(string name) => Play.Node<Control>(Play.Hub + name);

    // Job 29
    [Fact]
    public void TheHubOpensSwitchesTabsByKeyButtonAndJoypadAndCloses()
    {
        Play.CloseWindows(game);

        game.Run("tap ToggleHubWindow");
        Assert.Equal(WindowId.HubWindow, Gameplay.CurrentWindowId);
        Assert.True(Play.Node<Control>(Play.Hub).Visible);

        // Switch away from Inventory first. The key of the tab already shown closes the hub, so
        // KB_Inventory would close it instead of switching.
        game.Run("press " + Play.Tabs + "Tab_Upgrades/Button");
        game.Run("tap KB_Inventory");
        Assert.Equal(HubTab.Inventory, HubWindow.CurrentTab);
        Assert.True(Page("Inventory").Visible);
        Assert.False(Page("UpgradeTree").Visible);

        game.Run("press " + Play.Tabs + "Tab_Map/Button");
        Assert.Equal(HubTab.Map, HubWindow.CurrentTab);
        Assert.True(Page("Map").Visible);
        Assert.False(Page("Inventory").Visible);

        // The joypad's tab keys go round the tabs: from the first back to the last and on again.
        game.Run("press " + Play.Tabs + "Tab_Upgrades/Button", "tap Joypad_PrevTab");
        Assert.Equal(HubTab.Help, HubWindow.CurrentTab);
        Assert.True(Page("Help").Visible);
        game.Run("tap Joypad_NextTab");
        Assert.Equal(HubTab.Upgrades, HubWindow.CurrentTab);
        Assert.True(Page("UpgradeTree").Visible);
        Assert.False(Page("Help").Visible);

        game.Run("press " + Play.Hub + "CloseButton");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
        Assert.False(Play.Node<Control>(Play.Hub).Visible);
    }

    [Fact]
    public void TheKeyOfTheShownTabClosesTheHubAndAnotherTabsKeySwitches()
    {
        Play.CloseWindows(game);

        game.Run("tap KB_Upgrades");
        Assert.Equal(WindowId.HubWindow, Gameplay.CurrentWindowId);
        Assert.Equal(HubTab.Upgrades, HubWindow.CurrentTab);

        game.Run("tap KB_Toolbox");
        Assert.Equal(WindowId.HubWindow, Gameplay.CurrentWindowId);
        Assert.Equal(HubTab.Toolbox, HubWindow.CurrentTab);

        game.Run("tap KB_Toolbox");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
    }

    // Job 30
    [Fact]
    public void TheInventoryIsSearchedSortedAssignedToTheHotbarAndASlotLocked()
    {
        Play.CloseWindows(game);
        Play.Console(game, "give Water", "give Sand");
        while (Play.Amount("Sand") <= Play.Amount("Water")) Play.Console(game, "give Sand");
        const string list = Play.Hub + "Inventory/InventoryWindowList/";

        game.Run("tap KB_Inventory");
        Assert.Equal(HubTab.Inventory, HubWindow.CurrentTab);
        game.Run("type " + list + "SearchLineEdit water");
        var shown = Rows();
        Assert.Contains("Water", shown);
        Assert.DoesNotContain("Sand", shown);
        Assert.All(shown, name => Assert.Contains("water", name.ToLower()));

        game.Run("press " + list + "ButtonClearSearch");
        game.Run("press " + list + "SortingStyles/ButtonSizeAscending");
        Assert.True(Rows().IndexOf("Water") < Rows().IndexOf("Sand"));
        game.Run("press " + list + "SortingStyles/ButtonSizeDescending");
        Assert.True(Rows().IndexOf("Sand") < Rows().IndexOf("Water"));
        game.Run("press " + list + "SortingStyles/ButtonAlphabetize");
        // Alphabetical order gives the same order as descending size, so the saved profile setting
        // is what shows this button took effect.
        Assert.True(Rows().IndexOf("Sand") < Rows().IndexOf("Water"));
        Assert.Equal(InventorySortStyle.Alphabetical, Atomcraft.Game.LocalProfile.PlayerInventorySortStyle);

        // Choosing a material puts it into the selected hotbar slot.
        var water = Row("Water");
        Play.Press(game, water.GetNode("ButtonSelect"));
        var slot = Inventory.Slots[Inventory.CurrentSlotIndex];
        Assert.Equal(Play.Id("Water"), slot.GetMaterialIdInSlot());

        // A locked slot keeps its material when the stack is used up; an unlocked one empties.
        game.Run("tap ToggleHubWindow", "tap ToggleLockState");
        Assert.True(slot.IsLocked);
        game.Run("tap KB_Inventory", "press " + list + "ButtonTrash", "tap ToggleHubWindow", "wait 2");
        Assert.Equal(0, Play.Amount("Water"));
        Assert.Equal(Play.Id("Water"), slot.GetMaterialIdInSlot());
        game.Run("tap ToggleLockState", "wait 2");
        Assert.False(slot.IsLocked);
        // Unlocking a slot whose stack is used up empties it (-1).
        Assert.Equal(-1, slot.GetMaterialIdInSlot());
    }

    [Fact]
    public void TheWeightShownIsTheInventorysAndABackpackRaisesTheLoadBeforeOverEncumbrance()
    {
        Play.CloseWindows(game);
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        var save = Atomcraft.Game.LocalPlayerSaveData;
        var avatar = Atomcraft.Game.LocalAvatar;
        int backpack = save.GetUpgradeLevel("Backpack");
        short gold = Play.Id("Gold");
        // 7000 lbs: more than the 6000 lbs carried without a backpack, less than the 8000 of level 1.
        int pounds = 7000 - avatar.CurrentCarryWeight.Pounds;
        // 453.592 is grams per pound, so pounds become grams before dividing by the weight per
        // unit of gold. The cast truncates, so the unit count is rounded down. If the avatar
        // already carries more than 7000 lbs, pounds and amount are negative.
        int amount = (int)(pounds * 453.592f / (Materials.TryGetBaseMaterial(gold).Weight * 1.6f * 0.004f));
        snapshot.AddMaterialPrioritizingExistingStacks(gold, amount, -1);
        try
        {
            // The original level is saved above and restored in the finally.
            save.SetUpgradeLevel("Backpack", 0);
            game.Run("tap KB_Inventory", "wait 2");
            Assert.Equal(snapshot.GetTotalWeightOfInventory().Pounds, avatar.CurrentCarryWeight.Pounds);
            Assert.Equal(avatar.CurrentCarryWeight.ToString(), Play.Node<Label>(Play.Hub + "Inventory/InventoryWindowList/LabelTotalWeight").Text);
            Assert.True(avatar.IsOverEncumbered);

            save.SetUpgradeLevel("Backpack", 1);
            // The hub is closed and reopened, so the inventory page shows the weight again after
            // the level change.
            game.Run("tap ToggleHubWindow", "tap KB_Inventory", "wait 2");
            Assert.False(avatar.IsOverEncumbered);
            Assert.StartsWith(avatar.CurrentCarryWeight.ToString(), Play.Node<Label>("CanvasLayer/UI/Gameplay/WeightHUD/LabelAmount").Text);
        }
        finally
        {
            snapshot.Remove(gold, amount);
            save.SetUpgradeLevel("Backpack", backpack);
            // The weight is recalculated after removing the gold, so the over-encumbrance check
            // after the finally reflects the restored load.
            Simulation.RecalculateWeight(snapshot);
            Play.CloseWindows(game);
        }
        Assert.False(avatar.IsOverEncumbered);
    }

    private static List<string> Rows() =>
        Play.Node<Node>(Play.Hub + "Inventory/InventoryWindowList/ScrollContainer/VBoxContainer").GetChildren()
            .OfType<PlayerInventoryMaterialUIElement>().Where(row => row.Visible)
            .Select(row => Materials.TryGetBaseMaterial(row.MaterialTypeId).Name).ToList();

    private static PlayerInventoryMaterialUIElement Row(string material) =>
        Play.Node<Node>(Play.Hub + "Inventory/InventoryWindowList/ScrollContainer/VBoxContainer").GetChildren()
            .OfType<PlayerInventoryMaterialUIElement>().First(row => row.Visible && row.MaterialTypeId == Play.Id(material));

    // Job 31
    [Fact]
    public void ARingMovedFromTheToolboxToTheBodySlotIsWornAndOnlyAGearSlotTakesIt()
    {
        Play.CloseWindows(game);
        int ring = Data.ToolTypes.GetIDFromName("Heat Ring");
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        // If an earlier run left the ring worn in the body slot, it is taken off, so give puts a
        // new one in the toolbox and the body slot is free.
        if (snapshot.GearSlots[1].ToolTypeId == ring) snapshot.SetContents(new ToolboxSlotId { SlotType = ToolboxSlotType.Gear, SlotIndex = 1 }, -1);
        Play.Console(game, "give Heat Ring");
        // -1 means no equipment slot holds the ring; the next assert fails then.
        int held = Array.FindIndex(snapshot.EquipmentSlots, slot => slot.ToolTypeId == ring);
        Assert.True(held >= 0);

        game.Run("tap KB_Toolbox");
        Assert.Equal(HubTab.Toolbox, HubWindow.CurrentTab);
        var from = ToolboxGrid.EquipmentSlots[held];
        var toolSlot = ToolboxGrid.ToolSlots[7];
        var body = ToolboxGrid.GearSlots[1];
        // The three controls are placed 100 px apart at the default size of 40, so each click
        // lands on one control only.
        Play.Place(from, 700, 600);
        Play.Place(toolSlot, 800, 600);
        Play.Place(body, 900, 600);
        int toolBefore = snapshot.ToolSlots[7].ToolTypeId;

        Play.Click(game, from);
        Assert.NotNull(ToolboxGrid.HeldToolboxSlotId);
        // A tool slot holds only toolbar tools: the ring stays in the hand.
        Play.Click(game, toolSlot);
        Assert.Equal(toolBefore, snapshot.ToolSlots[7].ToolTypeId);
        Assert.NotNull(ToolboxGrid.HeldToolboxSlotId);

        Play.Click(game, body);
        game.Run("wait 2");
        Assert.Null(ToolboxGrid.HeldToolboxSlotId);
        Assert.Equal(ring, snapshot.GearSlots[1].ToolTypeId);
        Assert.Equal(-1, snapshot.EquipmentSlots[held].ToolTypeId);
        Assert.True(snapshot.IsPlayerWearing(ring));
        Assert.True(Atomcraft.Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.HeatImmunity));

        // Back into the toolbox: the avatar loses the effect.
        Play.Click(game, body);
        Play.Click(game, from);
        game.Run("wait 2");
        Assert.Equal(ring, snapshot.EquipmentSlots[held].ToolTypeId);
        Assert.False(Atomcraft.Game.LocalAvatar.StatusEffectState.HasEffect(StatusEffectEnum.HeatImmunity));
        Play.CloseWindows(game);
    }

    // Job 32
    [Fact]
    public void CraftingIsLockedUntilTheCraftingSystemWorksThenCraftsTheChosenCount()
    {
        Play.CloseWindows(game);
        // Both the live spaceship state and the saved world state are set, so the tab starts
        // locked.
        Atomcraft.Game.LocalSpaceship.SystemsState.IsCraftingFunctional = false;
        Atomcraft.Game.SaveData_World.Spaceship.SystemsState.IsCraftingFunctional = false;
        Atomcraft.Game.LocalPlayerSaveData.SetUpgradeLevel("PixelCraftingTab", 1);
        const string crafting = Play.Hub + "Crafting/";
        const string panel = crafting + "CurrentCraftablePanel/";

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Crafting/Button");
        Assert.Equal(HubTab.Crafting, HubWindow.CurrentTab);
        Assert.True(Play.Node<Control>(crafting + "CraftingLockedScreen").Visible);

        // Typing free twice turns free mode on and back off. The tab is then left and reopened, so
        // the lock screen is checked again.
        Play.Console(game, "free", "free");
        Assert.False(Cheats.FreeMode);
        game.Run("press " + Play.Tabs + "Tab_Upgrades/Button", "press " + Play.Tabs + "Tab_Crafting/Button");
        Assert.False(Play.Node<Control>(crafting + "CraftingLockedScreen").Visible);

        Play.Console(game, "give Copper", "give Iron");
        game.Run("press " + crafting + "CraftablesPanel/CategoryButtons/ButtonMovement");
        var conveyor = CraftablesList.Instance.CraftableButtons[0];
        Play.Press(game, conveyor.Button);
        Assert.Equal(Play.Id("Bits of Conveyor Left"), CurrentCraftablePanel.CurrentCraftable.MaterialTypeId);
        int copper = Play.Amount("Copper"), iron = Play.Amount("Iron"), made = Play.Amount("Bits of Conveyor Left");

        // Button1 sets the count to 1 and Button64 sets it to 64; then 64 × 2 = 128, and halving
        // twice gives 32.
        game.Run("press " + panel + "Button1", "press " + panel + "Button64", "press " + panel + "ButtonTimes2",
            "press " + panel + "ButtonDividedBy2", "press " + panel + "ButtonDividedBy2");
        Assert.Equal(32, CurrentCraftablePanel.Count);
        game.Run("press " + panel + "ButtonCraft", "wait 3");
        // Each conveyor here costs one copper and one iron: 32 made, 32 of each spent.
        Assert.Equal(made + 32, Play.Amount("Bits of Conveyor Left"));
        Assert.Equal(copper - 32, Play.Amount("Copper"));
        Assert.Equal(iron - 32, Play.Amount("Iron"));
        Play.CloseWindows(game);
    }

    [Fact]
    public void TheCraftCountStaysBetweenOneAndAThousandAndAnUnaffordableCraftTakesNothing()
    {
        Play.CloseWindows(game);
        Atomcraft.Game.LocalPlayerSaveData.SetUpgradeLevel("PixelCraftingTab", 1);
        const string panel = Play.Hub + "Crafting/CurrentCraftablePanel/";
        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Crafting/Button", "press " + Play.Hub + "Crafting/CraftablesPanel/CategoryButtons/ButtonMovement");
        Play.Press(game, CraftablesList.Instance.CraftableButtons[0].Button);
        Assert.Equal(Play.Id("Bits of Conveyor Left"), CurrentCraftablePanel.CurrentCraftable.MaterialTypeId);

        // Halving 1 leaves it at 1, which is the lower bound.
        game.Run("press " + panel + "Button1", "press " + panel + "ButtonDividedBy2");
        Assert.Equal(1, CurrentCraftablePanel.Count);
        game.Run("press " + panel + "Button64");
        // 64 doubled five times would be 2048, but the count stops at the upper bound of 1000.
        for (int i = 0; i < 5; i++) game.Run("press " + panel + "ButtonTimes2");
        Assert.Equal(1000, CurrentCraftablePanel.Count);

        // 1000 crafts need 1000 of each metal; with fewer, the craft fails and nothing is spent.
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        // This leaves one copper fewer than a single give provides, which is below the 1000 the
        // count needs.
        snapshot.Remove(Play.Id("Copper"), Play.Amount("Copper"));
        Play.Console(game, "give Copper");
        snapshot.Remove(Play.Id("Copper"), 1);
        Play.Console(game, "give Iron");
        int copper = Play.Amount("Copper"), iron = Play.Amount("Iron"), made = Play.Amount("Bits of Conveyor Left");
        game.Run("press " + panel + "ButtonCraft", "wait 3");
        Assert.Equal(copper, Play.Amount("Copper"));
        Assert.Equal(iron, Play.Amount("Iron"));
        Assert.Equal(made, Play.Amount("Bits of Conveyor Left"));
        Play.CloseWindows(game);
    }

    [Fact]
    public void ACraftingCategoryOpensOnlyOnceItsUpgradeIsBought()
    {
        Play.CloseWindows(game);
        var save = Atomcraft.Game.LocalPlayerSaveData;
        save.SetUpgradeLevel("PixelCraftingTab", 1);
        save.SetUpgradeLevel("MaterialCategoryTemperature", 0);
        const string buttons = Play.Hub + "Crafting/CraftablesPanel/CategoryButtons/";
        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Crafting/Button", "press " + buttons + "ButtonMovement");

        game.Run("press " + buttons + "ButtonTemperature");
        // Without the upgrade, pressing Temperature leaves the list on category 0.
        Assert.Equal(Craftables.GetCategory(0).MaterialTypeIds[0], CraftablesList.Instance.CraftableButtons[0].Craftable.MaterialTypeId);

        Play.Console(game, "free");
        try
        {
            // The finally turns free mode off again even if sending throws.
            ClientMsg_Upgrade.SendMessage("MaterialCategoryTemperature", Atomcraft.Game.LocalPlayerId, Simulation.CurrentState.Tick);
        }
        finally
        {
            Play.Console(game, "free");
        }
        Assert.Equal(1, save.GetUpgradeLevel("MaterialCategoryTemperature"));
        Play.CloseWindows(game);
        // The hub is reopened, so the category buttons read the new upgrade level.
        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Crafting/Button", "press " + buttons + "ButtonTemperature");
        Assert.Equal(Craftables.GetCategory(1).MaterialTypeIds[0], CraftablesList.Instance.CraftableButtons[0].Craftable.MaterialTypeId);
        Play.CloseWindows(game);
    }

    // Job 33
    [Fact]
    public void CookingARecipeGivesTheFoodTakesTheIngredientAndMarksItDiscovered()
    {
        Play.CloseWindows(game);
        var save = Atomcraft.Game.LocalPlayerSaveData;
        save.SetUpgradeLevel("Cooking", 1);
        Play.Console(game, "give Coal");
        var recipe = Recipes.GetRecipe(Recipes.BOWL_OF_COAL);
        int food = Atomcraft.Game.LocalPlayerSnapshot.GetCountOfEquipmentType(recipe.EquipmentTypeId);
        int coal = Play.Amount("Coal");

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Cooking/Button");
        Assert.Equal(HubTab.Cooking, HubWindow.CurrentTab);
        var element = RecipeElement(Recipes.BOWL_OF_COAL);
        Assert.NotNull(element);
        Play.Press(game, element.ButtonBuy);
        game.Run("wait 3");

        Assert.Equal(food + 1, Atomcraft.Game.LocalPlayerSnapshot.GetCountOfEquipmentType(recipe.EquipmentTypeId));
        // Exactly the recipe's coal cost is spent.
        Assert.Equal(coal - recipe.Costs[Play.Id("Coal")], Play.Amount("Coal"));
        Assert.Contains(Recipes.BOWL_OF_COAL, save.DiscoveredRecipes);
        Assert.True(element.IsDiscovered());
        Play.CloseWindows(game);
    }

    [Fact]
    public void ARecipeWithoutItsIngredientsIsNotOffered()
    {
        Play.CloseWindows(game);
        Atomcraft.Game.LocalPlayerSaveData.SetUpgradeLevel("Cooking", 1);
        // With no coal left, the recipe must not be listed.
        Atomcraft.Game.LocalPlayerSnapshot.Remove(Play.Id("Coal"), Play.Amount("Coal"));

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Cooking/Button");
        Assert.Null(RecipeElement(Recipes.BOWL_OF_COAL));
        Play.CloseWindows(game);
    }

    private static RecipeTypeUIElement RecipeElement(string recipe) =>
        Play.Node<Node>(Play.Hub + "Cooking/ScrollContainer/VBoxContainer").GetChildren().OfType<RecipeTypeUIElement>()
            .FirstOrDefault(element => element.Visible && element.RecipeType.Name == recipe);

    // Job 40
    [Fact]
    public void TheMapShowsDiscoveredRoomsZoomsSearchesAndTheConsoleShowsTheWholeMap()
    {
        Play.CloseWindows(game);
        const string map = Play.Hub + "Map/";
        game.Run("tap KB_Map", "wait 2");
        Assert.Equal(HubTab.Map, HubWindow.CurrentTab);

        var here = Utils.GetRoomCoords(Atomcraft.Game.LocalAvatar.TilePos);
        Assert.Contains(here, Atomcraft.Game.SaveData_World.DiscoveredRooms);
        // Map room nodes are indexed by room coordinates minus VisibleMapRoomOffset. A drawn room
        // has an opaque pixel at 12,12.
        var room = Room(here - WorldMap.VisibleMapRoomOffset);
        Assert.NotEqual(0, room.Texture.GetImage().GetPixel(12, 12).A);

        float zoom = MapWindow.Zoom;
        game.Run("press " + map + "TextureButtonZoomIn", "press " + map + "TextureButtonZoomIn", "wait");
        // Two presses give +0.2, so each press adds 0.1. Comparing to 3 decimals absorbs float
        // error.
        Assert.Equal(zoom + 0.2f, MapWindow.Zoom, 3);
        Assert.Equal(MapWindow.Zoom, Play.Node<Control>(map + "ScrollContainer/MapHolder/WorldMap").Scale.X, 3);
        game.Run("press " + map + "TextureButtonZoomOut", "wait");
        Assert.Equal(zoom + 0.1f, MapWindow.Zoom, 3);

        game.Run("type " + map + "SearchLineEdit water", "press " + map + "ButtonSearch");
        Assert.True(WorldMap.ShowMaterialSearchRooms);
        Assert.Contains(Play.Id("Water"), WorldMap.CurrentMaterialSearchTypeIds);
        game.Run("press " + map + "ButtonClearSearch");
        Assert.False(WorldMap.ShowMaterialSearchRooms);

        // A room nobody has been to stays blank until the console's `map` shows the whole map.
        var far = new Vector2I(0, 15);
        // far is a node index; the room it shows is far + VisibleMapRoomOffset, which must be
        // undiscovered.
        Assert.DoesNotContain(far + WorldMap.VisibleMapRoomOffset, Atomcraft.Game.SaveData_World.DiscoveredRooms);
        Play.CloseWindows(game);
        // map toggles, so it is turned off first if an earlier test left it on.
        if (WorldMap.ShowEntireMap) Play.Console(game, "map");
        Assert.Equal(0, Room(far).Texture.GetImage().GetPixel(12, 12).A);
        try
        {
            Play.Console(game, "map");
            Assert.True(WorldMap.ShowEntireMap);
            Assert.NotEqual(0, Room(far).Texture.GetImage().GetPixel(12, 12).A);
        }
        finally
        {
            if (WorldMap.ShowEntireMap) Play.Console(game, "map");
        }
    }

    private static WorldMapRoom Room(Vector2I index) =>
        Play.Node<WorldMapRoom>(Play.Hub + $"Map/ScrollContainer/MapHolder/WorldMap/X_{index.X}/Y_{index.Y}");

    // Job 42
    [Fact]
    public void FeedbackIsSentWithStarsAndTextAndAFailedPostShowsNoThanks()
    {
        Play.CloseWindows(game);
        const string form = "CanvasLayer/UI/Gameplay/FeedbackWindow/";
        game.Run("press CanvasLayer/UI/Gameplay/TextureButtonFeedback");
        Assert.Equal(WindowId.FeedbackWindow, Gameplay.CurrentWindowId);
        // The feedback window pauses the server; submitting closes the window and resumes it.
        Assert.True(Atomcraft.Game.Server.IsPaused);

        game.Run("press " + form + "Star_4", "type " + form + "FeedbackTextEdit Nice sand");
        // The trailing newline is trimmed before comparing the typed text.
        Assert.Equal("Nice sand", Play.Node<TextEdit>(form + "FeedbackTextEdit").Text.TrimEnd('\n'));
        var log = Play.Log(() => game.Run("press " + form + "ButtonSubmit"));
        Assert.Contains("Submitted feedback with 4 stars and text: Nice sand", log);
        Assert.DoesNotContain("HTTP request error", log);
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
        Assert.False(Atomcraft.Game.Server.IsPaused);

        // No outside address answers here: when the post fails, the thank-you pop-up stays shut.
        for (int i = 0; i < 120 && !log.Contains("Google Form response code"); i++) log += Play.Log(() => game.Run("wait 5"));
        Assert.NotEqual(WindowId.FeedbackPopUp, Gameplay.CurrentWindowId);
        // The code is checked only if a response line appeared within the polling.
        if (log.Contains("Google Form response code")) Assert.Contains("Google Form response code: 0", log);
    }
}
