/*
 * These tests run the live game session shared through GameFixture. Each test writes cells and
 * heat straight into the current simulation field near the avatar. It then advances frames with
 * SimWorld.Hold, which moves the avatar back to a fixed anchor before every "wait", and reads back
 * materials, heatmap values, simulation globals, weather state and HUD text printed by "screen".
 * SimWorld.Start has to come first, since it opens the session, closes the editor and gives the
 * tile origin the test offsets from. The world is shared, so several tests undo their console
 * toggles, clock changes and heat once they finish.
 */
using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The simulated world: cells set in an empty part of the field near the avatar, then
/// frames run through Server.Process and Simulation.Process as the host runs them.
/// </summary>
[Collection("Game")]
public class WorldSimulationTests(GameFixture game)
{
    /// <summary>
    /// Evaluated on each access, so a test always reaches the field that Simulation.CurrentState
    /// holds at that moment rather than one captured earlier.
    /// </summary>
    private SimField Field => Simulation.CurrentState.Field;

    [Fact]
    public void SolidsFallAndPileLiquidsSpreadGasesRiseAndOnlyActiveChunksStep()
    {
        // The offset is in tiles from the avatar's tile, which Start pins at the spaceship's home.
        // The box interior runs from local x 1 to 58 and y 1 to 68, and its floor is row 69.
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        SimWorld.Box(Field, at, 60, 70);
        for (int i = 0; i < 12; i++)
        {
            // Two columns of twelve cells, from local row 10 to 21: sand at x 15 and water at x
            // 40.
            Field.Set(at.X + 15, at.Y + 10 + i, Materials.SAND);
            Field.Set(at.X + 40, at.Y + 10 + i, Materials.WATER);
        }
        // Three hydrogen cells start just above the floor at row 66, so passing the later check
        // means rising about sixty rows.
        for (int i = 0; i < 3; i++) Field.Set(at.X + 28 + i, at.Y + 66, Materials.HYDROGEN_GAS);
        // A grain far outside every simulated window, with air below it
        var far = at + new Vector2I(1200, 0);
        // The empty cell below the grain means it would fall if its chunk were stepped. The grain
        // staying put therefore shows that chunks outside the simulated window do not run.
        Field.Set(far.X, far.Y, Materials.SAND);
        Field.Set(far.X, far.Y + 1, Materials.EMPTY);

        // The 110 frames must be enough for the twelve-row columns to settle and for the hydrogen
        // to cross the box.
        SimWorld.Hold(game, 110);

        // Find returns positions relative to the box origin, so the bounds below are box-local
        // rows. Y >= 60 puts every grain within the nine interior rows above the floor.
        var sand = SimWorld.Find(Field, at, 60, 70, Materials.SAND);
        Assert.Equal(12, sand.Count);
        Assert.All(sand, p => Assert.True(p.Y >= 60, $"sand still falling at {p}"));
        // A standing column of twelve grains would span twelve rows. A spread under eight rows
        // shows the grains slid sideways as they landed.
        Assert.True(sand.Max(p => p.Y) - sand.Min(p => p.Y) < 8, "the sand stands as a column instead of a pile");
        var water = SimWorld.Find(Field, at, 60, 70, Materials.WATER);
        Assert.Equal(12, water.Count);
        // Rows 66 to 68 are the three interior rows above the floor. Twelve water cells lying
        // there means they flowed out rather than stacking.
        Assert.All(water, p => Assert.True(p.Y >= 66, $"water not spread over the floor at {p}"));
        var gas = SimWorld.Find(Field, at, 60, 70, Materials.HYDROGEN_GAS);
        Assert.Equal(3, gas.Count);
        // Row 0 is the granite ceiling, so rows 1 to 3 are the top of the interior.
        Assert.All(gas, p => Assert.True(p.Y <= 3, $"hydrogen not risen to the ceiling at {p}"));
        Assert.Equal(Materials.SAND, Field.Get(far.X, far.Y));

        // A gas cell in a granite block, dirt to its right: its one way out is the cell up and to the right
        var block = at + new Vector2I(-8, 10);
        // The pocket is rebuilt for each of four tick values, so the single escape has to be found
        // whatever tick StepGas is given.
        for (int tick = 0; tick < 4; tick++)
        {
            // The 4x4 block lies at local x -8 to -5, left of the box wall, so it does not touch
            // the box.
            for (int x = 0; x < 4; x++) for (int y = 0; y < 4; y++) Field.Set(block.X + x, block.Y + y, Materials.GRANITE);
            Field.Set(block.X + 1, block.Y + 2, Materials.HYDROGEN_GAS);
            Field.Set(block.X + 2, block.Y + 2, Materials.DIRT);
            // Straight up from the gas, at (1,1), is granite and right is dirt, so the emptied
            // up-right cell is the only free neighbour.
            Field.Set(block.X + 2, block.Y + 1, Materials.EMPTY);
            // The call must report true and the gas must then sit in the emptied cell. This proves
            // one direct step moves it diagonally.
            Assert.True(Utils.ToMaterial(Materials.HYDROGEN_GAS).StepGas(block.X + 1, block.Y + 2, Field, tick));
            Assert.Equal(Materials.HYDROGEN_GAS, Field.Get(block.X + 2, block.Y + 1));
        }
    }

