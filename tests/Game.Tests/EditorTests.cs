using System.Reflection;
using Atomcraft;
using Godot;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Editor mode, its painting tools, blueprints saved as JSON, procgen rooms and hot-reloaded
/// materials.
/// </summary>
[Collection("Game")]
public class EditorTests(GameFixture game)
{
    private const string Hud = "CanvasLayer/UI/Gameplay/EditorHUD";
    private const string Tools = Hud + "/EditorToolControls/DrawTools";

    [Fact]
    public void ToggleEditorWithTheCheatTurnsCollisionOffShowsTheEditorHudAndItsButtonPausesTheWorld()
    {
        game.EnsureSession();
        LeaveEditor();
        try
        {
            game.Run("tap ToggleEditor");
            Assert.False(Atomcraft.Game.IsInEditor);

            Command("editor");
            Assert.True(Cheats.EditorEnabled);
            game.Run("tap ToggleEditor");
            Assert.True(Atomcraft.Game.IsInEditor);
            Assert.False(Atomcraft.Game.CollisionActive);
            Assert.False(Atomcraft.Game.Inventory.Visible);

            bool paused = Server.Instance.IsPaused;
            game.Run($"press {Hud}/TextureButtonPauseSim");
            Assert.Equal(!paused, Server.Instance.IsPaused);
            game.Run($"press {Hud}/TextureButtonPauseSim");
            Assert.Equal(paused, Server.Instance.IsPaused);

            game.Run("tap ToggleEditor");
            Assert.False(Atomcraft.Game.IsInEditor);
            Assert.True(Atomcraft.Game.CollisionActive);
            Assert.True(Atomcraft.Game.Inventory.Visible);
        }
        finally { LeaveEditor(); }
    }

    [Fact]
    public void ThePaintbrushPaintsThePickedMaterialAndTheRightButtonErases()
    {
        EnterEditor();
        try
        {
            short granite = Pick("Granite");
            Assert.Equal(granite, EditorToolControls.SelectedMaterialId);
            Assert.Equal("Granite", game.Tree.Root.GetNode<Label>($"Game/{Tools}/Label").Text);

            var tile = MouseAt(960, 300);
            // The 1-pixel brush paints only the cell under the mouse. The cleared square makes
            // sure the right-hand neighbour checked below was empty, not left over from another
            // test.
            Clear(tile, 4);
            game.Run("tap LMB", "wait 2");
            Assert.Equal(granite, Cell(tile));
            Assert.Equal(-1, Cell(tile + new Vector2I(1, 0)));

            // The square brush paints around the cell, as wide as its size.
            game.Run($"press {Tools}/ButtonSquare/Button", $"press {Tools}/TextureButtonRight");
            Assert.Equal(2, EditorToolControls.CurrentBrushSize);
            // Pick ends with the mouse at 960,540, so the mouse is moved back and the tile read
            // again before erasing.
            tile = MouseAt(960, 300);
            game.Run("tap RMB", "wait 2");
            // Around(tile, 2) is the 5 by 5 square, 25 cells, all of which a size-2 brush must
            // erase.
            Assert.All(Around(tile, 2), cell => Assert.Equal(-1, Cell(cell)));
        }
        finally
        {
            // Restores the size-1, 1-pixel brush that the other painting tests rely on.
            game.Run($"press {Tools}/TextureButtonLeft", $"press {Tools}/Button1Px/Button");
            LeaveEditor();
        }
    }

