using Atomcraft;
using Xunit;

namespace Game.Tests;

/// <summary>The two-key table that Materials keeps its material types in.</summary>
public class MaterialTableTests
{
    [Fact]
    public void EntriesAreFoundByIdAndByNameAndDuplicatesAreRejected()
    {
        var table = new DualKeyDictionary<string>();
        table.Add(0, "Sand", "sand");
        table.Add(1, "Water", "water");

        Assert.Equal("water", table[1]);
        Assert.Equal("sand", table["Sand"]);
        Assert.Equal((short)1, table.GetIdFromName("Water"));
        // Name lookup is case-sensitive unless ignoreCapitalization is passed.
        Assert.Null(table.GetIdFromName("water"));
        Assert.Equal((short)1, table.GetIdFromName("water", ignoreCapitalization: true));
        Assert.Equal("Sand", table.GetNameFromId(0));
        Assert.Null(table.GetNameFromId(7));

        // A repeated id and a repeated name are each rejected, and neither failed Add changes the
        // count.
        Assert.Throws<ArgumentException>(() => table.Add(1, "Steam", "steam"));
        Assert.Throws<ArgumentException>(() => table.Add(2, "Sand", "again"));
        Assert.Equal(2, table.Count);

        // Removing by name frees the id as well.
        Assert.True(table.Remove("Sand"));
        Assert.False(table.ContainsKey(0));
        Assert.Null(table.GetIdFromName("Sand"));
    }
}