    [Fact]
    public void AReactionTakesItsFullInputsAroundTheCellAndNeedsItsTemperature()
    {
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        short h2 = Materials.HYDROGEN_GAS, o2 = Materials.OXYGEN_GAS;
        // Hydrogen combustion is 2 H2 + O2 -> 2 steam above 843 K; each mix sits in a closed pocket
        var hot2 = SimWorld.Pocket(Field, at + new Vector2I(10, 20), 900, h2, h2, o2);
        // Only one hydrogen sits beside the oxygen, so the reaction's full inputs are not there
        // and this pocket must stay as placed.
        var hot1 = SimWorld.Pocket(Field, at + new Vector2I(20, 20), 900, h2, o2);
        // This has the same full mix as the first pocket but is held at heatmap value 300.
        var cold2 = SimWorld.Pocket(Field, at + new Vector2I(30, 20), 300, h2, h2, o2);

        // The steam's heat is read in the frame it forms, before conduction shares it with the walls
        short steamHeat = 0;
        // Frames run one at a time so the steam's heat can be caught before conduction spreads it.
        for (int i = 0; i < 6; i++)
        {
            SimWorld.Hold(game, 1);
            if (steamHeat == 0 && hot2.Any(p => Field.Get(p) == Materials.STEAM)) steamHeat = Field.GetHeatmap(hot2.Find(p => Field.Get(p) == Materials.STEAM));
        }

        // Comparing sorted ids ignores which pocket cell each product landed in. Three inputs
        // leave two steam cells and one empty cell.
        Assert.Equal(new short[] { Materials.EMPTY, Materials.STEAM, Materials.STEAM }, SimWorld.Sorted(Field, hot2));
        Assert.True(steamHeat > 1000, "the steam did not take the reaction's heat");
        // The expected ids are sorted the same way Sorted sorts, so the incomplete mix must be
        // unchanged.
        Assert.Equal(new short[] { h2, o2 }.OrderBy(x => x), SimWorld.Sorted(Field, hot1));
        Assert.Equal(new short[] { h2, h2, o2 }.OrderBy(x => x), SimWorld.Sorted(Field, cold2));
    }

    [Fact]
    public void AConveyorCarriesAGrainAlongItsTop()
    {
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        // Clears a 40x10 strip starting forty rows below the origin. The belt and grain lie inside
        // it.
        SimWorld.Clear(Field, at + new Vector2I(0, 40), 40, 10);
        short conveyor = Materials.GetBaseMaterialId("Conveyor Right");
        // Thirty conveyor cells on local row 48, running from x 0 to 29.
        for (int x = 0; x < 30; x++) Field.Set(at.X + x, at.Y + 48, conveyor);
        // The grain starts directly on top of the belt, one cell from its left end.
        Field.Set(at.X + 1, at.Y + 47, Materials.SAND);

        SimWorld.Hold(game, 12);

        // Single requires that exactly one sand cell exists in the strip. Its position is
        // strip-local, so row 7 is absolute row 47.
        var grain = SimWorld.Find(Field, at + new Vector2I(0, 40), 40, 10, Materials.SAND).Single();
        // Row 7 is the row just above the belt, so the grain is still riding on top of it.
        Assert.Equal(7, grain.Y);
        // Starting at x 1, the grain must have moved at least seven tiles in the twelve frames.
        Assert.True(grain.X >= 8, $"the grain moved only to x {grain.X}");
    }

