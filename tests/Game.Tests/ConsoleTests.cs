using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>The developer console in a session.</summary>
[Collection("Game")]
public class ConsoleTests(GameFixture game)
{
    /// <summary>
    /// This path is relative to the "Game" node, which is how the "type" host command takes it.
    /// </summary>
    private const string LineEditPath = "CanvasLayer/UI/Console/Panel/LineEdit";

    private Label Label => game.Tree.Root.GetNode<Label>("Game/CanvasLayer/UI/Console/Panel/Label");
    private LineEdit LineEdit => game.Tree.Root.GetNode<LineEdit>("Game/" + LineEditPath);

    [Fact]
    public void ToggleConsoleOpensItRunsACommandShowsTheAnswerAndClosesIt()
    {
        game.EnsureSession();
        // The console is closed first so the test starts from a hidden console, whichever test ran
        // before.
        Close();
        Assert.False(Atomcraft.Console.Instance.Visible);

        game.Run("tap ToggleConsole", "wait 12");
        Assert.True(Atomcraft.Console.IsOpen);
        Assert.True(Atomcraft.Console.Instance.Visible);
        Assert.True(LineEdit.HasFocus());

        game.Run($"type {LineEditPath} count_materials");
        // The label shows the echoed command and then its answer, and entering the command clears
        // the line edit.
        Assert.EndsWith($"count_materials\n>> Total materials: {Materials.BaseMaterialsDict.Count}", Label.Text);
        Assert.Equal("", LineEdit.Text);

        game.Run("tap ToggleConsole", "wait 12");
        Assert.False(Atomcraft.Console.IsOpen);
        Assert.False(Atomcraft.Console.Instance.Visible);
    }

    [Fact]
    public void UnknownCommandsAreDroppedAndBadArgumentsAnswerWithTheirUsage()
    {
        game.EnsureSession();
        try
        {
            Open();
            Enter("count_materials");
            string before = Label.Text;

            // Unknown, wrongly capitalised and unknown give items leave the history as it was.
            bool god = Cheats.God;
            Assert.Equal(before, Enter("bogus"));
            Assert.Equal(before, Enter("God"));
            Assert.Equal(god, Cheats.God);
            // The flag is cleared first to show that even a give of an unknown item marks the
            // world as cheated, though the history stays unchanged.
            Atomcraft.Game.SaveData_World.CheatsUsed = false;
            Assert.Equal(before, Enter("give Nonsense"));
            Assert.True(Atomcraft.Game.SaveData_World.CheatsUsed);
            Assert.Equal("", LineEdit.Text);

            Assert.EndsWith("set_rems abc\n>> Invalid value for set_rems", Enter("set_rems abc"));
            Assert.EndsWith(">> Usage: heat_return_rate <value>", Enter("heat_return_rate"));
            // A second space makes an empty argument, so one value is two arguments.
            Assert.EndsWith(">> Usage: set_rems <value>", Enter("set_rems  5"));
            // An argument that parses can still be rejected by the command's own range check.
            Assert.EndsWith(">> Invalid value for heat_conductance_solid", Enter("heat_conductance_solid 40000"));

            // A backtick (the key that opens the console) is stripped from what is typed.
            Assert.EndsWith("count_materials\n>> Total materials: " + Materials.BaseMaterialsDict.Count, Enter("count_`materials"));
        }
        finally { Close(); }
    }

    [Fact]
    public void HistoryKeepsTheLastFiveLinesAndPreviousAndNextWalkThem()
    {
        game.EnsureSession();
        try
        {
            Open();
            Enter("count_materials");
            Enter("set_rems abc");
            Enter("report_dead_ends");
            // The history keeps only its last five lines. Three commands with three answers make
            // six lines, so the first "count_materials" has scrolled off and lines[0] is its
            // answer.
            var lines = Label.Text.Split('\n');
            Assert.Equal(5, lines.Length);
            Assert.StartsWith(">> Total materials", lines[0]);
            Assert.Equal("report_dead_ends", lines[3]);

            // Previous walks the shown lines from the bottom up, answers included. Extra taps stop
            // at the oldest line.
            game.Run("tap PreviousConsoleCommand");
            Assert.Equal(lines[4], LineEdit.Text);
            game.Run("tap PreviousConsoleCommand");
            Assert.Equal("report_dead_ends", LineEdit.Text);
            for (int i = 0; i < 6; i++) game.Run("tap PreviousConsoleCommand");
            Assert.Equal(lines[0], LineEdit.Text);
            game.Run("tap NextConsoleCommand");
            Assert.Equal(lines[1], LineEdit.Text);
            // Four Next taps from lines[1] go past lines[4] and leave the line empty.
            for (int i = 0; i < 4; i++) game.Run("tap NextConsoleCommand");
            Assert.Equal("", LineEdit.Text);
        }
        finally { Close(); }
    }

