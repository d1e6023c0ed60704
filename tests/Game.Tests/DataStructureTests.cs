using System.Drawing;
using Atomcraft;
using Xunit;
using Vector2 = Godot.Vector2;

namespace Game.Tests;

/// <summary>
/// The two-way table (music tracks, locale flags, Steam connections) and the quad tree that finds
/// entities by position (hover, projectile hits, collisions).
/// </summary>
public class DataStructureTests
{
    [Fact]
    public void TheTwoWayTableIsLookedUpFromBothSidesAndStaysOneToOne()
    {
        // As the music table: track name to audio cue id, and back.
        var table = new BidirectionalDictionary<string, int>();
        table.Add("frostysummer", 10);
        table["heatwave"] = 20;

        Assert.Equal(10, table.Get("frostysummer"));
        Assert.Equal(20, table["heatwave"]);
        Assert.True(table.TryGetValue(20, out string name));
        Assert.Equal("heatwave", name);
        Assert.True(table.TryGetValue("frostysummer", out int id));
        Assert.Equal(10, id);
        Assert.True(table.Contains("heatwave"));
        Assert.True(table.Contains(10));
        Assert.False(table.TryGetValue(30, out _));
        Assert.False(table.TryGetValue("starvalley", out _));
        // A pair with a value already in the table is refused whole.
        Assert.Throws<ArgumentException>(() => table.Add("starvalley", 10));
        Assert.False(table.Contains("starvalley"));
        Assert.Throws<ArgumentException>(() => table.Add("heatwave", 30));
        Assert.False(table.Contains(30));

        // Setting a name to an id another name had moves the id: neither side keeps the old pair.
        table["heatwave"] = 10;
        Assert.False(table.Contains("frostysummer"));
        Assert.False(table.Contains(20));
        Assert.True(table.TryGetValue(10, out name));
        Assert.Equal("heatwave", name);

        table.Add("starvalley", 30);
        table.Remove(30);
        Assert.False(table.Contains("starvalley"));
        Assert.False(table.Contains(30));
        Assert.Equal(new[] { new KeyValuePair<string, int>("heatwave", 10) }, table.ToArray());
        Assert.Equal(new[] { 10 }, table.SecondTypes);
    }

    [Fact]
    public void TheQuadTreeFindsTheEntitiesAroundAPointAndEveryOverlappingPair()
    {
        var tree = new QuadTree<IEntity>(0, new RectangleF(0, 0, 256, 256));
        var boxes = new List<IEntity>();
        // Enough entities that the tree splits several times, in a grid of 6x6 boxes 16 apart …
        for (int x = 0; x < 16; x++)
            for (int y = 0; y < 16; y++)
                boxes.Add(new Box(boxes.Count, x * 16 + 2, y * 16 + 2, 6, 6));
        // … one on the tree's centre lines, one that overlaps two grid boxes, and one outside the tree.
        boxes.Add(new Box(boxes.Count, 125, 125, 6, 6));
        boxes.Add(new Box(boxes.Count, 5, 5, 16, 4));
        boxes.Add(new Box(boxes.Count, 300, 40, 6, 6));
        tree.Update(boxes);

        var points = new[] { new Vector2(4, 4), new Vector2(128, 128), new Vector2(20, 7), new Vector2(303, 43), new Vector2(250, 250), new Vector2(12, 12) };
        foreach (var point in points)
        {
            foreach (float padding in new[] { 0f, 3f, 20f })
            {
                var expected = boxes.Where(b => Grown(b.Bounds, padding).Contains(point.X, point.Y)).Select(b => b.Id).OrderBy(i => i);
                var found = tree.QueryPointHits(point, padding).Select(b => b.Id).OrderBy(i => i);
                Assert.Equal(expected, found);
            }
        }

        var pairs = tree.GetCollisionPairs(boxes).Select(p => (Math.Min(p.Item1.Id, p.Item2.Id), Math.Max(p.Item1.Id, p.Item2.Id))).ToList();
        Assert.Equal(pairs.Count, pairs.Distinct().Count());
        Assert.DoesNotContain(pairs, p => p.Item1 == p.Item2);
        var overlapping = new List<(int, int)>();
        for (int i = 0; i < boxes.Count; i++)
            for (int j = i + 1; j < boxes.Count; j++)
                if (boxes[i].Bounds.IntersectsWith(boxes[j].Bounds))
                    overlapping.Add((i, j));
        Assert.Equal(3, overlapping.Count);
        Assert.All(overlapping, pair => Assert.Contains(pair, pairs));

        // A rebuild follows the entities where they moved.
        var moved = boxes.Select(b => (IEntity)new Box(b.Id, b.Bounds.X + 100, b.Bounds.Y, 6, 6)).ToList();
        tree.Update(moved);
        Assert.Empty(tree.QueryPointHits(new Vector2(4, 4), 0));
        Assert.Equal(new[] { 0 }, tree.QueryPointHits(new Vector2(104, 4), 0).Select(b => b.Id));
    }

    private static RectangleF Grown(RectangleF bounds, float padding)
    {
        bounds.Inflate(padding, padding);
        return bounds;
    }

    private sealed class Box(int id, float x, float y, float width, float height) : IEntity
    {
        public int Id => id;
        public RectangleF Bounds { get; } = new(x, y, width, height);
        public bool HasMoved { get; set; }
        public void Process(float delta) { }
    }
}