    [Fact]
    public void TheSearchAndTheCategoriesFilterThePalette()
    {
        EnterEditor();
        try
        {
            // The search is typed in capitals while the check lowercases the names, so the filter
            // is shown to ignore case.
            game.Run($"type {Hud}/EditorSearchControls/SearchLineEdit GRANITE");
            var shown = Palette();
            Assert.Contains(Materials.GetBaseMaterialId("Granite"), shown);
            Assert.Contains(Materials.GetBaseMaterialId("Granite Gravel"), shown);
            Assert.All(shown, id => Assert.Contains("granite", Utils.ToMaterial(id).Name.ToLower()));

            // Granite is static, its gravel solid: switching the static category off leaves the gravel.
            game.Run($"press {Hud}/EditorSearchControls/ButtonStatic/Button");
            Assert.Equal([Materials.GetBaseMaterialId("Granite Gravel")], Palette());
            game.Run($"press {Hud}/EditorSearchControls/ButtonStatic/Button");
            // Turning the category back on must restore the same list in the same order.
            Assert.Equal(shown, Palette());
        }
        finally { LeaveEditor(); }
    }

    [Fact]
    public void LineRectangleAndCircleToolsDrawOutlinesOrFilledShapesAndTheFillToolFillsARegion()
    {
        EnterEditor();
        // Fetched before the try, so the finally can turn the toggle off if a step left it on.
        var fill = game.Tree.Root.GetNode<EditorToolFillToggle>($"Game/{Tools}/ButtonFill");
        try
        {
            short basalt = Pick("Basalt");
            short granite = Pick("Granite");
            Clear(MouseAt(960, 350), 40);

            Tool("ButtonLineTool");
            var (a, b) = Drag((860, 250), (1060, 250));
            // The drag runs left to right along one row, so a.X <= b.X and every tile between them
            // is checked.
            for (int x = a.X; x <= b.X; x++) Assert.Equal(granite, Cell(new Vector2I(x, a.Y)));

            Tool("ButtonRectTool");
            var (c, d) = Drag((860, 300), (1060, 420));
            Assert.Equal(granite, Cell(c));
            Assert.Equal(granite, Cell(d));
            Assert.Equal(granite, Cell(new Vector2I(d.X, c.Y)));
            // This is the integer midpoint of the rectangle, which an outline leaves empty.
            var inside = new Vector2I((c.X + d.X) / 2, (c.Y + d.Y) / 2);
            Assert.Equal(-1, Cell(inside));

            // The fill tool fills the empty inside of the outline and stops at it.
            Pick("Basalt");
            Tool("ButtonFillTool");
            // 960,360 lies inside the rectangle dragged from 860,300 to 1060,420.
            game.Run("mouse 960 360", "tap LMB", "wait 2");
            Assert.Equal(basalt, Cell(inside));
            Assert.Equal(granite, Cell(c));
            // The cell diagonally outside a corner stays empty: the fill stopped at the outline.
            Assert.Equal(-1, Cell(new Vector2I(d.X + 1, d.Y + 1)));

            // With the fill toggle on, rectangles and circles are filled.
            Clear(MouseAt(960, 350), 40);
            Pick("Granite");
            Tool("ButtonRectTool");
            game.Run($"press {Tools}/ButtonFill/Button");
            Assert.True(fill.IsEnabled);
            (c, d) = Drag((860, 300), (1060, 420));
            Assert.Equal(granite, Cell(new Vector2I((c.X + d.X) / 2, (c.Y + d.Y) / 2)));

            Clear(MouseAt(960, 350), 40);
            Tool("ButtonCircleTool");
            var (center, edge) = Drag((960, 350), (1060, 350));
            Assert.Equal(granite, Cell(center));
            Assert.Equal(granite, Cell(edge));

            game.Run($"press {Tools}/ButtonFill/Button");
            Clear(MouseAt(960, 350), 40);
            (center, edge) = Drag((960, 350), (1060, 350));
            Assert.Equal(-1, Cell(center));
            Assert.Equal(granite, Cell(edge));
            // This tile lies straight above the centre at the same radius. For example, centre
            // (100,50) with edge (110,50) gives (100,40).
            Assert.Equal(granite, Cell(new Vector2I(center.X, center.Y - (edge.X - center.X))));
        }
        finally
        {
            // Pressing toggles, so the button is pressed only when the toggle is still on.
            if (fill.IsEnabled) game.Run($"press {Tools}/ButtonFill/Button");
            LeaveEditor();
        }
    }