    [Fact]
    public void CheatTogglesFlipAndMarkTheWorldAsCheated()
    {
        game.EnsureSession();
        try
        {
            Open();
            Atomcraft.Game.SaveData_World.CheatsUsed = false;
            // The crafting flag is cleared to show that turning free mode on also makes crafting
            // functional.
            Atomcraft.Game.SaveData_World.Spaceship.SystemsState.IsCraftingFunctional = false;

            bool free = Cheats.FreeMode, god = Cheats.God, energy = Cheats.Energy;
            Assert.EndsWith($">> Free mode set to {!free}", Enter("free"));
            Assert.True(Atomcraft.Game.SaveData_World.CheatsUsed);
            Assert.True(Atomcraft.Game.SaveData_World.Spaceship.SystemsState.IsCraftingFunctional);
            Assert.EndsWith($">> Invincibility set to {!god}", Enter("god"));
            Assert.EndsWith($">> Infinite energy set to {!energy}", Enter("energy"));
            Assert.Equal((!free, !god, !energy), (Cheats.FreeMode, Cheats.God, Cheats.Energy));

            // Each toggle is entered once more so later tests see the cheats as they were.
            Enter("free");
            Enter("god");
            Enter("energy");
            Assert.Equal((free, god, energy), (Cheats.FreeMode, Cheats.God, Cheats.Energy));
        }
        finally { Close(); }
    }

    [Fact]
    public void GiveAddsAMaterialOrAToolToThePlayer()
    {
        game.EnsureSession();
        try
        {
            Open();
            short granite = Materials.GetBaseMaterialId("Granite");
            int before = Amount(granite);
            Assert.EndsWith("give Granite\n>> " + Utils.ToString(InventorySlotAddResultType.Success, granite), Enter("give Granite"));
            // Two frames let the given items reach the inventory before they are counted; a
            // material is given as 1000 units.
            game.Run("wait 2");
            Assert.Equal(before + 1000, Amount(granite));

            Assert.True(Data.ToolTypes.TryGetIDFromName("Drill", out int drill));
            Assert.EndsWith(">> Drill added to inventory", Enter("give Drill"));
            game.Run("wait 2");
            var player = Atomcraft.Game.LocalPlayerSnapshot;
            // A given tool may land in either a tool slot or an equipment slot.
            Assert.Contains(player.ToolSlots.Concat(player.EquipmentSlots), slot => slot != null && slot.ToolTypeId == drill);
        }
        finally { Close(); }
    }

    [Fact]
    public void WorldCommandsAnswerAndReportsAndExportsRun()
    {
        game.EnsureSession();
        try
        {
            Open();
            foreach (var (command, answer) in new[]
            {
                ("night", "Time set to night"), ("day", "Time set to day"),
                ("rain", "Weather set to rain"), ("snow", "Weather set to snow"), ("fog", "Weather set to fog"),
                ("firestorm", "Weather set to firestorm"), ("acid_rain", "Weather set to acid rain"), ("sunny", "Weather set to sunny"),
                ("next_music", "playing next music track"), ("reload_sounds", "Reloaded all audio streams"),
            })
                Assert.EndsWith($"{command}\n>> {answer}", Enter(command));

            bool showAll = WorldMap.ShowEntireMap;
            Assert.EndsWith($">> Show entire map set to {!showAll}", Enter("map"));
            Enter("map");
            Assert.Equal(showAll, WorldMap.ShowEntireMap);

            Assert.Contains("H2O: Ice, Water", Enter("report_duplicate_formulas"));
            Assert.Contains("Glass", Enter("report_dead_ends"));

            foreach (var (command, file) in new[]
            {
                ("export_all_blueprints", "Blueprints/AllBlueprints.json"), ("export_all_reactions", "Reactions/AllReactions.json"),
                ("export_all_rooms", "ProcGenRooms/AllProcGenRooms.json"), ("export_all_materials", "Materials/AllMaterials.json"),
            })
            {
                var path = Path.Combine(game.UserDir, file);
                // The file is deleted first, so its existence afterwards shows this run exported
                // it.
                File.Delete(path);
                Assert.Contains(">> Exported", Enter(command));
                Assert.True(File.Exists(path), file);
            }
            Assert.Contains("Switched Conveyor", File.ReadAllText(Path.Combine(game.UserDir, "Blueprints/AllBlueprints.json")));
        }
        finally
        {
            // The exported lists are not blueprints or rooms of their own for the next start.
            File.Delete(Path.Combine(game.UserDir, "Blueprints/AllBlueprints.json"));
            File.Delete(Path.Combine(game.UserDir, "ProcGenRooms/AllProcGenRooms.json"));
            File.Delete(Path.Combine(game.UserDir, "Materials/AllMaterials.json"));
            File.Delete(Path.Combine(game.UserDir, "Reactions/AllReactions.json"));
            Close();
        }
    }

    [Fact]
    public void TogglePerformanceShowsAndHidesTheCounters()
    {
        game.EnsureSession();
        Close();
        bool shown = Atomcraft.Game.FPSCounter.Visible;
        game.Run("tap TogglePerformance");
        Assert.Equal(!shown, Atomcraft.Game.FPSCounter.Visible);
        Assert.Equal(!shown, Atomcraft.Game.SimFPSCounter.Visible);
        game.Run("tap TogglePerformance");
        Assert.Equal(shown, Atomcraft.Game.FPSCounter.Visible);
    }

    private static int Amount(short materialTypeId) =>
        Atomcraft.Game.LocalPlayerSnapshot.InventorySlots.Where(s => s.MaterialTypeId == materialTypeId).Sum(s => s.Amount);

    private string Enter(string command)
    {
        game.Run($"type {LineEditPath} {command}");
        return Label.Text;
    }

    private void Open()
    {
        // Twelve frames pass after the toggle before the console is used.
        if (!Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole", "wait 12");
    }

    private void Close()
    {
        // Close toggles only when the console is open, but always waits 12 frames.
        if (Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        game.Run("wait 12");
    }
}
