/*
 * Drives a running game session through the command runner to check four things: a world written
 * on exiting to the menu reads back with its cells, inventory and counts; player snapshots built
 * from a save or from host state keep element discovery; a segment holding only material zero is
 * skipped on save but logged; and the blueprint tab lists, filters, assigns, renames, retries
 * uploads and deletes user blueprints. Each test goes through game.EnsureSession first, directly
 * or through OpenLibraryWith. The blueprint test closes the hub window in a finally so the shared
 * session is left as it was found. Press and PathOf turn nodes found in the tree into the paths,
 * relative to the Game root, that the runner's press command takes.
 */
using Atomcraft;
using Godot;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>Worlds saved and loaded back and the blueprint library.</summary>
[Collection("Game")]
public class SaveTests(GameFixture game)
{
    /// <summary>
    /// Path of the blueprints tab under the UI root: runner commands use it as it stands, and node
    /// lookups from the tree root put "Game/" in front of it.
    /// </summary>
    private const string Blueprints = "CanvasLayer/UI/Gameplay/HubWindow/Blueprints";

    [Fact]
    public void AWorldSavedOnLeavingLoadsBackAsItWas()
    {
        game.EnsureSession();
        var world = Atomcraft.Game.SaveData_World;
        // The world's folder under the user directory; after exit the backup, the header and the
        // planet-type Map.json are looked for here.
        string worldDir = Path.Combine(game.UserDir, "Worlds", world.Name);
        short granite = Materials.GetBaseMaterialId("Granite");

        // A cell at the far corner of the simulated area lies in another planet segment than its first chunk.
        var window = Utils.GetWindowRect(Avatars.LocalAvatar.TilePos);
        // window.min + WindowDimensions reaches the far edge of the simulated window, so stepping
        // back 3 cells on each axis keeps the cell inside it.
        var far = window.min + Simulation.WindowDimensions - new Vector2I(3, 3);
        Simulation.CurrentState.Field.Set(far, granite);
        // The console's give command adds granite to the inventory that Amount sums. The
        // CheatsUsed checks further down expect this session to count as cheated.
        game.Run("tap ToggleConsole", "wait 12", "type CanvasLayer/UI/Console/Panel/LineEdit give Granite", "tap ToggleConsole", "wait 12");
        // Counts taken before exiting, compared again after the reload.
        int grains = Amount(granite);
        int npcs = world.NPCStates.Count;
        int rooms = world.DiscoveredRooms.Count;

        Atomcraft.Game.UI.SetUIPage(PageId.InGameMenu);
        game.Run("press CanvasLayer/UI/InGameMenu/ButtonExitToMenu");
        Assert.False(Atomcraft.Game.InSession);
        // Exiting to the menu must have written a first backup beside the .world header, and the
        // planet map in a folder named after the planet type.
        Assert.True(File.Exists(Path.Combine(worldDir, world.Name + ".world.backup1")));
        Assert.True(File.Exists(Path.Combine(worldDir, world.PlanetTypeBaseName, "Map.json")));
        var header = JObject.Parse(File.ReadAllText(Path.Combine(worldDir, world.Name + ".world")));
        Assert.True((bool)header["CheatsUsed"]);
        // The header's Players array must hold an entry under the local profile's name.
        Assert.Contains(header["Players"], p => (string)p["PlayerName"] == Atomcraft.Game.LocalProfile.PlayerName);

        game.Run("press CanvasLayer/UI/MainMenu/FullGame/ButtonSinglePlayer");
        // Reload path through the menus: single player, the profile named Tester, then the world
        // with the same name as before.
        Press<ProfileButton>("CanvasLayer/UI/SelectPlayerMenu", b => b.Profile.PlayerName == "Tester");
        Press<WorldButton>("CanvasLayer/UI/SelectWorldMenu", b => b.World.Name == world.Name);
        // Polls one frame at a time, up to 600 frames, until a session runs and has an avatar; the
        // NotNull check below reports a timeout.
        for (int i = 0; i < 600 && !(Atomcraft.Game.InSession && Avatars.LocalAvatar != null); i++) game.Run("wait");
        Assert.NotNull(Avatars.LocalAvatar);
        game.Run("wait 10");

        // The far-corner cell, placed only in the field, must come back from the saved segment,
        // and the inventory total must match exactly.
        Assert.Equal(granite, Simulation.CurrentState.Field.Get(far));
        Assert.Equal(grains, Amount(granite));
        Assert.True(Atomcraft.Game.SaveData_World.CheatsUsed);
        Assert.Equal(npcs, Atomcraft.Game.SaveData_World.NPCStates.Count);
        // NPC count must match exactly, but rooms only give a lower bound.
        Assert.True(Atomcraft.Game.SaveData_World.DiscoveredRooms.Count >= rooms);
    }