    [Fact]
    public void OverwriteDecidesWhetherAnOccupiedCellIsReplaced()
    {
        EnterEditor();
        var overwrite = game.Tree.Root.GetNode<EditorToolOverwriteToggle>($"Game/{Tools}/ButtonOverwrite");
        try
        {
            short granite = Pick("Granite");
            var tile = MouseAt(960, 300);
            Clear(tile, 2);
            game.Run("tap LMB", "wait 2");

            short basalt = Pick("Basalt");
            // The tile is read again because Pick left the mouse at the window centre.
            tile = MouseAt(960, 300);
            game.Run("tap LMB", "wait 2");
            // With overwrite off, the occupied granite cell is not replaced by basalt.
            Assert.Equal(granite, Cell(tile));

            game.Run($"press {Tools}/ButtonOverwrite/Button");
            Assert.True(overwrite.IsEnabled);
            tile = MouseAt(960, 300);
            game.Run("tap LMB", "wait 2");
            Assert.Equal(basalt, Cell(tile));
        }
        finally
        {
            if (overwrite.IsEnabled) game.Run($"press {Tools}/ButtonOverwrite/Button");
            LeaveEditor();
        }
    }

    [Fact]
    public void ABlueprintCapturedInTheEditorIsSavedAsJsonLoadedBackAndPlaced()
    {
        EnterEditor();
        try
        {
            short granite = Materials.GetBaseMaterialId("Granite");
            var from = MouseAt(900, 300);
            var to = MouseAt(1020, 380);
            Clear(from, 30);
            Clear(to, 30);
            // Only the two corners of the capture hold material, so the placed copy can be checked
            // at both corners and at an empty cell between them.
            Field.Set(from, granite);
            Field.Set(to, granite);

            Tool("ButtonBlueprint");
            Drag((900, 300), (1020, 380));
            Assert.True(InputManager.CurrentDialog.Visible);
            Assert.Equal(FileDialog.FileModeEnum.SaveFile, InputManager.CurrentDialog.FileMode);
            game.Run("type Client/Save Blueprint editor_test.json", "wait 1");
            Assert.Null(InputManager.CurrentDialog);
            var json = JObject.Parse(File.ReadAllText(Path.Combine(game.UserDir, "editor_test.json")));
            Assert.Equal(EditorToolControls.CurrentBlueprint.Name, (string)json["Name"]);
            Assert.Contains("Granite", json["NameToInternalId"].ToObject<Dictionary<string, int>>().Keys);

            Tool("ButtonBluehammer");
            game.Run($"press {Hud}/EditorToolControls/BlueHammer/ButtonLoadBlueprint");
            Assert.Equal(FileDialog.FileModeEnum.OpenFile, InputManager.CurrentDialog.FileMode);
            game.Run("type Client/FileDialog editor_test.json", "wait 1");
            Assert.Null(InputManager.CurrentDialog);
            // The id is compared as text, as the JSON holds it.
            Assert.Equal((string)json["Id"], EditorToolControls.CurrentBlueprint.Id.ToString());

            var at = MouseAt(700, 500);
            Clear(at + new Vector2I(10, 5), 30);
            game.Run("tap LMB", "wait 2");
            var size = to - from;
            Assert.Equal(granite, Cell(at));
            Assert.Equal(granite, Cell(at + size));
            // This cell was empty in the capture, so it stays empty when placed.
            Assert.Equal(-1, Cell(at + new Vector2I(1, 0)));
        }
        finally { LeaveEditor(); }
    }