    [Fact]
    public void EveryMaterialCarriesTheIdItIsRegisteredUnder()
    {
        game.EnsureSession();
        // Each registered material's stored id is compared with the id that a lookup by its name
        // returns. Each mismatch is listed with its name and id, so a failure shows which ones
        // disagree.
        var wrong = Materials.BaseMaterialsDict
            .Where(m => m.MaterialTypeId != Materials.GetBaseMaterialId(m.Name))
            .Select(m => $"{m.Name} {m.MaterialTypeId}").ToList();
        Assert.Empty(wrong);
    }

    [Fact]
    public void SolarPanelsChargeTheGridByDayAndAnElectrodeRunsOnIt()
    {
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        SimWorld.Clear(Field, at, 40, 20);
        short panel = Materials.GetBaseMaterialId("Solar Panel");
        short electrodeOn = Materials.GetBaseMaterialId("Electrode On");
        short electrodeOff = Materials.GetBaseMaterialId("Electrode Off");
        // Ten panels in a row on local row 10. The electrode is added later at x 20 on the same
        // row.
        for (int x = 0; x < 10; x++) Field.Set(at.X + x, at.Y + 10, panel);
        SimWorld.Hold(game, 1);
        Field.Set(at.X + 20, at.Y + 10, electrodeOn);

        SimWorld.Hold(game, 20);

        // The grid input must be 0.5 to three decimal places, and the HUD label must print the
        // same value with two decimals.
        Assert.Equal(0.5f, Simulation.PowerGridInputThisFrame, 3);
        Assert.Equal(electrodeOn, Field.Get(at.X + 20, at.Y + 10));
        Assert.Contains("Gameplay/PowerGridHUD/LabelAmountIn: 0.50", game.Run("screen CanvasLayer/UI"));

        // At night the panels give nothing and the electrode switches itself off
        Simulation.SetTimeToSunset();
        SimWorld.Hold(game, 3);
        Assert.Equal(0f, Simulation.PowerGridInputThisFrame);
        Assert.Equal(electrodeOff, Field.Get(at.X + 20, at.Y + 10));

        // The energy cheat runs it without any power
        SimWorld.Console(game, "energy");
        Field.Set(at.X + 20, at.Y + 10, electrodeOn);
        SimWorld.Hold(game, 3);
        Assert.Equal(electrodeOn, Field.Get(at.X + 20, at.Y + 10));
        SimWorld.Console(game, "energy");
        // Sunrise is restored and the area cleared, so later tests start in daylight on empty
        // ground.
        Simulation.SetTimeToSunrise();
        SimWorld.Clear(Field, at, 40, 20);
    }

    [Fact]
    public void AWireCarriesASwitchsSignalToALamp()
    {
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        SimWorld.Clear(Field, at, 40, 20);
        short lampOff = Materials.GetBaseMaterialId("Lightbulb (Off)");
        short lampOn = Materials.GetBaseMaterialId("Lightbulb");
        // Switch at x 5, eight wire cells from x 6 to 13, then the lamp at x 14, all on one row.
        Field.Set(at.X + 5, at.Y + 10, Materials.SWITCH_ON);
        for (int x = 6; x < 14; x++) Field.Set(at.X + x, at.Y + 10, Materials.COPPER_WIRE_OFF);
        Field.Set(at.X + 14, at.Y + 10, lampOff);

        // The twelve frames must carry the signal along the eight wire cells to the lamp.
        SimWorld.Hold(game, 12);
        Assert.Equal(lampOn, Field.Get(at.X + 14, at.Y + 10));

        Field.Set(at.X + 5, at.Y + 10, Materials.SWITCH_OFF);
        SimWorld.Hold(game, 20);
        Assert.Equal(lampOff, Field.Get(at.X + 14, at.Y + 10));
        // A middle wire cell must also have returned to the off material once the switch is off.
        Assert.Equal(Materials.COPPER_WIRE_OFF, Field.Get(at.X + 10, at.Y + 10));
        SimWorld.Clear(Field, at, 40, 20);
    }

