using System.Globalization;
using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The avatar in a single-player session: moving, jumping, hovering, getting unstuck and zooming,
/// picking the material and tool slots and the gear toggles.
/// </summary>
[Collection("Game")]
public class AvatarTests(GameFixture game)
{
    [Fact]
    public void TheAvatarWalksJumpsAndHoversWithTheKeysAndTheCameraZooms()
    {
        var home = Arena.Prepare(game);
        var avatar = Avatars.LocalAvatar;
        var start = avatar.GlobalPosition;

        // Twenty frames of walking must cover more than 16 units, and the five frames after
        // release let the avatar stop before its position is read.
        game.Run("hold KB_Right", "wait 20", "release KB_Right", "wait 5");
        Assert.True(avatar.GlobalPosition.X > start.X + 16, "walks right");
        // This stays within one unit of the start height, so walking on the flat floor must not
        // lift or sink the avatar.
        Assert.Equal(start.Y, avatar.GlobalPosition.Y, 1f);
        var right = avatar.GlobalPosition;
        game.Run("hold KB_Left", "wait 20", "release KB_Left", "wait 5");
        Assert.True(avatar.GlobalPosition.X < right.X - 16, "walks left");

        var ground = avatar.GlobalPosition.Y;
        game.Run("hold KB_Jump", "wait 8");
        Assert.True(avatar.GlobalPosition.Y < ground - 8, "jumps");
        // Ninety frames is enough for the jump to come back down onto the floor.
        game.Run("release KB_Jump", "wait 90");
        Assert.Equal(ground, avatar.GlobalPosition.Y, 1f);

        game.Run("tap ToggleJetpack");
        Assert.Equal(JetpackMode.Hover, avatar.CurrentJetpackMode);
        // In hover mode the avatar must keep its height for 30 frames after Up is released.
        game.Run("hold KB_Up", "wait 20", "release KB_Up", "wait 30");
        Assert.True(avatar.GlobalPosition.Y < ground - 16, "hovers where it rose to");
        // Switching back to Impulse drops the avatar, and within 90 frames it lands on the floor
        // again.
        game.Run("tap ToggleJetpack", "wait 90");
        Assert.Equal(JetpackMode.Impulse, avatar.CurrentJetpackMode);
        Assert.Equal(ground, avatar.GlobalPosition.Y, 1f);

        var zoom = Client.FollowCam.Zoom.X;
        game.Run("hold KB_ZoomIncrease", "wait 20", "release KB_ZoomIncrease", "wait 20");
        Assert.True(Client.FollowCam.Zoom.X > zoom, "zooms in");
        zoom = Client.FollowCam.Zoom.X;
        int slot = Inventory.CurrentSlotIndex;
        // While zoom is enabled the wheel (NextSlot) zooms out instead of changing the slot, so
        // the slot index must stay the same.
        game.Run("hold KB_EnableZoom", "tap NextSlot", "tap NextSlot", "release KB_EnableZoom", "wait 20");
        Assert.True(Client.FollowCam.Zoom.X < zoom, "the wheel zooms out while zoom is enabled");
        Assert.Equal(slot, Inventory.CurrentSlotIndex);
        Assert.Equal(home, Arena.Home);
    }

    [Fact]
    public void UnstuckMovesTheAvatarOutOfRockAndLeavesAFreeAvatarWhereItIs()
    {
        var home = Arena.Prepare(game);
        var avatar = Avatars.LocalAvatar;
        var free = avatar.GlobalPosition;
        game.Run("tap KB_Unstuck");
        // A free avatar must keep exactly the same position, not just one within a tolerance.
        Assert.Equal(free, avatar.GlobalPosition);

        // Rock closes in around the avatar, with air a few cells to its right.
        Arena.Fill(home + new Vector2I(-12, -8), home + new Vector2I(8, 8), Materials.GRANITE);
        game.Run("tap KB_Unstuck", "wait 2");
        // It must move out of the rock, and the cell it ends up in must hold no material.
        Assert.NotEqual(free, avatar.GlobalPosition);
        Assert.Null(avatar.CheckCollision(avatar.GlobalPosition).MaterialState);
    }

    [Fact]
    public void AnOpenWindowKeepsTheAvatarStill()
    {
        Arena.Prepare(game);
        var avatar = Avatars.LocalAvatar;
        var start = avatar.GlobalPosition;
        game.Run("tap ToggleHubWindow");
        Assert.Equal(WindowId.HubWindow, Gameplay.CurrentWindowId);
        // Movement keys held while the hub window is open must not move the avatar; the window is
        // closed before the position is read.
        game.Run("hold KB_Right", "wait 15", "release KB_Right", "tap ToggleHubWindow", "wait 5");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
        Assert.Equal(start.X, avatar.GlobalPosition.X, 1f);
    }