    [Fact]
    public void LoadingAMissingOrBrokenBlueprintFileKeepsTheCurrentOneAndClosesTheDialog()
    {
        EnterEditor();
        try
        {
            Tool("ButtonBluehammer");
            var kept = EditorToolControls.CurrentBlueprint;
            game.Run($"press {Hud}/EditorToolControls/BlueHammer/ButtonLoadBlueprint", "type Client/FileDialog no_such_blueprint.json", "wait 1");
            Assert.Null(InputManager.CurrentDialog);
            // Assert.Same: the same blueprint object is kept, not an equal copy.
            Assert.Same(kept, EditorToolControls.CurrentBlueprint);

            // A file that is not a blueprint is refused too.
            File.WriteAllText(Path.Combine(game.UserDir, "not_a_blueprint.json"), "null");
            game.Run($"press {Hud}/EditorToolControls/BlueHammer/ButtonLoadBlueprint", "type Client/FileDialog not_a_blueprint.json", "wait 1");
            Assert.Null(InputManager.CurrentDialog);
            Assert.Same(kept, EditorToolControls.CurrentBlueprint);
        }
        finally { LeaveEditor(); }
    }

    [Fact]
    public void AProcGenRoomIsSavedFromTheWorldAndLoadedBackIntoIt()
    {
        EnterEditor();
        try
        {
            var room = ProcGen_2.GetExtentsOfRoomContainingCoords(Avatars.LocalAvatar.TilePos);
            // Offset 3,3 from the room's min corner keeps the mark inside the room that is saved.
            var mark = room.min + new Vector2I(3, 3);
            short granite = Materials.GetBaseMaterialId("Granite");
            Field.Set(mark, granite);

            game.Run("tap SaveProcGenRoom");
            Assert.Equal(FileDialog.FileModeEnum.SaveFile, InputManager.CurrentDialog.FileMode);
            game.Run("type Client/FileDialog editor_room.json", "wait 1");
            Assert.Null(InputManager.CurrentDialog);
            var json = JObject.Parse(File.ReadAllText(Path.Combine(game.UserDir, "editor_room.json")));
            Assert.Equal("editor_room", (string)json["Name"]);
            Assert.Equal("Granite", (string)json["MaterialNameLookUpTable"][granite.ToString()]);
            // MaterialTypeIds has one entry per column of the room.
            Assert.Equal(room.width, ((JArray)json["MaterialTypeIds"]).Count);

            // The mark is erased first, so granite showing up again proves the load wrote it.
            Field.Set(mark, -1);
            game.Run("tap LoadProcGenRoom", "type Client/FileDialog editor_room.json", "wait 1");
            Assert.Null(InputManager.CurrentDialog);
            Assert.Equal(granite, Cell(mark));
        }
        finally { LeaveEditor(); }
    }

    [Fact]
    public void HotReloadAddsAndUpdatesMaterialsFromTheUserFolder()
    {
        game.EnsureSession();
        var path = Path.Combine(game.UserDir, "Materials", "Hot Reload Rock.json");
        // Granite's entry from the shipped data serves as the template; the user file holds an
        // array in the same shape.
        var type = JArray.Parse(File.ReadAllText(ProjectSettings.GlobalizePath("res://Data/AllMaterials.json")))
            .First(m => (string)m["Name"] == "Granite");
        type["Name"] = "Hot Reload Rock";
        type["Density"] = 1234;
        File.WriteAllText(path, new JArray(type).ToString());
        game.Run("tap HotReload");
        var rock = Utils.ToMaterial(Materials.GetBaseMaterialId("Hot Reload Rock"));
        Assert.NotNull(rock);

        // An unchanged file is not read again; a newer one updates the same material.
        type["Density"] = 4321;
        File.WriteAllText(path, new JArray(type).ToString());
        // The write time is pushed a minute ahead, so the reload sees the file as newer even when
        // both writes fall within the file system's timestamp resolution.
        File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
        game.Run("tap HotReload");
        // Assert.Same: a newer file updates the existing material object rather than adding a
        // second one.
        Assert.Same(rock, Utils.ToMaterial(Materials.GetBaseMaterialId("Hot Reload Rock")));
        Assert.Equal(4321, (int)Materials.TryGetMaterialType("Hot Reload Rock").Value.Density);
    }

    private static SimField Field => Simulation.CurrentState.Field;

    private static short Cell(Vector2I tile) => Field.Get(tile);