    [Fact]
    public void APlayerLoadedFromItsSaveOrTheHostsStateKeepsDiscoveringElements()
    {
        game.EnsureSession();
        short lithium = Materials.GetBaseMaterialId("Lithium");
        // An empty first slot, then two stacks of one element
        var save = new SaveData_Player { PlayerName = "Loaded" };
        save.InventorySlots[1] = new SaveData_InventorySlot { MaterialTypeId = lithium, Amount = 5 };
        save.InventorySlots[2] = new SaveData_InventorySlot { MaterialTypeId = lithium, Amount = 7 };
        var loaded = new SimPlayerSnapshot(save, 999);
        Assert.Contains(3, loaded.ElementDiscovery);
        Assert.Equal(12, Assert.Single(loaded.InventorySlots, s => s.MaterialTypeId == lithium).Amount);

        // A client builds the other players from the host's state, then they pick up and are copied
        var fromHost = new SimPlayerSnapshot(new NetPlayerFullState(Atomcraft.Game.LocalPlayerSnapshot) { Username = "Remote", PlayerID = 998 });
        fromHost.AddMaterialPrioritizingExistingStacks(lithium, 1);
        // The copy constructor must keep the discovery that the pickup just added.
        Assert.Contains(3, new SimPlayerSnapshot(fromHost).ElementDiscovery);
    }

    [Fact]
    public void ASegmentOfOnlyMaterialZeroIsNotWrittenButReported()
    {
        game.EnsureSession();
        var world = Atomcraft.Game.SaveData_World;
        var field = Simulation.CurrentState.Field;
        // Integer division picks the last whole 192 by 128 block. For example, a width of 1000
        // gives 1000 / 192 = 5, so x0 = (5 - 1) * 192 = 768.
        int x0 = (Simulation.WorldWidth / 192 - 1) * 192, y0 = (Simulation.WorldHeight / 128 - 1) * 128;
        string file = Path.Combine(game.UserDir, "Worlds", world.Name, world.PlanetTypeBaseName, $"{x0}_{y0}.segment");
        // The block belongs to the shared live field, so its cells are kept here and written back
        // in the finally.
        var cells = new short[192, 128];
        try
        {
            for (int x = 0; x < 192; x++) for (int y = 0; y < 128; y++) { cells[x, y] = field.Get(x0 + x, y0 + y); field.Set(x0 + x, y0 + y, 0); }
            // Null when no file exists, so the assertion holds both when the save leaves an old
            // file untouched and when it creates none.
            string before = File.Exists(file) ? File.ReadAllText(file) : null;

            FileManager.SavePlanetSegment(world, world.PlanetTypeBaseName, Simulation.CurrentState, x0, y0);
            Assert.Equal(before, File.Exists(file) ? File.ReadAllText(file) : null);
            // The report names the skipped segment by its origin.
            Assert.Contains($"Segment origin: ({x0}, {y0})", File.ReadAllText(Path.Combine(game.UserDir, "logs", "SandBugReport.log")));
        }
        finally
        {
            // Restores every cell of the block, even if an assertion above failed.
            for (int x = 0; x < 192; x++) for (int y = 0; y < 128; y++) field.Set(x0 + x, y0 + y, cells[x, y]);
        }
    }

    [Fact]
    public void TheBlueprintTabListsSearchesAssignsRenamesAndDeletesBlueprints()
    {
        var id = OpenLibraryWith("Test Belt");
        string file = Path.Combine(game.UserDir, "Blueprints", id + ".json");
        try
        {
            // Assert.Subset takes the superset first, so the visible names may only be the
            // built-in Switched Conveyor and the test blueprint.
            Assert.Subset(Shown().Select(Name).ToHashSet(), new HashSet<string> { "Switched Conveyor", "Test Belt" });

            // An upper-case query must still match "Test Belt" and no other entry.
            game.Run($"type {Blueprints}/BlueprintsPanel/SearchLineEdit BELT");
            var entry = Assert.Single(Shown());
            Assert.Equal("Test Belt", Name(entry));

            // The entry's main button puts the blueprint into the current slot of the blueprint
            // bar.
            game.Run($"press {PathOf(entry)}/Button");
            Assert.Equal(id, Inventory.BlueprintBarHUD.CurrentSlot.CurrentBlueprint.Id);

            game.Run($"press {PathOf(entry)}/Edit/TextureButtonEdit");
            Assert.True(game.Tree.Root.GetNode<Control>($"Game/{Blueprints}/EditBlueprintPanel").Visible);
            game.Run($"type {Blueprints}/EditBlueprintPanel/TitleLineEdit Renamed Belt", $"press {Blueprints}/EditBlueprintPanel/ButtonSave");
            // Saving from the edit panel rewrites the Name in the blueprint's JSON file.
            Assert.Equal("Renamed Belt", (string)JObject.Parse(File.ReadAllText(file))["Name"]);
            // Searching for the new name must find the single entry again.
            game.Run($"press {Blueprints}/EditBlueprintPanel/ButtonBack", $"type {Blueprints}/BlueprintsPanel/SearchLineEdit renamed");
            entry = Assert.Single(Shown());

            // An upload to the cloud that fails (the workshop takes none here) can be tried again.
            var cloud = entry.GetNode<TextureButton>("TextureButtonSaveToCloud");
            Assert.True(cloud.Visible);
            game.Run($"press {PathOf(entry)}/TextureButtonSaveToCloud");
            // Polls up to 100 times, with a 10 ms sleep and a frame each, for the cloud button to
            // show again after the failed upload.
            for (int i = 0; i < 100 && !cloud.Visible; i++) { Thread.Sleep(10); game.Run("wait"); }
            Assert.True(cloud.Visible);

            // Deleting must remove the file, the dictionary entry and the visible list entry.
            game.Run($"press {PathOf(entry)}/TextureButtonDelete");
            Assert.False(File.Exists(file));
            Assert.False(Atomcraft.Blueprints.Dict.ContainsKey(id));
            Assert.Empty(Shown());

            // Built-in blueprints are neither written to the blueprint folder nor removed.
            var builtIn = Atomcraft.Blueprints.GetBlueprintByName("Switched Conveyor");
            // Saving and removing a built-in blueprint must leave no file behind, and must leave
            // the same object in Dict.
            Atomcraft.Blueprints.SaveBlueprintToDisk(builtIn.Id);
            Atomcraft.Blueprints.RemoveLocallyAndOnDisk(builtIn.Id);
            Assert.False(File.Exists(Path.Combine(game.UserDir, "Blueprints", builtIn.Id + ".json")));
            Assert.Same(builtIn, Atomcraft.Blueprints.Dict[builtIn.Id]);
        }
        finally { CloseLibrary(); }
    }

