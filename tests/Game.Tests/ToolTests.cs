/*
 * Exercises the avatar's tools through the same steps: Arena.Prepare gives a home position that
 * every target is offset from, Arena.HoldTool and HoldMaterial set what is held, and Arena.Aim
 * with hold, tap and release commands runs through game.Run. Each test then reads cells with
 * Arena.Cell and inventory totals with Arena.Amount. Actions end with waits before their
 * assertions, since inputs act on a later tick. Some cases that input alone reaches poorly are
 * driven by calling Simulation methods directly with the local snapshot, such as an empty material
 * supply or heat near the top of the scale. Several tests put shared state back afterwards: world
 * mode, upgrade levels, free mode, hammer shape and rotations, and the worn hat.
 */
using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The avatar's tools, aimed with the mouse and used with the input actions:
/// their inputs reach the simulation on the next tick and change the cells, the inventory and the
/// avatar.
/// </summary>
[Collection("Game")]
public class ToolTests(GameFixture game)
{
    [Fact]
    public void TheHandGrabsLooseCellsIntoTheInventoryAndPutsThemBack()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Hand");
        // Brush size 2; the sand block below spans pile-(2,2) to pile+(2,0), which is 5 by 3 = 15
        // cells.
        Atomcraft.Game.LocalPlayerSaveData.HandBrushSize = 2;
        // Starting the held sand at 0 makes the later Amount equal to what was grabbed.
        Arena.HoldMaterial("Sand", 0);
        var pile = home + new Vector2I(10, 3);
        Arena.Fill(pile - new Vector2I(2, 2), pile + new Vector2I(2, 0), Arena.Id("Sand"));
        // Forgetting sand first lets the later Contains check show that grabbing discovers it.
        Atomcraft.Game.SaveData_World.DiscoveredMaterials.Remove("Sand");

        game.Run(Arena.Aim(pile + new Vector2I(0, -1)), "hold KB_Grab", "wait 3", "release KB_Grab", "wait");
        Assert.Equal(Simulation.EMPTY, Arena.Cell(pile));
        int grabbed = Arena.Amount("Sand");
        // At least 9 of the 15 cells, including the cell at the pile itself.
        Assert.True(grabbed >= 9, $"grabbed {grabbed}");
        Assert.Equal(Arena.Id("Sand"), Atomcraft.Game.Inventory.CurrentMaterialTypeId);
        Assert.Contains("Sand", Atomcraft.Game.SaveData_World.DiscoveredMaterials);