    [Fact]
    public void HeatFlowsFromHotCellsHeatingElementsHoldTheirHeatAndWoodCatchesFire()
    {
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        SimWorld.Clear(Field, at, 40, 20);
        // A granite cell at heat 2000 with a granite neighbour to its right to receive heat.
        var hot = at + new Vector2I(5, 10);
        Field.Set(hot, Materials.GRANITE);
        Field.Set(hot + Vector2I.Right, Materials.GRANITE);
        Field.SetHeatmap(hot, 2000);
        short element = Materials.HEATING_ELEMENT_1000;
        var heater = at + new Vector2I(20, 10);
        Field.Set(heater, element);
        // Granite beside the element shows whether it passes on heat while keeping its own.
        Field.Set(heater + Vector2I.Right, Materials.GRANITE);
        short wood = Materials.GetBaseMaterialId("Wood");
        var log = at + new Vector2I(30, 10);
        Field.Set(log, wood);
        // Three granite cells under the log give it support.
        for (int x = -1; x <= 1; x++) Field.Set(log + new Vector2I(x, 1), Materials.GRANITE);
        Field.SetHeatmap(log, 1500);
        // Ambient heat is looked up by row, so it is read at the hot cell's row for the
        // comparisons below.
        short ambient = Utils.GetAmbientTemperatureHeatmapValue(hot.Y);
        // A cell that shares its heat with all eight neighbours loses what they gain
        var block = at + new Vector2I(10, 2);
        for (int x = 0; x < 3; x++) for (int y = 0; y < 3; y++) Field.Set(block + new Vector2I(x, y), Materials.GRANITE);
        Field.SetHeatmap(block + Vector2I.One, 2000);
        // Sums the nine block cells, with i % 3 as the column and i / 3 as the row. Each value is
        // cast to int so the sum of shorts cannot overflow.
        int BlockHeat() => Enumerable.Range(0, 9).Sum(i => (int)Field.GetHeatmap(block + new Vector2I(i % 3, i / 3)));
        int blockHeat = BlockHeat();
        // A single direct call on the centre cell, whose eight neighbours all lie in the block, so
        // any heat it gives away must stay in the sum.
        Heat.Conductance(block.X + 1, block.Y + 1, 0, Field);
        Assert.Equal(blockHeat, BlockHeat());

        // The cleanup sits in finally, so a failed assertion still leaves the area empty and at
        // ambient for later tests.
        try
        {
            bool burned = false;
            // Runs up to ten frames and stops at the first frame in which the log's cell is a
            // burning material.
            for (int i = 0; i < 10 && !burned; i++)
            {
                SimWorld.Hold(game, 1);
                burned = Materials.IsBurningMaterial(Field.Get(log));
            }
            Assert.True(burned, "the hot wood did not catch fire");
            // Air drifts back to ambient quickly, so its warmest moment counts.
            short airHeat = short.MinValue;
            for (int i = 0; i < 30; i++)
            {
                SimWorld.Hold(game, 1);
                airHeat = Math.Max(airHeat, Field.GetHeatmap(hot + Vector2I.Up));
            }

            Assert.True(Field.GetHeatmap(hot) < 2000, "the hot cell kept all its heat");
            Assert.True(Field.GetHeatmap(hot + Vector2I.Right) > ambient + 5, "no heat reached the granite beside it");
            Assert.True(airHeat > ambient + 5, "no heat reached the air above it");
            // The element must stay above 950 while passing heat to the granite beside it.
            Assert.True(Field.GetHeatmap(heater) > 950, "the heating element cooled down");
            Assert.True(Field.GetHeatmap(heater + Vector2I.Right) > ambient + 5, "the heating element heated nothing");
        }
        finally
        {
            // Clears beyond the placed cells, ten tiles on each side, to reset heat that spread
            // into the surroundings.
            SimWorld.Clear(Field, at - new Vector2I(10, 10), 60, 40);
        }
    }

    [Fact]
    public void TheReturnRateCommandSetsHowFastHotAirCoolsBackToAmbient()
    {
        var at = SimWorld.Start(game, new Vector2I(60, -85));
        SimWorld.Clear(Field, at, 20, 20);
        // A 10x10 patch of air at heat 800, centred on local (10,10).
        for (int x = 5; x < 15; x++) for (int y = 5; y < 15; y++) Field.SetHeatmap(at.X + x, at.Y + y, 800);
        short ambient = Utils.GetAmbientTemperatureHeatmapValue(at.Y + 10);

        // The high rate applies for 60 frames, then the command sets 12 so later tests run with
        // that rate.
        SimWorld.Console(game, "heat_return_rate 1000");
        SimWorld.Hold(game, 60);
        SimWorld.Console(game, "heat_return_rate 12");

        // The patch centre must be back within 20 of the ambient value for its row.
        Assert.True(Field.GetHeatmap(at.X + 10, at.Y + 10) < ambient + 20, $"the hot air is still at {Field.GetHeatmap(at.X + 10, at.Y + 10)}");
    }

