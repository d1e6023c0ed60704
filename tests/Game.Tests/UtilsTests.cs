using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>
/// The Utils rules that the tools and the world generation rest on: tiles and positions, material
/// lookups, orientation of a material, and a world's seed from its name.
/// </summary>
[Collection("Game")]
public class UtilsTests(GameFixture game)
{
    [Fact]
    public void ATileFindsItsRoomAndChunkAndTheMouseTheTileTheCameraShows()
    {
        // The room and the chunk that hold a tile.
        Assert.Equal(new Vector2I(2, 10), Utils.GetRoomCoords(new Vector2I(400, 2000)));
        var chunk = Utils.GetChunkOrigin(new Vector2I(130, 63));
        Assert.Equal((128, 0), (chunk.X, chunk.Y));

        // The tile under the mouse is the one the camera shows there.
        game.EnsureSession();
        var screenPoint = new Vector2(1920 / 2 + 100, 1080 / 2 - 60);
        game.Run($"mouse {screenPoint.X} {screenPoint.Y}");
        var worldPoint = Utils.ScreenPositionToWorldPosition(screenPoint);
        Assert.Equal(worldPoint.GlobalToTilepos(), Utils.GetTileMousePosition());
        Assert.True((Utils.ToScreenPosition(worldPoint) - screenPoint).Length() < 0.01f);
        Assert.Equal(Client.FollowCam.GlobalPosition.GlobalToTilepos(), Utils.ScreenPositionToWorldPosition(new Vector2(960, 540)).GlobalToTilepos());
    }

    [Fact]
    public void MaterialsAreFoundByIdAndByNameAndTheCellIdsAreNone()
    {
        short water = Materials.ToMaterialTypeId("Water");
        Assert.Equal(Materials.WATER, water);
        Assert.Equal("Water", water.ToMaterial().Name);
        Assert.Same(water.ToMaterial(), "Water".ToMaterial());
        Assert.Equal(water, Materials.ToMaterialTypeId("water", ignoreCapitalization: true));
        Assert.Equal(-1, Materials.ToMaterialTypeId("No Such Material"));
        Assert.Null("No Such Material".ToMaterial());

        // An empty cell and a position off the field hold no material.
        var field = new SimField(4, 4, false);
        Assert.Equal(Materials.EMPTY, field.Get(1, 1));
        Assert.Equal(Materials.OUT_OF_BOUNDS, field.Get(4, 0));
        Assert.Equal(Data.NULL_MATERIAL_ID, Materials.EMPTY);
        Assert.Null(Materials.EMPTY.ToMaterial());
        Assert.Null(Materials.OUT_OF_BOUNDS.ToMaterial());
    }

    [Fact]
    public void AMaterialTurnsAndMirrorsAsABlueprintDoes()
    {
        short up = Materials.ToMaterialTypeId("Pump Up");
        short right = Materials.ToMaterialTypeId("Pump Right");
        short down = Materials.ToMaterialTypeId("Pump Down");
        short left = Materials.ToMaterialTypeId("Pump Left");

        Assert.Equal(right, up.ApplyOrientationToMaterialTypeId(new OrientationState { Rotation = 1 }));
        Assert.Equal(down, up.ApplyOrientationToMaterialTypeId(new OrientationState { Rotation = 2 }));
        Assert.Equal(left, up.ApplyOrientationToMaterialTypeId(new OrientationState { Rotation = 3 }));
        // A mirror swaps left and right and keeps up and down.
        Assert.Equal(left, right.ApplyOrientationToMaterialTypeId(new OrientationState { Flipped = true }));
        Assert.Equal(up, up.ApplyOrientationToMaterialTypeId(new OrientationState { Flipped = true }));
        Assert.Equal(left, up.ApplyOrientationToMaterialTypeId(new OrientationState { Rotation = 1, Flipped = true }));
        // A material with no turned variant stays as it is.
        Assert.Equal(Materials.SAND, Materials.SAND.ApplyOrientationToMaterialTypeId(new OrientationState { Rotation = 1, Flipped = true }));
    }

    [Fact]
    public void AWorldNameGivesTheSameSeedInEveryRun()
    {
        // h = h * 31 + c over the characters, so it does not change between processes.
        Assert.Equal(0, Utils.StringToSeed(""));
        Assert.Equal(97 * 31 + 98, Utils.StringToSeed("ab"));
        Assert.NotEqual(Utils.StringToSeed("ab"), Utils.StringToSeed("ba"));
        Assert.NotEqual(Utils.StringToSeed("Testworld"), Utils.StringToSeed("testworld"));
    }

    [Fact]
    public void AChanceRollOfATickLeavesTheRangeRollsOfThatTickAsTheTableMadeThem()
    {
        game.EnsureSession();
        // The table is the first values of Random(12345); the range rolls read its first 256.
        var table = new Random(12345);
        for (int tick = 0; tick < 256; tick++)
        {
            int value = table.Next();
            RNG.RollLowerThanChanceOutOf1024_TimeOnly(512, tick);
            Assert.Equal(value % 1000, RNG.RollIntWithinRange(tick, 0, 999));
        }
    }
}