    [Fact]
    public void TheKeysTheWheelAndShiftPickTheSlotsAndTheHandBrushSize()
    {
        Arena.Prepare(game);
        Arena.HoldTool("Drill", slot: 1);
        Arena.HoldTool("Hand", slot: 0);

        // The number keys count from 1, so key 3 picks slot index 2.
        game.Run("tap 3");
        Assert.Equal(2, Inventory.CurrentSlotIndex);
        game.Run("tap NextSlot");
        Assert.Equal(3, Inventory.CurrentSlotIndex);
        // Slot 3 minus two steps gives slot 1.
        game.Run("tap PrevSlot", "tap PrevSlot");
        Assert.Equal(1, Inventory.CurrentSlotIndex);

        // With Shift held, key 2 picks toolbar slot 1 (the Drill) and leaves the material slot at
        // 1.
        game.Run("hold Shift", "tap 2", "release Shift", "wait");
        Assert.Equal(1, ToolbarHUD.CurrentSlotIndex);
        Assert.Equal("Drill", ToolbarHUD.CurrentToolType.Name);
        Assert.Equal(1, Inventory.CurrentSlotIndex);
        game.Run("tap KB_PrevToolSlot", "wait");
        Assert.Equal("Hand", ToolbarHUD.CurrentToolType.Name);

        // The size starts at 3. One increase gives 4, shown as 5 on the HUD, and two Alt+wheel
        // steps bring it down to 2.
        var size = Atomcraft.Game.LocalPlayerSaveData.HandBrushSize = 3;
        game.Run("tap IncreaseBulkSize");
        Assert.Equal(size + 1, Atomcraft.Game.LocalPlayerSaveData.HandBrushSize);
        // The HUD counts sizes from 1.
        Assert.Contains($"CurrentBrushSizeLabel: {size + 2}", game.Run("screen CanvasLayer/UI/Gameplay/ToolStateHUD/HandStateHUD"));
        game.Run("hold Alt", "tap NextSlot", "tap NextSlot", "release Alt");
        Assert.Equal(size - 1, Atomcraft.Game.LocalPlayerSaveData.HandBrushSize);
        Assert.Equal(1, Inventory.CurrentSlotIndex);
    }

    [Fact]
    public void CtrlAndTheWheelChangeRowsOnlyWithTheirBeltUpgrades()
    {
        Arena.Prepare(game);
        var save = Atomcraft.Game.LocalPlayerSaveData;
        try
        {
            save.CurrentMaterialBeltRow = 0;
            save.CurrentToolbeltRow = 0;
            // Without the belt upgrades, Ctrl+wheel and Ctrl+Shift+wheel must leave both rows at
            // 0.
            game.Run("hold Ctrl", "tap NextSlot", "hold Shift", "tap NextSlot", "release Shift", "release Ctrl");
            Assert.Equal(0, save.CurrentMaterialBeltRow);
            Assert.Equal(0, save.CurrentToolbeltRow);

            save.UpgradeLevels["MaterialBelt"] = 1;
            save.UpgradeLevels["ToolBelt"] = 1;
            // Ctrl+wheel changes the toolbelt row; adding Shift changes the material belt row
            // instead.
            game.Run("hold Ctrl", "tap NextSlot", "release Ctrl");
            Assert.Equal(1, save.CurrentToolbeltRow);
            game.Run("hold Ctrl", "hold Shift", "tap NextSlot", "release Shift", "release Ctrl");
            Assert.Equal(1, save.CurrentMaterialBeltRow);
        }
        finally
        {
            // The upgrades and rows are reset so the tests that follow in the "Game" collection
            // start without them.
            save.UpgradeLevels.Remove("MaterialBelt");
            save.UpgradeLevels.Remove("ToolBelt");
            save.CurrentMaterialBeltRow = 0;
            save.CurrentToolbeltRow = 0;
            game.Run("wait");
        }
    }

    [Fact]
    public void EachGearToggleWorksOnlyWithItsUpgrade()
    {
        Arena.Prepare(game);
        var save = Atomcraft.Game.LocalPlayerSaveData;
        var avatar = Avatars.LocalAvatar;
        string[] upgrades = ["Flashlight", "Compass", "Helmet", "RadiationResist", "HeatVision"];
        string[] toggles = ["tap ToggleFlashlight", "tap ToggleCompass", "tap ToggleHelmet", "tap ToggleRadsuit", "tap ToggleVisionMode"];
        bool[] State() => [InputManager.IsFlashlightOn, InputManager.IsCompassOn, avatar.IsHelmetOn, InputManager.IsRadiationResistOn, Gameplay.CurrentVisionMode == VisionMode.HeatVision];

        var before = State();
        foreach (var upgrade in upgrades) save.UpgradeLevels.Remove(upgrade);
        // With the upgrades removed, every toggle must do nothing.
        game.Run(toggles);
        Assert.Equal(before, State());

        try
        {
            foreach (var upgrade in upgrades) save.UpgradeLevels[upgrade] = 1;
            game.Run(toggles);
            Assert.Equal(before.Select(on => !on), State());
        }
        finally
        {
            // The toggles run again while the upgrades are still there, to flip everything back.
            // Removing the upgrades first would make these taps do nothing and leave the gear
            // flipped.
            game.Run(toggles);
            foreach (var upgrade in upgrades) save.UpgradeLevels.Remove(upgrade);
        }
        Assert.Equal(before, State());
    }
}