    [Fact]
    public void HotAirHurtsTheAvatarUnlessGodModeIsOn()
    {
        // With a zero offset, the returned tile is the avatar's own tile.
        var at = SimWorld.Start(game, new Vector2I(0, 0));
        var avatar = Avatars.LocalAvatar;
        avatar.SetHP(avatar.MaxHP);

        // God mode is toggled on for the first heat run and toggled off again after it.
        SimWorld.Console(game, "god");
        // Keeps the 7x7 air around the avatar at 600 for 20 frames, then resets the nearby heat to
        // ambient.
        SimWorld.Heat(game, Field, avatar, 600, 20);
        Assert.Equal(avatar.MaxHP, avatar.HP);
        SimWorld.Console(game, "god");

        SimWorld.Heat(game, Field, avatar, 600, 20);
        Assert.True(avatar.HP < avatar.MaxHP, "the hot air did no damage");
        // Full HP is restored so later tests start undamaged.
        avatar.SetHP(avatar.MaxHP);
    }

    [Fact]
    public void RadioactiveCellsDecayAndHurtTheAvatarUnlessItWearsTheRadSuit()
    {
        var at = SimWorld.Start(game, new Vector2I(0, 0));
        var avatar = Avatars.LocalAvatar;
        avatar.SetHP(avatar.MaxHP);
        // The block lies 8 tiles right of and 20 above the avatar's tile: a 20x20 granite shell
        // with an 18x18 oganesson core.
        var block = at + new Vector2I(8, -20);
        short oganesson = Materials.GetBaseMaterialId("Oganesson");
        short livermorium = Materials.GetBaseMaterialId("Livermorium");
        // Clears one tile beyond the shell on every side.
        SimWorld.Clear(Field, block - Vector2I.One, 22, 22);
        for (int x = 0; x < 20; x++) for (int y = 0; y < 20; y++) Field.Set(block.X + x, block.Y + y, Materials.GRANITE);
        for (int x = 1; x < 19; x++) for (int y = 1; y < 19; y++) Field.Set(block.X + x, block.Y + y, oganesson);

        SimWorld.Hold(game, 30);

        var decayed = SimWorld.Find(Field, block, 20, 20, livermorium);
        Assert.NotEmpty(decayed);
        // Decay must be partial: after 30 frames more oganesson remains than livermorium has
        // formed.
        Assert.True(SimWorld.Find(Field, block, 20, 20, oganesson).Count > decayed.Count);
        Assert.True(Simulation.GetRadiationStateAtPosition(avatar.TilePos).GetTotalREMS() > 0);
        Assert.True(avatar.HP < avatar.MaxHP, "the radiation did no damage");

        avatar.SetHP(avatar.MaxHP);
        avatar.SetWearingRadSuit(true);
        // The suit and the upgrade are set together for the protected run and both undone
        // afterwards.
        Atomcraft.Game.LocalPlayerSaveData.UpgradeLevels["RadiationResist"] = 1;
        SimWorld.Hold(game, 40);
        avatar.SetWearingRadSuit(false);
        Atomcraft.Game.LocalPlayerSaveData.UpgradeLevels.Remove("RadiationResist");
        SimWorld.Clear(Field, block - Vector2I.One, 22, 22);
        // A chunk's radiation is counted only while the chunk is active: count the emptied ones again,
        // or their radiation would keep hitting the avatar in the next tests.
        for (int x = -64; x <= 64; x += 32) for (int y = -64; y <= 64; y += 32)
            Simulation.SetRadiationStateForChunkOrigin(Utils.GetChunkOrigin(block + new Vector2I(x, y)), new RadiationState(0, 0, 0, 0, 0));
        // HP was reset to full before the 40 protected frames, so it must still be full after
        // them.
        Assert.Equal(avatar.MaxHP, avatar.HP);
    }