    /// <summary>
    /// Yields the (2r + 1)² cells of a square; radius 0 gives only the tile itself.
    /// </summary>
    private static IEnumerable<Vector2I> Around(Vector2I tile, int radius) =>
        from dx in Enumerable.Range(-radius, 2 * radius + 1) from dy in Enumerable.Range(-radius, 2 * radius + 1) select tile + new Vector2I(dx, dy);

    /// <summary>Empties a square of the world around a tile (the test's own blank canvas).</summary>
    private static void Clear(Vector2I tile, int radius)
    {
        // -1 marks an empty cell.
        foreach (var cell in Around(tile, radius)) Field.Set(cell, -1);
    }

    /// <summary>Moves the mouse to a point of the window and returns the tile under it.</summary>
    private Vector2I MouseAt(int x, int y)
    {
        game.Run($"mouse {x} {y}");
        return Utils.GetTileMousePosition();
    }

    /// <summary>Holds the left button from one point to another and lets go; returns the two tiles.</summary>
    private (Vector2I, Vector2I) Drag((int X, int Y) from, (int X, int Y) to)
    {
        var start = MouseAt(from.X, from.Y);
        // The waits give the game frames to register the press, the move and the release before
        // the shape is checked.
        game.Run("hold LMB", "wait 1");
        var end = MouseAt(to.X, to.Y);
        game.Run("wait 1", "release LMB", "wait 2");
        return (start, end);
    }

    private void Tool(string button) => game.Run($"press {Hud}/EditorToolBar/{button}/Button");

    /// <summary>With the paintbrush, searches the palette for the name and clicks the first swatch it shows.</summary>
    private short Pick(string name)
    {
        Tool("ButtonPaintbrush");
        game.Run($"type {Hud}/EditorSearchControls/SearchLineEdit {name}",
            $"hover {Hud}/EditorMaterialPalette/Materials/TextureRect1", "tap LMB", "mouse 960 540");
        return EditorToolControls.SelectedMaterialId;
    }

    private List<short> Palette() =>
        Enumerable.Range(1, 128).Select(i => game.Tree.Root.GetNode<EditorMaterialSwatch>($"Game/{Hud}/EditorMaterialPalette/Materials/TextureRect{i}").BaseMaterialId)
            .TakeWhile(id => id != -1).ToList();

    private void Command(string command) =>
        game.Run("tap ToggleConsole", "wait 12", $"type CanvasLayer/UI/Console/Panel/LineEdit {command}", "tap ToggleConsole", "wait 12");

    private void EnterEditor()
    {
        game.EnsureSession();
        // The command and the key both toggle, so each is used only when its state is off.
        if (!Cheats.EditorEnabled) Command("editor");
        if (!Atomcraft.Game.IsInEditor) game.Run("tap ToggleEditor");
        Assert.True(Atomcraft.Game.IsInEditor);

        // Without collision the avatar keeps the momentum it had; it is set at rest, and the camera held
        // on it (the hard-attach setting), so that the tile under a point of the window stays the same
        // while a test paints.
        typeof(Actor).GetField("Momentum", BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(Avatars.LocalAvatar, Vector2.Zero);
        // ??= keeps the first value saved, so entering the editor again within one test never
        // stores the forced true as the setting to restore.
        hardAttachCamera ??= Atomcraft.Game.DeviceSettings.HardAttachCamera;
        Atomcraft.Game.DeviceSettings.HardAttachCamera = true;
        game.Run("wait 2");
    }

    private bool? hardAttachCamera;

    private void LeaveEditor()
    {
        game.Run("mouse 960 540");
        if (Atomcraft.Game.IsInEditor) game.Run("tap ToggleEditor");
        if (Cheats.EditorEnabled) Command("editor");
        // The setting is restored only when EnterEditor saved one; a test that only leaves the
        // editor leaves the setting alone.
        if (hardAttachCamera is bool attached) Atomcraft.Game.DeviceSettings.HardAttachCamera = attached;
    }
}