    /// <summary>
    /// Sums every slot holding the material, so split stacks count as one total.
    /// </summary>
    private static int Amount(short materialTypeId) =>
        Atomcraft.Game.LocalPlayerSnapshot.InventorySlots.Where(s => s.MaterialTypeId == materialTypeId).Sum(s => s.Amount);

    /// <summary>
    /// Puts a blueprint of the player's own in the blueprint folder (read as at a start), gives the player
    /// the Blueprint tool that shows the tab, and opens the hub window at that tab. Returns the blueprint's id.
    /// </summary>
    private Guid OpenLibraryWith(string name)
    {
        game.EnsureSession();
        // The first blueprint of the bundled data serves as a template. A new id, the given name
        // and the local player as author make it a user blueprint, which is then written out and
        // read back with the rest of the user folder.
        var blueprint = JArray.Parse(File.ReadAllText(ProjectSettings.GlobalizePath("res://Data/AllBlueprints.json")))[0];
        var id = Guid.NewGuid();
        blueprint["Id"] = id.ToString();
        blueprint["Name"] = name;
        blueprint["Author"] = Atomcraft.Game.LocalProfile.PlayerName;
        Directory.CreateDirectory(Path.Combine(game.UserDir, "Blueprints"));
        File.WriteAllText(Path.Combine(game.UserDir, "Blueprints", id + ".json"), blueprint.ToString());
        FileManager.LoadBlueprintsFromUserDirectory();

        Assert.True(Data.ToolTypes.TryGetIDFromName("Blueprint", out int tool));
        // Gives the Blueprint tool through the console only when the player lacks it.
        if (!Atomcraft.Game.LocalPlayerSnapshot.HasEquipment(tool))
            game.Run("tap ToggleConsole", "wait 12", "type CanvasLayer/UI/Console/Panel/LineEdit give Blueprint", "tap ToggleConsole", "wait 12");
        // Another open window is closed first so that the toggle opens the hub window.
        if (Gameplay.CurrentWindowId != WindowId.None) Gameplay.CloseCurrentWindow();
        game.Run("tap ToggleHubWindow", "press CanvasLayer/UI/Gameplay/HubWindow/Tabs/HBoxContainer/Tab_Blueprint/Button");
        Assert.Equal(WindowId.HubWindow, Gameplay.CurrentWindowId);
        // Clears any search a previous run left in the field.
        game.Run($"press {Blueprints}/BlueprintsPanel/ButtonClearSearch", "wait");
        return id;
    }

    private void CloseLibrary()
    {
        // Toggles only while the hub is open, so a closed hub is not reopened.
        if (Gameplay.CurrentWindowId == WindowId.HubWindow) game.Run("tap ToggleHubWindow");
        game.Run("wait");
    }

    /// <summary>
    /// Filtered entries stay in BlueprintEntries but are hidden, so only visible ones count as
    /// shown.
    /// </summary>
    private List<UIBlueprintEntry> Shown() => BlueprintsList.Instance.BlueprintEntries.Where(e => e.Visible).ToList();

    private static string Name(UIBlueprintEntry entry) => entry.GetNode<Label>("LabelIdentity").Text;

    /// <summary>
    /// Cuts the "/root/Game/" prefix from the absolute node path, giving the form the runner's
    /// commands use.
    /// </summary>
    private static string PathOf(Node node) => ((string)node.GetPath())["/root/Game/".Length..];

    /// <summary>Presses the button of the list under the menu that the condition picks.</summary>
    private void Press<T>(string menu, Func<T, bool> which) where T : Node
    {
        var list = game.Tree.Root.GetNode<Node>($"Game/{menu}/ScrollContainer/MarginContainer/VBoxContainer");
        // First throws when no child of type T matches, which fails the test.
        game.Run($"press {PathOf(list.GetChildren().OfType<T>().First(which))}");
    }
}