    [Fact]
    public void RainAndSnowFallFromTheTopOfTheWindowUntilTheTimerEndsThem()
    {
        SimWorld.Start(game, new Vector2I(0, 0));
        // The window is found from the avatar's tile. Its top 40 rows are cleared so any water or
        // snow found there has fallen during the test.
        var window = Utils.GetWindowRect(Avatars.LocalAvatar.TilePos);
        SimWorld.Clear(Field, window.min, window.width, 40);

        SimWorld.Console(game, "rain");
        SimWorld.Hold(game, 30);
        Assert.Equal(WeatherState.Rainstorm, Weather.CurrentWeatherState);
        // More than three water cells must appear in the cleared rows.
        Assert.True(SimWorld.Find(Field, window.min, window.width, 40, Materials.WATER).Count > 3, "no rain fell");

        // A snowstorm cools the air by 30 K, so the snow stops melting as it falls
        short ambient = Utils.GetAmbientTemperatureHeatmapValue(window.min.Y);
        SimWorld.Console(game, "snow");
        Assert.Equal(ambient - 30, Utils.GetAmbientTemperatureHeatmapValue(window.min.Y));
        SimWorld.Hold(game, 90);
        // A sample cell ten tiles in from the left and five rows below the window's top must end
        // more than 20 below the pre-storm ambient.
        Assert.True(Field.GetHeatmap(window.min + new Vector2I(10, 5)) < ambient - 20, "the air did not cool in the snowstorm");
        Assert.True(SimWorld.Find(Field, window.min, window.width, window.height, Materials.SNOW_FALLING).Count > 3, "no snow fell");

        // The timer ends the storm, and the next one follows a sunny spell
        Weather.TimeUntilNextWeatherChange = 0;
        // With the timer at zero, the next frame changes the weather.
        SimWorld.Hold(game, 1);
        Assert.Equal(WeatherState.Sunny, Weather.CurrentWeatherState);
        // The sunny spell's timer must start at 3599 or more.
        Assert.True(Weather.TimeUntilNextWeatherChange >= 3600 - 1);
        Weather.TimeUntilNextWeatherChange = 0;
        SimWorld.Hold(game, 1);
        Assert.Contains(Weather.CurrentWeatherState, new[] { WeatherState.Rainstorm, WeatherState.Snowstorm });
        // The storm that follows gets a timer between 89 and 180.
        Assert.True(Weather.TimeUntilNextWeatherChange is >= 89 and <= 180);
        // "sunny" ends the storm. The cleared rows and the window's cooled air are then reset to
        // ambient.
        SimWorld.Console(game, "sunny");
        SimWorld.Clear(Field, window.min, window.width, 40);
        for (int x = window.min.X; x < window.max.X; x++)
            for (int y = window.min.Y; y < window.max.Y; y++) Field.SetHeatmapToAmbientValue(x, y);
    }

    [Fact]
    public void NightAndDayCommandsSetTheClockThatTheFramesAdvance()
    {
        SimWorld.Start(game, new Vector2I(0, 0));

        SimWorld.Console(game, "night");
        // The night command takes effect at once, without waiting for a frame.
        Assert.False(Simulation.IsDayTime);
        SimWorld.Hold(game, 60);
        // The 60 frames must move the clock forward past SUNSET + 1, so frames advance the clock.
        Assert.True(Simulation.TimeOfDay > Simulation.SUNSET + 1);
        // The HUD must show a time between 10:00 and 10:09 PM.
        Assert.Matches(@"TimeOfDayHUD/Label: 10:0\d PM", game.Run("screen CanvasLayer/UI/Gameplay"));

        SimWorld.Console(game, "day");
        Assert.True(Simulation.IsDayTime);
        // The day command sets the clock so the HUD reads 6:00 AM at once.
        Assert.Contains("TimeOfDayHUD/Label: 6:00 AM", game.Run("screen CanvasLayer/UI/Gameplay"));
    }