        var spot = home + new Vector2I(-10, -6);
        // Aimed 6 above home and 60 frames allowed; the sand is expected at row 3 below the aim
        // point, 9 cells lower.
        game.Run(Arena.Aim(spot), "hold KB_Put", "wait 2", "release KB_Put", "wait 60");
        Assert.True(Arena.Amount("Sand") < grabbed, "puts sand down");
        Assert.Equal(Arena.Id("Sand"), Arena.Cell(home + new Vector2I(-10, 3)));
    }

    [Fact]
    public void PrecisionGrabsOneCellSpecificOnlyItsMaterialAndTheGloveAllThatIsConnected()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Hand");
        Atomcraft.Game.LocalPlayerSaveData.HandBrushSize = 3;
        var pile = home + new Vector2I(10, 3);
        // Two rows of sand, 7 by 2, whose bottom row from pile to pile+(3,0) is then overwritten
        // with 4 cells of dirt.
        Arena.Fill(pile - new Vector2I(3, 1), pile + new Vector2I(3, 0), Arena.Id("Sand"));
        Arena.Fill(pile + new Vector2I(0, 0), pile + new Vector2I(3, 0), Arena.Id("Dirt"));
        int sand = Arena.Amount("Sand"), dirt = Arena.Amount("Dirt");

        // Shift with a single tap takes exactly the dirt cell under the cursor: dirt rises by 1
        // and sand does not change.
        game.Run(Arena.Aim(pile), "hold Shift", "tap KB_Grab", "release Shift", "wait");
        Assert.Equal(dirt + 1, Arena.Amount("Dirt"));
        Assert.Equal(sand, Arena.Amount("Sand"));

        // Ctrl aimed at sand takes only sand; the dirt at pile+(2,0), close by on the same row,
        // must still be there.
        game.Run(Arena.Aim(pile + new Vector2I(-2, 0)), "hold Ctrl", "hold KB_Grab", "wait 2", "release KB_Grab", "release Ctrl", "wait");
        Assert.True(Arena.Amount("Sand") > sand, "grabs the sand it points at");
        Assert.Equal(dirt + 1, Arena.Amount("Dirt"));
        Assert.Equal(Arena.Id("Dirt"), Arena.Cell(pile + new Vector2I(2, 0)));

        // The glove takes the whole connected heap, far beyond the brush.
        Arena.HoldTool("Gravity Glove");
        Atomcraft.Game.LocalPlayerSaveData.HandBrushSize = 0;
        // A row of 19 sand cells from x = -30 to -12, grabbed from its -12 end with a zero brush;
        // its far end must be emptied too.
        Arena.Fill(home + new Vector2I(-30, 3), home + new Vector2I(-12, 3), Arena.Id("Sand"));
        game.Run(Arena.Aim(home + new Vector2I(-12, 3)), "hold KB_Grab", "wait 1", "release KB_Grab", "wait");
        Assert.Equal(Simulation.EMPTY, Arena.Cell(home + new Vector2I(-30, 3)));

        // Its force drops into the connected air; in creative mode, which uses nothing up, one full
        // slot's worth (here into a closed pocket of 19 by 19).
        Arena.Fill(home + new Vector2I(-36, -28), home + new Vector2I(-16, -8), Materials.GRANITE);
        // Hollowing the 21 by 21 granite block leaves a closed 19 by 19 pocket of 361 cells from
        // (-35,-27) to (-17,-9).
        Arena.Fill(home + new Vector2I(-35, -27), home + new Vector2I(-17, -9), Simulation.EMPTY);
        var world = Atomcraft.Game.SaveData_World;
        var mode = world.Mode;
        // Creative mode is set outside the try, and the finally restores the earlier mode even if
        // the put throws.
        world.Mode = WorldMode.Creative;
        try
        {
            // The put lands at home + (-26,-18), the pocket's centre: (-35 + -17) / 2 = -26 and
            // (-27 + -9) / 2 = -18.
            Simulation.PlayerPut(Simulation.CurrentState.Field, Atomcraft.Game.LocalPlayerSnapshot, 0, home.X - 26, home.Y - 18, Arena.Id("Sand"), false, 0, true);
        }
        finally
        {
            world.Mode = mode;
        }
        var dropped = SimWorld.Find(Simulation.CurrentState.Field, home + new Vector2I(-35, -27), 19, 19, Arena.Id("Sand"));
        // Exactly one slot's worth of sand, MAX_DISPLAY_PIXELS cells, must be counted in the
        // pocket.
        Assert.Equal(HUDInventorySlot.MAX_DISPLAY_PIXELS, dropped.Count);
    }

    [Fact]
    public void TheDrillMinesBelowAndAheadOfTheAvatarUpToItsHardness()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Drill");
        var save = Atomcraft.Game.LocalPlayerSaveData;
        // Mining hardness is the drill's upgrade level plus 2.
        Assert.Equal(save.GetUpgradeLevel("Drill") + 2, save.MiningHardness);
        // Granite (hardness 2) below and ahead, basalt (hardness 4) in the middle of it.
        Arena.Fill(home + new Vector2I(-10, 4), home + new Vector2I(10, 12), Materials.GRANITE);
        var basalt = home + new Vector2I(0, 9);
        Arena.Fill(basalt, basalt, Arena.Id("Basalt"));
        int before = Arena.Amount("Granite Gravel") + Arena.Amount("Flint");

        // Aimed down at row 12 and held for 40 frames.
        game.Run(Arena.Aim(home + new Vector2I(0, 12)), "hold LMB", "wait 40", "release LMB", "wait");
        // Row 5, just under the granite's top row at 4, must be mined out.
        Assert.Equal(Simulation.EMPTY, Arena.Cell(home + new Vector2I(0, 5)));
        Assert.True(Arena.Amount("Granite Gravel") + Arena.Amount("Flint") > before, "picks up what the granite leaves");
        // The basalt cell must survive the drilling.
        Assert.Equal(Arena.Id("Basalt"), Arena.Cell(basalt));
    }

    [Fact]
    public void EveryInputOfATickIsApplied()
    {
        var home = Arena.Prepare(game);
        var a = home + new Vector2I(-8, 5);
        var b = home + new Vector2I(8, 5);
        game.Run("wait");
        // Two mining inputs in one frame, as the drill sends beneath the avatar and ahead of it.
        ClientMsg_Mine.SendMessage(a, false, 0, Avatars.LocalPlayerId, false, -1, Atomcraft.Game.Tick);
        ClientMsg_Mine.SendMessage(b, false, 0, Avatars.LocalPlayerId, false, -1, Atomcraft.Game.Tick);
        game.Run("wait");
        Assert.NotEqual(Materials.GRANITE, Arena.Cell(a));
        Assert.NotEqual(Materials.GRANITE, Arena.Cell(b));
    }

    [Fact]
    public void TheTeledrillMinesAtTheCursor()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Teledrill");
        var target = home + new Vector2I(20, 6);
        game.Run(Arena.Aim(target), "hold LMB", "wait 2", "release LMB", "wait");
        // Only the cursor cell is mined; the granite 6 below home stays.
        Assert.NotEqual(Materials.GRANITE, Arena.Cell(target));
        Assert.Equal(Materials.GRANITE, Arena.Cell(home + new Vector2I(0, 6)));
    }

    [Fact]
    public void TheHammerBuildsACellALineAndARectangleFromItsMaterial()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Hammer");
        // 100 bits, so each build below can be counted in bits spent.
        Arena.HoldMaterial("Bits of Switch", 100);
        var switchOff = Arena.Id("Switch Off");
        game.Run("wait 2");

        var cell = home + new Vector2I(6, -4);
        game.Run(Arena.Aim(cell), "tap LMB", "wait");
        Assert.Equal(switchOff, Arena.Cell(cell));
        // One cell costs one bit: 100 - 1 = 99.
        Assert.Equal(99, Arena.Amount("Bits of Switch"));

        // Shift starts a line at the cursor; a click commits it to where the cursor went.
        game.Run(Arena.Aim(home + new Vector2I(-10, -8)), "hold Shift", "wait", Arena.Aim(home + new Vector2I(-4, -8)), "wait", "tap LMB", "release Shift", "wait 2");
        // The line covers x = -10 to -4, seven cells, so 99 - 7 = 92 bits remain.
        for (int x = -10; x <= -4; x++) Assert.Equal(switchOff, Arena.Cell(home + new Vector2I(x, -8)));
        Assert.Equal(92, Arena.Amount("Bits of Switch"));

        // One press moves the shape from line to unfilled square.
        game.Run("press CanvasLayer/UI/Gameplay/ToolStateHUD/HammerStateHUD/ButtonShape");
        Assert.Equal(HammerShape.UnfilledSquare, Atomcraft.Game.LocalPlayerSaveData.HammerShape);
        // Rectangle from (10,-12) to (14,-16): corner (10,-16) and side cell (14,-14) are built,
        // while centre (12,-14) stays empty.
        game.Run(Arena.Aim(home + new Vector2I(10, -12)), "hold Shift", "wait", Arena.Aim(home + new Vector2I(14, -16)), "wait", "tap LMB", "release Shift", "wait 2");
        Assert.Equal(switchOff, Arena.Cell(home + new Vector2I(10, -16)));
        Assert.Equal(switchOff, Arena.Cell(home + new Vector2I(14, -14)));
        Assert.Equal(Simulation.EMPTY, Arena.Cell(home + new Vector2I(12, -14)));

        // With none of its material left, the hammer leaves a cell it would build over as it is.
        var sand = home + new Vector2I(-12, 3);
        Arena.Fill(sand, sand, Arena.Id("Sand"));
        int bits = Arena.Amount("Bits of Switch");
        // All bits are removed before the direct build call, so the sand it would build over must
        // stay.
        Atomcraft.Game.LocalPlayerSnapshot.Remove(Arena.Id("Bits of Switch"), bits);
        Simulation.PlayerBuildSinglePixel(Simulation.CurrentState.Field, Atomcraft.Game.LocalPlayerSnapshot, 0, sand.X, sand.Y, Arena.Id("Bits of Switch"), switchOff);
        Assert.Equal(Arena.Id("Sand"), Arena.Cell(sand));
        Arena.HoldMaterial("Bits of Switch", bits);
        // Puts the bits back and cycles the shape until it is Line again, the state the line test
        // above starts from.
        while (Atomcraft.Game.LocalPlayerSaveData.HammerShape != HammerShape.Line)
            game.Run("press CanvasLayer/UI/Gameplay/ToolStateHUD/HammerStateHUD/ButtonShape");
    }

    [Fact]
    public void TheHammerBuildsRotatedAndTheMorphHammerChangesACell()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Hammer");
        Arena.HoldMaterial("Bits of Conveyor Left", 10);
        int rotations = HammerStateHUD.Rotations;
        game.Run("tap KB_Rotate");
        // Tapping rotate must change the count; the loop below then sets it to exactly 1.
        Assert.NotEqual(rotations, HammerStateHUD.Rotations);
        while (HammerStateHUD.Rotations != 1) game.Run("tap KB_Rotate");

        var cell = home + new Vector2I(6, -4);
        game.Run(Arena.Aim(cell), "tap LMB", "wait");
        // With one rotation the hammer builds the cell that Conveyor Left rotates right into.
        // Rotations are reset to 0 right after.
        Assert.Equal(Utils.ToMaterial(Arena.Id("Conveyor Left")).RotatesRightInto, Arena.Cell(cell));
        while (HammerStateHUD.Rotations != 0) game.Run("tap KB_Rotate");

        Arena.HoldTool("Morph Hammer");
        Arena.HoldMaterial("Bits of Button", 10);
        // The morph hammer turns the built conveyor into Button Off for one of its 10 bits.
        game.Run("wait", Arena.Aim(cell), "tap LMB", "wait");
        Assert.Equal(Arena.Id("Button Off"), Arena.Cell(cell));
        Assert.Equal(9, Arena.Amount("Bits of Button"));

        // With no build material left the rock is mined and picked up but not rebuilt: no success.
        var rock = home + new Vector2I(8, -4);
        Arena.Fill(rock, rock, Materials.GRANITE);
        Atomcraft.Game.LocalPlayerSnapshot.Remove(Arena.Id("Bits of Button"), 9);
        // With the last 9 bits removed, the direct replace call on granite must not report
        // Success.
        Assert.NotEqual(PlayerReplaceResultType.Success, Simulation.PlayerReplaceSingleCell(Simulation.CurrentState.Field, Atomcraft.Game.LocalPlayerSnapshot, 0, rock.X, rock.Y, Arena.Id("Bits of Button"), Arena.Id("Button Off")));
    }

    [Fact]
    public void TheCrowbarsTakeBuiltCellsBackAndLeaveRock()
    {
        var home = Arena.Prepare(game);
        var built = home + new Vector2I(6, -4);
        var rock = home + new Vector2I(8, -4);
        Arena.Fill(built, built, Arena.Id("Switch Off"));
        Arena.Fill(rock, rock, Materials.GRANITE);
        int bits = Arena.Amount("Bits of Switch");

        Arena.HoldTool("Crowbar");
        // The crowbar clears the built switch and returns one bit, but leaves the granite next to
        // it.
        game.Run(Arena.Aim(built), "tap LMB", "wait", Arena.Aim(rock), "tap LMB", "wait");
        Assert.Equal(Simulation.EMPTY, Arena.Cell(built));
        Assert.Equal(bits + 1, Arena.Amount("Bits of Switch"));
        Assert.Equal(Materials.GRANITE, Arena.Cell(rock));

        Arena.Fill(built, built, Arena.Id("Switch Off"));
        // The mega crowbar must clear a built cell as well.
        Arena.HoldTool("Mega Crowbar");
        game.Run(Arena.Aim(built), "tap LMB", "wait");
        Assert.Equal(Simulation.EMPTY, Arena.Cell(built));
    }

    [Fact]
    public void TheChiselCarvesOneCellTheBlenderMixesAndTheFirestarterLights()
    {
        var home = Arena.Prepare(game);
        Arena.HoldTool("Chisel");
        var cell = home + new Vector2I(3, 4);
        game.Run(Arena.Aim(cell), "tap LMB", "wait");
        // Only the aimed cell changes; both neighbours on its row stay granite.
        Assert.NotEqual(Materials.GRANITE, Arena.Cell(cell));
        Assert.Equal(Materials.GRANITE, Arena.Cell(cell + Vector2I.Right));
        Assert.Equal(Materials.GRANITE, Arena.Cell(cell + Vector2I.Left));

        // A box of sand over dirt: the blender shuffles the two within the box.
        var box = home + new Vector2I(14, 0);
        // A granite frame around box-(4,4) to box+(4,3), with 7 by 3 = 21 cells of sand (rows -3
        // to -1) above 21 cells of dirt (rows 0 to 2).
        Arena.Fill(box - new Vector2I(4, 4), box + new Vector2I(4, 3), Materials.GRANITE);
        Arena.Fill(box - new Vector2I(3, 3), box + new Vector2I(3, -1), Arena.Id("Sand"));
        Arena.Fill(box - new Vector2I(3, 0), box + new Vector2I(3, 2), Arena.Id("Dirt"));
        Arena.HoldTool("Blender Gun");
        Atomcraft.Game.LocalPlayerSaveData.BlenderBrushSize = 3;
        game.Run(Arena.Aim(box), "tap LMB");
        int sandBelow = 0, sand = 0;
        for (int x = -3; x <= 3; x++)
            for (int y = -3; y <= 2; y++)
                if (Arena.Cell(box + new Vector2I(x, y)) == Arena.Id("Sand")) { sand++; if (y >= 0) sandBelow++; }
        // The 42 cells from row -3 to 2 must still hold exactly 21 sand, with some of it now in
        // the dirt rows, while the frame corner stays granite.
        Assert.Equal(21, sand);
        Assert.True(sandBelow > 0, "sand mixed into the dirt");
        Assert.Equal(Materials.GRANITE, Arena.Cell(box - new Vector2I(4, 4)));

        // Wood in front of the avatar catches fire.
        Arena.Fill(home + new Vector2I(6, -4), home + new Vector2I(10, 3), Arena.Id("Wood"));
        Arena.HoldTool("Firestarter");
        game.Run(Arena.Aim(home + new Vector2I(20, 0)), "tap LMB");
        bool burning = false;
        for (int x = 6; x <= 10; x++)
            for (int y = -4; y <= 3; y++)
                burning |= Utils.IsOnFire(Arena.Cell(home + new Vector2I(x, y)));
        Assert.True(burning, "the wood burns");
        // Clears a wider area, x = 4 to 12 and y = -6 to 3, to take away the wood and anything
        // burning.
        Arena.Fill(home + new Vector2I(4, -6), home + new Vector2I(12, 3), Simulation.EMPTY);
    }

    [Fact]
    public void TheWrenchProgramsAFilterAndTheKeysProgramAndRotateTheHoveredCell()
    {
        var home = Arena.Prepare(game);
        var filter = home + new Vector2I(6, -4);
        var conveyor = home + new Vector2I(8, -4);
        Arena.Fill(filter, filter, Materials.MATCH_FILTER);
        Arena.Fill(conveyor, conveyor, Arena.Id("Conveyor Left"));
        Arena.HoldTool("Wrench");

        // A tap with the wrench on a match filter opens the material picker.
        game.Run(Arena.Aim(filter), "tap LMB");
        Assert.Equal(WindowId.SelectMaterialWindow, Gameplay.CurrentWindowId);
        game.Run("type CanvasLayer/UI/Gameplay/SelectMaterialWindow/SearchLineEdit Dirt");
        var results = game.Run("screen CanvasLayer/UI/Gameplay/SelectMaterialWindow/ScrollContainer/VBoxContainer");
        // The screen dump lists one child per line; the text before the colon on the first line
        // mentioning a button is the name pressed next.
        var first = results.Split('\n').First(line => line.Contains("Button")).Split(':')[0];
        game.Run($"press CanvasLayer/UI/Gameplay/SelectMaterialWindow/ScrollContainer/VBoxContainer/{first}",
            "press CanvasLayer/UI/Gameplay/SelectMaterialWindow/ButtonAccept");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
        // The filter cell counts as set once its id is a match-filter offset; the message carries
        // the id and the dump.
        Assert.True(BaseMaterial.IsMatchFilterOffset(Arena.Cell(filter)), $"the filter is set: {Arena.Cell(filter)} {first} {results}");

        Arena.HoldTool("Hand");
        // KB_Program on the hovered filter opens the same picker with the hand, and Escape closes
        // it.
        game.Run(Arena.Aim(filter), "tap KB_Program");
        Assert.Equal(WindowId.SelectMaterialWindow, Gameplay.CurrentWindowId);
        game.Run("tap Escape");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);

        var turned = Utils.ToMaterial(Arena.Id("Conveyor Left")).RotatesRightInto;
        game.Run(Arena.Aim(conveyor), "tap KB_Rotate");
        // Rotate turns the hovered conveyor into the material it rotates right into, and Shift
        // with rotate turns it back to Conveyor Left.
        Assert.Equal(turned, Arena.Cell(conveyor));
        game.Run("hold Shift", "tap KB_Rotate", "release Shift");
        Assert.Equal(Arena.Id("Conveyor Left"), Arena.Cell(conveyor));
    }

    [Fact]
    public void TheBeamsSpendChargeTheLaserHeatsTheFreezeRayCoolsAndTheElectrolyzerSplitsWater()
    {
        var home = Arena.Prepare(game);
        var save = Atomcraft.Game.LocalPlayerSaveData;
        var field = Simulation.CurrentState.Field;
        // A rock the beams hit and a like rock above it (out of the beams) to compare its heat with.
        var wall = home + new Vector2I(12, -4);
        var control = home + new Vector2I(12, -16);
        // Both 4 by 6 rocks become granite at heat 300, so any difference between them comes from
        // the beams.
        void Reset()
        {
            foreach (var rock in new[] { wall, control })
                for (int x = 0; x <= 3; x++)
                    for (int y = 0; y <= 5; y++)
                    {
                        field.Set(rock.X + x, rock.Y + y, Materials.GRANITE);
                        field.SetHeatmap(rock.X + x, rock.Y + y, 300);
                    }
        }
        int Heat(Vector2I rock) => Enumerable.Range(0, 4).SelectMany(x => Enumerable.Range(0, 6).Select(y => (int)field.GetHeatmap(rock.X + x, rock.Y + y))).Sum();
        // The sum of heat over the 24 hit cells minus the same sum over the control rock.
        int Warmer() => Heat(wall) - Heat(control);
        try
        {
            Reset();
            // Without ElectricCapacity the laser must leave the difference within 200 either way.
            save.UpgradeLevels.Remove("ElectricCapacity");
            Arena.HoldTool("Laser");
            game.Run(Arena.Aim(wall + new Vector2I(0, 2)), "hold LMB", "wait 5", "release LMB", "wait");
            Assert.InRange(Warmer(), -200, 200);

            save.UpgradeLevels["ElectricCapacity"] = 1;
            // Level 1 and 30 frames of charging; the charge is read to compare after firing.
            game.Run("wait 30");
            float charge = Simulation.ElectricityCurrentCharge;
            Reset();
            game.Run(Arena.Aim(wall + new Vector2I(0, 2)), "hold LMB", "wait 5", "release LMB", "wait");
            // Heated by more than 1000 in total, with less charge left than before.
            Assert.True(Warmer() > 1000, $"the laser heats the rock: {Warmer()}");
            Assert.True(Simulation.ElectricityCurrentCharge < charge, "and spends charge");

            Arena.HoldTool("Freeze Ray");
            // Another 30 frames to recharge before the freeze ray, which must cool by more than
            // 200.
            game.Run("wait 30");
            Reset();
            game.Run(Arena.Aim(wall + new Vector2I(0, 2)), "hold LMB", "wait 5", "release LMB", "wait");
            Assert.True(Warmer() < -200, $"the freeze ray cools the rock: {Warmer()}");

            // A cell the laser or the electrolyzer keeps on stops at the top of the heat scale instead of
            // wrapping round to a cold one.
            var hit = wall + new Vector2I(0, 2);
            // 100 below the top of the scale; a single laser hit must end exactly at
            // short.MaxValue.
            field.SetHeatmap(hit.X, hit.Y, short.MaxValue - 100);
            Simulation.ShootLaser(Avatars.LocalAvatar, field, hit.X - 4, hit.Y, hit.X, hit.Y, 1, Atomcraft.Game.Tick, false, 1);
            Assert.Equal(short.MaxValue, field.GetHeatmap(hit.X, hit.Y));
            // 5 below the top for the electrolyzer, which must also end at short.MaxValue.
            field.SetHeatmap(hit.X, hit.Y, short.MaxValue - 5);
            Simulation.ProcessElectrolysisAtPosition(Avatars.LocalAvatar, field, hit.X - 4, hit.Y, hit.X, hit.Y, false, Atomcraft.Game.Tick);
            Assert.Equal(short.MaxValue, field.GetHeatmap(hit.X, hit.Y));
            Reset();

            // The electrolyzer splits water it reaches into hydrogen and oxygen.
            var pool = home + new Vector2I(-12, 2);
            Arena.HoldTool("Electrolyzer");
            game.Run("wait 30");
            // A 13 by 3 pool from x = -18 to -6, rows 1 to 3.
            Arena.Fill(pool - new Vector2I(6, 1), pool + new Vector2I(6, 1), Arena.Id("Water"));
            game.Run(Arena.Aim(pool), "hold LMB", "wait 10", "release LMB", "wait");
            int gas = 0;
            // Gas is counted from x = -40 to 0 and y = -30 to 3, above and around the pool.
            for (int x = -40; x <= 0; x++)
                for (int y = -30; y <= 3; y++)
                    if (Arena.Cell(home + new Vector2I(x, y)) is var id && (id == Arena.Id("Hydrogen Gas") || id == Arena.Id("Oxygen Gas"))) gas++;
            Assert.True(gas > 0, "water splits into gases");
        }
        finally
        {
            // Removes the upgrade even when an assertion fails.
            save.UpgradeLevels.Remove("ElectricCapacity");
        }
    }

    [Fact]
    public void ARocketFliesAndBlowsAHoleAndAWaterBalloonSplashes()
    {
        var home = Arena.Prepare(game);
        var save = Atomcraft.Game.LocalPlayerSaveData;
        var wall = home + new Vector2I(30, -4);
        Arena.Fill(wall - new Vector2I(0, 6), wall + new Vector2I(6, 6), Materials.GRANITE);
        Arena.HoldTool("Rocket Launcher");

        // At level 0 a shot must leave the wall's granite.
        save.UpgradeLevels["Rocket"] = 0;
        game.Run(Arena.Aim(wall), "tap LMB", "wait 60");
        Assert.Equal(Materials.GRANITE, Arena.Cell(wall));

        save.UpgradeLevels["Rocket"] = 1;
        game.Run(Arena.Aim(wall), "tap LMB", "wait 90");
        // At level 1 the shot uses up the level, which reads 0 afterwards, and the wall cell is
        // gone.
        Assert.Equal(0, save.GetUpgradeLevel("Rocket"));
        Assert.True(Materials.GRANITE != Arena.Cell(wall), $"blown away: {Arena.Cell(wall)} {Avatars.LocalAvatar.TilePos} {home}");

        Arena.HoldTool("Water Balloon");
        Arena.HoldMaterial("Water", 500);
        // Thrown at the floor ahead, it bursts there.
        game.Run(Arena.Aim(home + new Vector2I(12, 4)), "hold LMB", "wait 10", "release LMB", "wait 60");
        int water = 0;
        for (int x = -40; x <= 40; x++)
            for (int y = -30; y <= 3; y++)
                if (Arena.Cell(home + new Vector2I(x, y)) == Arena.Id("Water")) water++;
        Assert.True(water > 0, "the balloon bursts into water");
        // Clears the water and debris region and drops the Rocket upgrade; unlike the beam test,
        // this is not in a finally.
        Arena.Fill(home + new Vector2I(-40, -30), home + new Vector2I(40, 3), Simulation.EMPTY);
        save.UpgradeLevels.Remove("Rocket");
    }

    [Fact]
    public void TheFarmersGloveCarriesAChickenThatItsSlotReleases()
    {
        var home = Arena.Prepare(game);
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        Arena.HoldTool("Chicken", slot: 6);
        var spot = home + new Vector2I(16, 0);
        game.Run(Arena.Aim(spot), "tap LMB");
        // Placing the chicken empties tool slot 6, and the nearest chicken must be within 4 tiles
        // of the aim.
        Assert.True(snapshot.ToolSlots[6].IsEmpty());
        var chicken = AllActors().Where(a => a.Type.Name == "Chicken").MinBy(a => (a.TilePos - spot).LengthSquared());
        Assert.InRange((chicken.TilePos - spot).Length(), 0, 4);

        Arena.HoldTool("Farmer's Glove");
        game.Run(Arena.Aim(chicken.TilePos), "tap LMB", "wait 2");
        // The glove frees the chicken node and a Chicken item turns up in the tool or equipment
        // slots.
        Assert.False(GodotObject.IsInstanceValid(chicken));
        Assert.Contains(snapshot.ToolSlots.Concat(snapshot.EquipmentSlots), slot => Data.ToolTypes.Get(slot.ToolTypeId)?.Name == "Chicken");
    }

    private static IEnumerable<Actor> AllActors()
    {
        // Yields each child before its descendants, recursing through the whole tree under the
        // node.
        IEnumerable<Node> All(Node n) => n.GetChildren().SelectMany(c => All(c).Prepend(c));
        return All(Atomcraft.Game.World).OfType<Actor>();
    }

    [Fact]
    public void FoodHealsDrinkMakesDrunkAndFullHealthRefusesFood()
    {
        Arena.Prepare(game);
        var avatar = Avatars.LocalAvatar;
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;

        Arena.HoldTool("Berries");
        avatar.SetHP(avatar.MaxHP, CauseOfHealthChange.None);
        game.Run("tap LMB");
        // At full health the tap does not eat: the berries stay in slot 7.
        Assert.Equal("Berries", Data.ToolTypes.Get(snapshot.ToolSlots[7].ToolTypeId)?.Name);

        // Fall damage of half MaxHP, after which eating must restore full HP and empty the slot.
        avatar.OnDamaged(new DamageEvent(CauseOfHealthChange.Fall, avatar.MaxHP / 2));
        Assert.True(avatar.HP < avatar.MaxHP);
        game.Run("tap LMB", "wait");
        Assert.Equal(avatar.MaxHP, avatar.HP);
        Assert.True(snapshot.ToolSlots[7].IsEmpty());

        Arena.HoldTool("Beer");
        game.Run("tap LMB", "wait");
        // Drinking beer adds drunkenness and uses up the beer.
        Assert.True(avatar.StatusEffectState.HasEffect(StatusEffectEnum.Drunkenness));
        Assert.True(snapshot.ToolSlots[7].IsEmpty());
    }

    [Fact]
    public void ACloudSeedStartsItsStormTheDiscTurnsTheDayAndAHatIsWorn()
    {
        Arena.Prepare(game);
        var avatar = Avatars.LocalAvatar;
        Simulation.StartSunny();
        Arena.HoldTool("Cloud Seed (Rain)");
        game.Run("tap LMB");
        // From sunny weather, the rain seed starts a rainstorm and is used up; sunny weather is
        // then restored.
        Assert.Equal(WeatherState.Rainstorm, Weather.CurrentWeatherState);
        Assert.True(Atomcraft.Game.LocalPlayerSnapshot.ToolSlots[7].IsEmpty());
        Simulation.StartSunny();

        bool day = Simulation.IsDayTime;
        Arena.HoldTool("Sun/Moon Disc");
        game.Run("tap LMB");
        // Each use flips day and night, so two uses return to the starting state.
        Assert.NotEqual(day, Simulation.IsDayTime);
        game.Run("tap LMB");
        Assert.Equal(day, Simulation.IsDayTime);

        // Putting a hat in the head slot (as the toolbox does) wears it on the avatar.
        var head = new ToolboxSlotId { SlotType = ToolboxSlotType.Gear, SlotIndex = 0 };
        // Setting the Crown in the head slot must show the hat sprite with the crown's frames two
        // frames later; -1 empties the slot afterwards.
        Atomcraft.Game.LocalPlayerSnapshot.SetContents(head, Data.ToolTypes.GetIDFromName("Crown"));
        game.Run("wait 2");
        var hat = avatar.GetNode<AnimatedSprite2D>("Neck/Head_Human/Hat");
        Assert.True(hat.Visible);
        Assert.Same(Data.HatTypes.Get("Crown").SpriteFrames, hat.SpriteFrames);
        Atomcraft.Game.LocalPlayerSnapshot.SetContents(head, -1);
    }

    [Fact]
    public void TheHandFlipsASwitchAndTheHoveredCellIsCopiedIntoTheSlot()
    {
        var home = Arena.Prepare(game);
        var lever = home + new Vector2I(4, -2);
        Arena.Fill(lever, lever, Arena.Id("Switch Off"));
        Arena.HoldTool("Hand");
        game.Run(Arena.Aim(lever), "tap LMB", "wait");
        // A tap with the hand flips Switch Off to Switch On.
        Assert.Equal(Arena.Id("Switch On"), Arena.Cell(lever));

        // Sand is selected first so that copying a switch shows a change of selection.
        Arena.HoldMaterial("Sand", 1);
        game.Run(Arena.Aim(lever), "tap Copy Hovered Pixel");
        // Copying a switch selects its bits, the material a switch is built from; copying sand
        // selects sand itself.
        Assert.Equal(Arena.Id("Bits of Switch"), Atomcraft.Game.Inventory.CurrentMaterialTypeId);
        var sand = home + new Vector2I(6, 3);
        Arena.Fill(sand, sand, Arena.Id("Sand"));
        game.Run(Arena.Aim(sand), "tap Copy Hovered Pixel");
        Assert.Equal(Arena.Id("Sand"), Atomcraft.Game.Inventory.CurrentMaterialTypeId);
    }

    [Fact]
    public void ABlueprintCapturesARegionAndBuildsItForItsCost()
    {
        var home = Arena.Prepare(game);
        var switchOff = Arena.Id("Switch Off");
        // Three switches in a row, x = 6 to 8, so the capture should be 3 by 1.
        Arena.Fill(home + new Vector2I(6, -2), home + new Vector2I(8, -2), switchOff);
        Arena.HoldTool("Blueprint");
        // Clears the slot so that GetCurrentBlueprint reflects only the capture below.
        Atomcraft.Game.Inventory.ClearCurrentBlueprintSlot();
        Arena.HoldMaterial("Bits of Switch", 2);

        game.Run(Arena.Aim(home + new Vector2I(6, -2)), "hold LMB", "wait", Arena.Aim(home + new Vector2I(8, -2)), "wait", "release LMB", "wait");
        var blueprint = Atomcraft.Game.Inventory.GetCurrentBlueprint();
        Assert.Equal((3, 1), (blueprint?.Width, blueprint?.Height));

        // Placed ending at the cursor. Two bits of switch do not pay for three switches.
        var place = home + new Vector2I(-6, -6);
        game.Run("wait", Arena.Aim(place), "tap LMB", "wait");
        // Three switches cost three bits; with only 2 held nothing is built and both bits remain.
        Assert.Equal(Simulation.EMPTY, Arena.Cell(place - new Vector2I(1, 1)));
        Assert.Equal(2, Arena.Amount("Bits of Switch"));

        Arena.HoldMaterial("Bits of Switch", 5);
        game.Run(Arena.Aim(place), "tap LMB", "wait");
        // With 5 bits the blueprint builds from place-(3,1) to place-(1,1) and spends 3, leaving
        // 2.
        Assert.Equal(switchOff, Arena.Cell(place - new Vector2I(3, 1)));
        Assert.Equal(switchOff, Arena.Cell(place - new Vector2I(1, 1)));
        Assert.Equal(2, Arena.Amount("Bits of Switch"));

        // Free mode builds without spending, so the count stays at 2; it is switched off again
        // right after.
        Cheats.FreeMode = true;
        var free = home + new Vector2I(-6, -10);
        game.Run(Arena.Aim(free), "tap LMB", "wait");
        Cheats.FreeMode = false;
        Assert.Equal(switchOff, Arena.Cell(free - new Vector2I(2, 1)));
        Assert.Equal(2, Arena.Amount("Bits of Switch"));

        // The right button clears the current blueprint.
        game.Run("hold RMB", "wait", "release RMB");
        Assert.Null(Atomcraft.Game.Inventory.GetCurrentBlueprint());
    }
}
