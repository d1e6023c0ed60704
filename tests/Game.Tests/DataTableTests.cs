using System.Reflection;
using Atomcraft;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The content tables the game reads at start (res://Data): materials, reactions and the rooms the
/// planet generator builds worlds from.
/// </summary>
[Collection("Game")]
public class DataTableTests(GameFixture game)
{
    [Fact]
    public void EveryMaterialTheCodeNamesIsInTheTableWithItsRules()
    {
        Assert.NotNull(game.Tree);
        // Materials.Init looks each id field up by name; a name missing from the table leaves -1.
        var unresolved = typeof(Materials).GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(short) && !f.IsLiteral && (short)f.GetValue(null) < 0)
            .Select(f => f.Name);
        Assert.Empty(unresolved);

        BaseMaterial water = "Water".ToMaterial();
        Assert.Equal(MaterialState.Liquid, water.State);
        Assert.Equal(Materials.STEAM, water.Evaporation.TargetMaterialTypeId);
        Assert.Equal(Materials.ICE, water.Condensation.TargetMaterialTypeId);
        BaseMaterial granite = "Granite".ToMaterial();
        Assert.Equal(MaterialState.Static, granite.State);
        Assert.Equal(2, granite.Hardness);
        Assert.NotNull(granite.DropTable);
        Assert.Equal("Bits of Switch".ToMaterialTypeId(), "Switch Off".ToMaterial().MinesInto);
        Assert.Equal("Switch Off".ToMaterialTypeId(), "Bits of Switch".ToMaterial().BuildsInto);
    }

    [Fact]
    public void ReactionsLoadWithTheirMaterialsAndHangOnTheirPrimaryInput()
    {
        Assert.NotEmpty(Reactions.List);
        foreach (var reaction in Reactions.List)
        {
            Assert.True(reaction.InputTypes.Concat(reaction.OutputTypes).Concat(reaction.CatalystTypes).All(id => id >= 0), reaction.Name + " names a material that is not in the table");
            Assert.Contains(reaction, reaction.PrimaryInput.ToMaterial().Reactions);
        }

        // Two units of water split into two of hydrogen and one of oxygen under electrolysis; the
        // reacting cell is one of the two water units.
        var electrolysis = Reactions.List.Single(r => r.Name == "Water Electrolysis");
        Assert.True(electrolysis.Electrolysis);
        Assert.Equal(new[] { Materials.WATER }, electrolysis.InputTypes);
        Assert.Equal(new[] { 2 }, electrolysis.InputAmounts);
        Assert.Equal(2, electrolysis.InputCellCount);
        Assert.Equal(new[] { Materials.HYDROGEN_GAS, Materials.HYDROGEN_GAS, Materials.OXYGEN_GAS }, electrolysis.OutputsAsArray);

        var diamond = Reactions.List.Single(r => r.Name == "Diamond Synthesis");
        Assert.Equal(new[] { "Nickel".ToMaterialTypeId() }, diamond.CatalystTypes);
        Assert.Equal((short)1700, diamond.Temperature);
        Assert.Equal((short)600, Reactions.List.Single(r => r.Name == "Bread Baking").MaxTemperature);
    }

    [Fact]
    public void ThePlanetGeneratorFindsARoomForEveryTagAndNameItAsksFor()
    {
        // The tags ProcGen_3 picks rooms by, and the rooms it places by name.
        foreach (var tag in new[] { "Start", "Surface", "Caves", "City", "Biome3", "Dark", "LavaCaves", "Space" })
        {
            Assert.True(ProcGen_3.ProcGenRoomsByTag.TryGetValue(tag, out var rooms) && rooms.Count > 0, "no room with tag " + tag);
        }
        foreach (var (level, shape) in new[] { ("Y4", "Intersection"), ("Y4", "Hallway"), ("Y3", "Tower"), ("Y3", "Lake"), ("Y2", "Tower"), ("Y2", "Islands"), ("Y1", "Tower"), ("Y1", "Ceiling") })
        {
            Assert.Contains(ProcGenRooms.Data.Values, room => room.Tags.Contains("LavaCaves") && room.Tags.Contains(level) && room.Tags.Contains(shape));
        }
        foreach (var name in new[] { "surface_forge_1", "surface_farm", "surface_sea_left", "surface_sea_right", "caves_pocket_hi_npc", "caves_pocket_lo_npc",
                     "caves_pocket_hi_ruby", "caves_pocket_lo_cobalt", "city_pocket_hi_npc", "city_pocket_lo_npc", "labs_npc_hi", "labs_npc_lo", "empty_room" })
        {
            Assert.True(ProcGenRooms.Data.ContainsKey(name), "no room named " + name);
        }

        foreach (var room in ProcGenRooms.Data.Values)
        {
            Assert.Equal(ProcGen_3.ROOM_WIDTH, room.MaterialTypeIds.GetLength(0));
            Assert.Equal(ProcGen_3.ROOM_HEIGHT, room.MaterialTypeIds.GetLength(1));
            // A room holds material ids of the table; its lookup table names each one.
            foreach (short id in room.MaterialTypeIds.Cast<short>().Distinct().Where(id => id != Materials.EMPTY))
            {
                Assert.True(room.MaterialNameLookUpTable.TryGetValue(id, out string name), $"{room.Name}: id {id} has no name");
                Assert.Equal(name, id.ToMaterialName());
            }
        }
    }
}