    [Fact]
    public void TheSkyKeepsItsBandWhereNoBandOfThePlanetMatches()
    {
        SimWorld.Start(game, Vector2I.Zero);
        // The camera position is saved so finally can put it back.
        var camera = Client.FollowCam.GlobalPosition;
        Assert.True(PlanetTypes.GetByBaseName("wacky", out var wacky));
        try
        {
            // Wacky World's one band covers y 0 to 600, so below it no band matches
            Client.FollowCam.GlobalPosition = new Vector2(camera.X, 1000);
            // The camera is moved to y 1000, which lies below the band, before the background is
            // loaded and processed for one 1/60 frame.
            Client.Background.Load(wacky);
            Client.Background.Process(1f / 60);
            // No band matches at y 1000, so the index has to remain at band 0.
            Assert.Equal(0, Client.Background.CurrentStrataIndex);
        }
        finally
        {
            Client.FollowCam.GlobalPosition = camera;
            // The world's own planet background is reloaded and snapped to the camera's height.
            PlanetTypes.GetByBaseName(Atomcraft.Game.SaveData_World.PlanetTypeBaseName, out var home);
            Client.Background.Load(home);
            Client.Background.InstantUpdate(camera.Y);
        }
    }

    [Fact]
    public void TheWorldIsSavedAtSunriseOnlyWithAutosaveAtDawn()
    {
        SimWorld.Start(game, new Vector2I(0, 0));
        // The save file is found under the fixture's user directory, in the world's own folder.
        var worldFile = Path.Combine(game.UserDir, "Worlds", "Testworld", "Testworld.world");

        Atomcraft.Game.DeviceSettings.AutosaveAtDawn = false;
        var before = File.GetLastWriteTimeUtc(worldFile);
        // The clock is set just before sunrise so the following frames cross it.
        Simulation.TimeOfDay = Simulation.SUNRISE - 0.2f;
        SimWorld.Hold(game, 20);
        Assert.True(Simulation.IsDayTime);
        // The file's write time must not change while autosave is off.
        Assert.Equal(before, File.GetLastWriteTimeUtc(worldFile));

        Atomcraft.Game.DeviceSettings.AutosaveAtDawn = true;
        Simulation.TimeOfDay = Simulation.SUNRISE - 0.2f;
        SimWorld.Hold(game, 2);
        // Two frames after the clock is reset with autosave on, the about-to-save notice must be
        // showing.
        Assert.Contains("SavingGameMessage/Label: NOTE_ABOUT_TO_SAVE_GAME", game.Run("screen CanvasLayer/UI/Gameplay"));
        SimWorld.Hold(game, 18);
        // After 18 more frames the file must have been written.
        Assert.True(File.GetLastWriteTimeUtc(worldFile) > before, "the world was not saved at sunrise");
        Assert.Contains("SavingGameMessage/Label: NOTE_SAVED_GAME", game.Run("screen CanvasLayer/UI/Gameplay"));
    }
}

/// <summary>
/// Setting up a part of the world for a test: the avatar held still at the spaceship's home (in the
/// air above the ground), cells cleared, and the console.
/// </summary>
internal static class SimWorld
{
    /// <summary>Where the avatar is held, in global units; Start sets it to the spaceship's home.</summary>
    public static Vector2 Anchor;
    /// <summary>
    /// Filled only on the first call to Start through ??=, so every later test holds the avatar at
    /// the spaceship position read on that first call.
    /// </summary>
    private static Vector2? Home;

    /// <summary>Starts the session, leaves the editor, and returns the tile at the offset from the avatar's tile.</summary>
    public static Vector2I Start(GameFixture game, Vector2I offset)
    {
        game.EnsureSession();
        // The editor is closed if it is open.
        if (Atomcraft.Game.IsInEditor) Atomcraft.Game.EditorHUD.Close();
        Home ??= Atomcraft.Game.World.Spaceship.GlobalPosition;
        Anchor = Home.Value;
        // One frame runs so the avatar reaches the anchor before its tile is read.
        Hold(game, 1);
        return Avatars.LocalAvatar.TilePos + offset;
    }