/// <summary>
/// A patch of open air above the start room with a granite floor, where the avatar stands, and
/// the host commands that aim the mouse at a cell of it.
/// </summary>
internal static class Arena
{
    /// <summary>The cell the avatar stands on (its centre); the floor's top row is 4 cells below.</summary>
    public static Vector2I Home { get; private set; }

    /// <summary>
    /// Every test calls this first to get a known state: console and windows closed, free mode off,
    /// no line being drawn, jetpack in Impulse, and the avatar standing on the floor.
    /// </summary>
    public static Vector2I Prepare(GameFixture game)
    {
        game.EnsureSession();
        if (Atomcraft.Console.IsOpen) Atomcraft.Console.Toggle();
        Gameplay.SetCurrentWindowId(WindowId.None);
        Cheats.FreeMode = false;
        InputManager.StopDrawingLine();

        var ship = Utils.GlobalToTileposI(Atomcraft.Game.World.Spaceship.GlobalPosition);
        // Home is 80 cells above the ship.
        Home = ship + new Vector2I(0, -80);
        // This clears 81 by 43 cells of air, including the rows below the floor down to Home.Y +
        // 12. The granite floor then fills rows Home.Y + 4 to Home.Y + 8.
        Fill(Home + new Vector2I(-40, -30), Home + new Vector2I(40, 12), Simulation.EMPTY);
        Fill(Home + new Vector2I(-40, 4), Home + new Vector2I(40, 8), Materials.GRANITE);

        var avatar = Avatars.LocalAvatar;
        if (avatar.CurrentJetpackMode == JetpackMode.Hover) avatar.ToggleJetpackMode();
        avatar.GlobalPosition = Utils.TileposToGlobal(Home);
        Client.FollowCam.GlobalPosition = avatar.GlobalPosition;
        // Ten frames let the avatar fall onto the floor. Only its X is then put back on Home, so
        // it keeps the height it landed at.
        game.Run("wait 10");
        avatar.GlobalPosition = new Vector2(Utils.TileposToGlobal(Home).X, avatar.GlobalPosition.Y);
        Client.FollowCam.GlobalPosition = avatar.GlobalPosition;
        return Home;
    }

    /// <summary>Sets every cell of the rectangle (corners included) to the material, at room temperature.</summary>
    public static void Fill(Vector2I from, Vector2I to, short materialTypeId)
    {
        var field = Simulation.CurrentState.Field;
        for (int x = from.X; x <= to.X; x++)
            for (int y = from.Y; y <= to.Y; y++)
            {
                field.Set(x, y, materialTypeId);
                field.SetHeatmap(x, y, 293);
            }
    }

    public static short Cell(Vector2I cell) => Simulation.CurrentState.Field.Get(cell.X, cell.Y);

    public static short Id(string materialName) => Materials.ToMaterialTypeId(materialName);

    /// <summary>The host command that puts the mouse over the cell, as the follow camera shows it now.</summary>
    public static string Aim(Vector2I cell)
    {
        var camera = Client.FollowCam;
        // The camera's position maps to the centre (960, 540) of a 1920x1080 view, and offsets
        // scale with zoom. For example, a point 10 units right of the camera at zoom 2 gives x
        // 980.
        var mouse = (Utils.TileposToGlobal(cell) + new Vector2(4, 4) - camera.GlobalPosition) * camera.Zoom + new Vector2(1920, 1080) / 2;
        // The invariant culture keeps '.' as the decimal mark, whatever the machine's locale.
        return $"mouse {mouse.X.ToString(CultureInfo.InvariantCulture)} {mouse.Y.ToString(CultureInfo.InvariantCulture)}";
    }

    /// <summary>Puts the tool in a toolbar slot of the first row and selects it.</summary>
    public static void HoldTool(string toolName, int slot = 7)
    {
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        Atomcraft.Game.LocalPlayerSaveData.CurrentToolbeltRow = 0;
        snapshot.ToolSlots[slot] = new SimToolSlot(Data.ToolTypes.GetIDFromName(toolName));
        ToolbarHUD.Refresh();
        ToolbarHUD.SetCurrentSlotIndex(slot);
    }

    /// <summary>Gives the player the material and shows it in the selected first hotbar slot.</summary>
    public static void HoldMaterial(string materialName, int amount)
    {
        var id = Id(materialName);
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        // The player's whole stock of the material is removed first, so the amount afterwards is
        // exactly the amount given.
        snapshot.Remove(id, snapshot.GetAmountOfMaterial(id));
        snapshot.AddMaterialPrioritizingExistingStacks(id, amount);
        Atomcraft.Game.LocalPlayerSaveData.CurrentMaterialBeltRow = 0;
        Atomcraft.Game.Inventory.ApplyMaterialTypeIdToInventorySlot(0, id);
        Atomcraft.Game.Inventory.SetCurrentSlotIndex(0);
    }

    public static int Amount(string materialName) => Atomcraft.Game.LocalPlayerSnapshot.GetAmountOfMaterial(Id(materialName));
}
