/*
 * Each test drives the running game from the shared fixture: it places the avatar with
 * SimWorld.Start or Arena.Prepare, spawns or clears actors and field pixels, advances frames with
 * SimWorld.Hold or game.Run("wait"), then checks actor counts, HP, dropped material and saved
 * spawns. The tests share the live world, its simulation field and the world save data, so each
 * one frees the actors it made and puts changed settings back in a finally block. Rule, Animals
 * and SpawnCandidates read the current planet's ambient rules, the live cows and chickens, and the
 * avatar's window.
 */
using Atomcraft;
using System.Text.RegularExpressions;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// Creatures, combat, health, death and respawn: the spawn manager and the actors run in
/// World.Process every frame, the avatar in Client.Process.
/// </summary>
[Collection("Game")]
public class CreatureTests(GameFixture game)
{
    /// <summary>
    /// Read again on each use, so it always gives the entities of the world that is current at that
    /// moment.
    /// </summary>
    private static Entities Entities => Atomcraft.Game.World.Entities;

    [Fact]
    public void TheAmbientRulesSpawnAnimalsOutOfViewButNoMonstersInAWorldWithoutEnemies()
    {
        SimWorld.Start(game, new Vector2I(0, 0));
        var chicken = Rule("Chicken");
        // QueueFree takes effect at the end of a frame, so the one-frame hold that follows lets
        // the old chickens go before the counting starts.
        foreach (var actor in Entities.GetActorsOfType("Chicken")) actor.QueueFree();
        SimWorld.Hold(game, 1);
        // A large timer makes the rule due on the next frame; once it has spawned, the timer is
        // back near zero, as checked below.
        chicken.SpawnTimer = 1000;
        var outOfView = SpawnManager.GetValidSpawnPositions();
        Assert.All(outOfView, p => Assert.False(Utils.IsTilePosSeen(p)));

        // The frame's printed output is captured because the spawn position is read from the log
        // line, not from the chicken, which may already have moved.
        var log = Play.Log(() => SimWorld.Hold(game, 1));

        // The filter drops actors that were freed but are still listed.
        var spawned = Entities.GetActorsOfType("Chicken").Where(GodotObject.IsInstanceValid).ToList();
        Assert.Single(spawned);
        // At a candidate out of view (the candidates are found again that frame, as the world moves);
        // where it was put, as the chicken may step into view in the same frame.
        var at = Regex.Match(log, @"Spawning Chicken at position: \(([-\d.]+), ([-\d.]+)\)");
        // Parsed with the invariant culture so the log's decimal point reads the same on any
        // locale.
        float Read(int group) => float.Parse(at.Groups[group].Value, System.Globalization.CultureInfo.InvariantCulture);
        Assert.False(Utils.IsTilePosSeen(Utils.GlobalToTileposI(new Vector2(Read(1), Read(2)))));
        Assert.Equal(0f, chicken.SpawnTimer, 1);

        // Down in the caves the slime rules apply: none in a world without enemies, one with
        var caves = Avatars.LocalAvatar.TilePos + new Vector2I(0, 300);
        SimWorld.Anchor = Utils.TileposToGlobal(caves);
        SimWorld.Hold(game, 1);
        // Clears a 3x3 square around each candidate tile so the slime rule finds room to spawn
        // there.
        foreach (var p in SpawnCandidates()) SimWorld.Clear(Simulation.CurrentState.Field, p - Vector2I.One, 3, 3);
        var slime = Rule("Blue Slime");
        var world = Atomcraft.Game.SaveData_World;
        // The setting and the current slime count are kept so the count can be compared and the
        // setting put back.
        var setting = world.EnemySetting;
        int slimes = Entities.GetActorCountOfType("Blue Slime");
        try
        {
            world.EnemySetting = WorldEnemySetting.None;
            slime.SpawnTimer = 1000;
            SimWorld.Hold(game, 1);
            Assert.Equal(slimes, Entities.GetActorCountOfType("Blue Slime"));

            // The slime timer is still high from before, so switching to Some lets the rule spawn
            // on the very next frame.
            world.EnemySetting = WorldEnemySetting.Some;
            SimWorld.Hold(game, 1);
            Assert.Equal(slimes + 1, Entities.GetActorCountOfType("Blue Slime"));
        }
        finally
        {
            world.EnemySetting = setting;
            foreach (var actor in Entities.GetActorsOfType("Blue Slime").Concat(Entities.GetActorsOfType("Yellow Slime"))) actor.QueueFree();
            // Restarts at the origin so later tests do not begin down in the caves.
            SimWorld.Start(game, Vector2I.Zero);
        }
    }