    /// <summary>Runs frames with the avatar kept at the anchor, so the simulated window stays put.</summary>
    public static void Hold(GameFixture game, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // When there is no local avatar, frames still run without pinning.
            if (Avatars.LocalAvatar != null) Avatars.LocalAvatar.GlobalPosition = Anchor;
            // Each "wait" runs one frame.
            game.Run("wait");
        }
    }

    /// <summary>Runs frames with the air around the avatar kept at the heat.</summary>
    public static void Heat(GameFixture game, SimField field, Avatar avatar, short heat, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            // The avatar's tile is read again each frame before the 7x7 square around it is set.
            var tile = avatar.TilePos;
            for (int x = -3; x <= 3; x++) for (int y = -3; y <= 3; y++) field.SetHeatmap(tile.X + x, tile.Y + y, heat);
            Hold(game, 1);
        }
        var at = avatar.TilePos;
        // Resets a 33x33 area to ambient, wider than the heated square, to take back heat that
        // spread during the frames.
        for (int x = -16; x <= 16; x++) for (int y = -16; y <= 16; y++) field.SetHeatmapToAmbientValue(at.X + x, at.Y + y);
    }

    /// <summary>
    /// Sets each cell in the rectangle to empty and its heat to the ambient value.
    /// </summary>
    public static void Clear(SimField field, Vector2I origin, int width, int height)
    {
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                field.Set(origin.X + x, origin.Y + y, Materials.EMPTY);
                field.SetHeatmapToAmbientValue(origin.X + x, origin.Y + y);
            }
        }
    }

    /// <summary>Clears the area and walls it in with granite on all four sides.</summary>
    public static void Box(SimField field, Vector2I origin, int width, int height)
    {
        // Only the outermost ring becomes granite, so the interior is (width - 2) by (height - 2).
        Clear(field, origin, width, height);
        for (int x = 0; x < width; x++)
        {
            field.Set(origin.X + x, origin.Y, Materials.GRANITE);
            field.Set(origin.X + x, origin.Y + height - 1, Materials.GRANITE);
        }
        for (int y = 0; y < height; y++)
        {
            field.Set(origin.X, origin.Y + y, Materials.GRANITE);
            field.Set(origin.X + width - 1, origin.Y + y, Materials.GRANITE);
        }
    }

    /// <summary>A one-row pocket walled in granite holding the cells at the heat; returns their positions.</summary>
    public static List<Vector2I> Pocket(SimField field, Vector2I origin, short heat, params short[] cells)
    {
        // The box starts one tile up and left of origin and is three rows high, so the cells sit
        // in its single interior row.
        Box(field, origin - Vector2I.One, cells.Length + 2, 3);
        var positions = new List<Vector2I>();
        for (int i = 0; i < cells.Length; i++)
        {
            var p = origin + new Vector2I(i, 0);
            field.Set(p, cells[i]);
            field.SetHeatmap(p, heat);
            positions.Add(p);
        }
        return positions;
    }

    /// <summary>
    /// Reads the materials at the positions and sorts them ascending, so comparisons ignore which
    /// cell holds which.
    /// </summary>
    public static short[] Sorted(SimField field, List<Vector2I> cells) => cells.Select(p => field.Get(p)).OrderBy(x => x).ToArray();

    /// <summary>
    /// Scans column by column and returns matches as positions relative to origin, not world tiles.
    /// </summary>
    public static List<Vector2I> Find(SimField field, Vector2I origin, int width, int height, short material)
    {
        var found = new List<Vector2I>();
        for (int x = 0; x < width; x++)
            for (int y = 0; y < height; y++)
                if (field.Get(origin.X + x, origin.Y + y) == material) found.Add(new Vector2I(x, y));
        return found;
    }

    /// <summary>Opens the console with its key, enters the command, and closes it again.</summary>
    public static void Console(GameFixture game, string command)
    {
        // Up to three tries. A console still sliding out is waited on for 12 frames before the key
        // is pressed.
        for (int i = 0; i < 3 && !Atomcraft.Console.IsOpen; i++)
        {
            // A console still on screen slides out first; the key only opens a hidden one
            if (Atomcraft.Console.Instance.Visible) Hold(game, 12);
            Tap(game, "ToggleConsole", 0);
        }
        Assert.True(Atomcraft.Console.IsOpen, "the console did not open");
        // The command is typed into the console's LineEdit.
        game.Run("type CanvasLayer/UI/Console/Panel/LineEdit " + command);
        // The key is tapped again, which the summary describes as closing the console.
        Tap(game, "ToggleConsole", 0);
    }

    /// <summary>Presses the action for a frame and releases it, then runs the frames, the avatar held.</summary>
    public static void Tap(GameFixture game, string action, int frames)
    {
        // The action is held for one frame, released, then 1 + frames more frames run with the
        // avatar pinned.
        game.Run("hold " + action);
        Hold(game, 1);
        game.Run("release " + action);
        Hold(game, 1 + frames);
    }
}