    [Fact]
    public void AGhostChargesAtTheAvatar()
    {
        SimWorld.Start(game, new Vector2I(0, 0));
        var avatar = Avatars.LocalAvatar;
        // The ghost starts 300 left of and 100 above the avatar, about 316 away; the test needs it
        // more than 100 closer after 40 frames.
        var ghost = SpawnManager.Spawn(new SpawnRequest(avatar.GlobalPosition + new Vector2(-300, -100), "Ghost", false));
        float distance = ghost.GlobalPosition.DistanceTo(avatar.GlobalPosition);

        SimWorld.Hold(game, 40);

        Assert.True(ghost.GlobalPosition.DistanceTo(avatar.GlobalPosition) < distance - 100, "the ghost did not close in");
        ghost.QueueFree();
    }

    [Fact]
    public void CreaturesShotByTheAvatarDieAndDropTheirLoot()
    {
        var at = SimWorld.Start(game, new Vector2I(-100, -60));
        var field = Simulation.CurrentState.Field;
        var avatar = Avatars.LocalAvatar;
        // Clears an 80x40 box reaching 20 tiles left of and above the start, so the loot can be
        // counted on its own.
        SimWorld.Clear(field, at - new Vector2I(20, 20), 80, 40);
        var cow = SpawnManager.Spawn(new SpawnRequest(Utils.TileposToGlobal(at), "Cow", false));
        var slime = SpawnManager.Spawn(new SpawnRequest(Utils.TileposToGlobal(at + new Vector2I(40, 0)), "Red Slime", false));
        SimWorld.Hold(game, 1);

        Assert.True(Simulation.TryDamagingActorAtPosition(avatar, (Vector2)cow.TilePos, 50, 2));
        Assert.True(Simulation.TryDamagingActorAtPosition(avatar, (Vector2)slime.TilePos, 50, 2));
        Assert.Equal(50, slime.HP);
        SimWorld.Hold(game, 1);
        Assert.False(GodotObject.IsInstanceValid(cow));
        // The dead cow leaves 28 raw hamburger pixels in the cleared box.
        Assert.Equal(28, SimWorld.Find(field, at - new Vector2I(20, 20), 80, 40, Materials.HAMBURGER_RAW).Count);

        // The slime is out of reach of a second shot while it is invulnerable
        Assert.True(Simulation.TryDamagingActorAtPosition(avatar, (Vector2)slime.TilePos, 50, 2));
        // The shot still reports a hit, but the HP stays at 50 while the slime cannot be hurt.
        Assert.Equal(50, slime.HP);
        SimWorld.Hold(game, 31);
        Assert.True(Simulation.TryDamagingActorAtPosition(avatar, (Vector2)slime.TilePos, 50, 2));
        SimWorld.Hold(game, 1);
        Assert.False(GodotObject.IsInstanceValid(slime));
        // The killed slime leaves 44 red slime pixels; the search box is 80 tall here, deeper than
        // for the cow.
        Assert.Equal(44, SimWorld.Find(field, at - new Vector2I(20, 20), 80, 80, Materials.SLIME_RED).Count);
        SimWorld.Clear(field, at - new Vector2I(20, 20), 80, 80);

        // A green blob of 176 pixels or more gives a big green slime, of 176 of them; a smaller one a green slime of 44.
        var green = (SlimeMaterial)Utils.ToMaterial(Materials.SLIME_GREEN);
        int big = Entities.GetActorCountOfType("Big Green Slime");
        // Fills a 17x17 square, 289 pixels; TrySpawn at its centre takes 176, which leaves 113.
        for (int x = 0; x < 17; x++) for (int y = 0; y < 17; y++) field.Set(at.X + x, at.Y - 20 + y, Materials.SLIME_GREEN);
        Assert.True(green.TrySpawn(at.X + 8, at.Y - 12, field));
        Assert.Equal(17 * 17 - 176, SimWorld.Find(field, at - new Vector2I(20, 20), 80, 80, Materials.SLIME_GREEN).Count);
        // An 8x8 blob of 64 pixels is too small for the big slime, so 44 are used and 20 stay: 113
        // + 20 = 133 green pixels in all.
        for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) field.Set(at.X + 30 + x, at.Y - 20 + y, Materials.SLIME_GREEN);
        Assert.True(green.TrySpawn(at.X + 34, at.Y - 16, field));
        Assert.Equal(17 * 17 - 176 + 64 - 44, SimWorld.Find(field, at - new Vector2I(20, 20), 80, 80, Materials.SLIME_GREEN).Count);
        SimWorld.Hold(game, 1);
        Assert.Equal(big + 1, Entities.GetActorCountOfType("Big Green Slime"));
        foreach (var actor in Entities.GetActorsOfType("Big Green Slime").Concat(Entities.GetActorsOfType("Green Slime"))) actor.QueueFree();
        SimWorld.Clear(field, at - new Vector2I(20, 20), 80, 80);
    }

    [Fact]
    public void AnimalsReleasedFromTheToolBeltComeToRestOnTheGroundAndAreSavedThere()
    {
        var home = Arena.Prepare(game);
        foreach (var actor in Animals()) actor.QueueFree();
        var snapshot = Atomcraft.Game.LocalPlayerSnapshot;
        foreach (var (name, x) in new[] { ("Cow", 16), ("Chicken", -16) })
        {
            Play.Console(game, "give " + name);
            // Finds the tool slot whose tool type has the name of the animal just given.
            int slot = Array.FindIndex(snapshot.ToolSlots, s => Data.ToolTypes.Get(s.ToolTypeId)?.Name == name);
            ToolbarHUD.SetCurrentSlotIndex(slot);
            // Aims 16 tiles to one side of home and 20 above it, then taps the mouse to release
            // the animal there.
            game.Run(Arena.Aim(home + new Vector2I(x, -20)), "tap LMB", "wait");
        }
        var released = Animals().ToList();
        // A loose chicken (not kept) is not saved.
        SpawnManager.Spawn(new SpawnRequest(Utils.TileposToGlobal(home + new Vector2I(30, 0)), "Chicken", false));
        // They fall and land; as they may walk and hop, until both stand on the ground.
        for (int i = 0; i < 300 && !released.All(a => a.TilePos.Y == home.Y); i++) game.Run("wait");

        FileManager.SaveGame(Simulation.CurrentState);

        var saved = Atomcraft.Game.SaveData_World.ActorSpawns.Where(s => s.ActorTypeName is "Cow" or "Chicken").ToList();
        // Order sorts the names, so Chicken comes before Cow; the loose chicken must not be among
        // them.
        Assert.Equal(["Chicken", "Cow"], saved.Select(s => s.ActorTypeName).Order());
        Assert.All(saved, s => Assert.Equal(home.Y, s.TilePosition.Y));
        foreach (var actor in Animals()) actor.QueueFree();
    }

    private static IEnumerable<Actor> Animals() =>
        Entities.GetActorsOfType("Cow").Concat(Entities.GetActorsOfType("Chicken")).Where(GodotObject.IsInstanceValid);

    [Fact]
    public void TheAvatarDiesRespawnsWithTheKeyAndIsSparedInGodMode()
    {
        SimWorld.Start(game, new Vector2I(0, 0));
        var avatar = Avatars.LocalAvatar;
        // The world's monsters hurt the avatar on contact (a ghost from the deep follows it to the ship),
        // and a hurt avatar can't be hurt again for a moment: they go, and the moment passes.
        foreach (var rule in Atomcraft.Game.CurrentPlanetType.AmbientSpawnRules.Where(r => r.IsMonster))
            foreach (var monster in Entities.GetActorsOfType(rule.ActorTypeName)) monster.QueueFree();
        // Waits up to 120 frames for the avatar's moment of invulnerability to pass, so the hits
        // below count.
        for (int i = 0; i < 120 && !avatar.CanTakeDamage(); i++) SimWorld.Hold(game, 1);

        int hp = avatar.HP;
        // The god command is sent twice: between the two, a hit of 5000 leaves the HP unchanged,
        // and after the second the same hit kills.
        SimWorld.Console(game, "god");
        avatar.OnDamaged(new DamageEvent(CauseOfHealthChange.Shot, 5000));
        Assert.Equal(hp, avatar.HP);
        SimWorld.Console(game, "god");

        avatar.OnDamaged(new DamageEvent(CauseOfHealthChange.Shot, 5000));
        // Two frames let the death register and the banner show its cause.
        SimWorld.Hold(game, 2);
        Assert.True(avatar.IsDead);
        var screen = game.Run("screen CanvasLayer/UI/Gameplay/Banner");
        Assert.Contains("YouDied/LabelCauseOfDeath: CAUSE_OF_DEATH_SHOT", screen);

        SimWorld.Tap(game, "KB_Respawn", 0);
        SimWorld.Hold(game, 2);
        var respawned = Avatars.LocalAvatar;
        // Respawning makes a new avatar object, so the old reference must not be reused after this
        // point.
        Assert.NotSame(avatar, respawned);
        Assert.Equal(respawned.MaxHP, respawned.HP);
        Assert.DoesNotContain("YouDied", game.Run("screen CanvasLayer/UI/Gameplay/Banner"));
    }

    /// <summary>
    /// Single throws when the planet has no rule or more than one rule for the name.
    /// </summary>
    private static AmbientSpawnRule Rule(string actorTypeName) =>
        Atomcraft.Game.CurrentPlanetType.AmbientSpawnRules.Single(r => r.ActorTypeName == actorTypeName);

    /// <summary>The six tiles beside the avatar's window where the ambient rules look for room.</summary>
    private static IEnumerable<Vector2I> SpawnCandidates()
    {
        // Gives 2 x-values times 3 y-values, six tiles; for a window from (0,0) to (100,60) they
        // are x -5 and 100 with y -20, 30 and 80.
        var window = Utils.GetWindowRect(Avatars.LocalAvatar.TilePos);
        int centerY = (window.min.Y + window.max.Y) / 2;
        foreach (int x in new[] { window.min.X - 5, window.max.X })
            foreach (int y in new[] { centerY - 50, centerY, centerY + 50 })
                yield return new Vector2I(x, y);
    }
}
