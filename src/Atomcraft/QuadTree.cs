using System.Collections.Generic;
using System.Drawing;
using Godot;

namespace Atomcraft;

/// <summary>
/// Sorts entities into nested quarters of the world by their Bounds, so nearby entities can be
/// found without testing every pair. Each node keeps the items that fit in none of its quarters;
/// items outside the root bounds stay in the root. Update rebuilds the tree from the current
/// positions, so it must run after entities move and before the queries.
/// </summary>
public class QuadTree<T> where T : IEntity
{
    /// <summary>
    /// A node splits into quarters once it holds more than this many items.
    /// </summary>
    const int MAX_ITEMS = 10;
    /// <summary>
    /// Nodes at this depth never split, so a crowd in one spot cannot recurse without end.
    /// </summary>
    const int MAX_LEVELS = 5;

    private readonly int Level;
    private readonly RectangleF Bounds;
    private readonly List<T> Items = new();
    /// <summary>
    /// Null until the node splits; then top-left, top-right, bottom-left, bottom-right.
    /// </summary>
    private QuadTree<T>[] Nodes;

    public QuadTree(int level, RectangleF bounds)
    {
        Level = level;
        Bounds = bounds;
    }

    /// <summary>
    /// Clears the tree and inserts every item at its current Bounds.
    /// </summary>
    public void Update(List<T> items)
    {
        Clear();
        foreach (T item in items)
        {
            Insert(item);
        }
    }

    /// <summary>
    /// Items whose Bounds, grown by padding on every side, contain the point.
    /// </summary>
    public List<T> QueryPointHits(Vector2 point, float padding)
    {
        RectangleF area = new(point.X - padding, point.Y - padding, padding * 2, padding * 2);

        List<T> candidates = new();
        Retrieve(candidates, area);

        List<T> hits = new();
        foreach (T item in candidates)
        {
            RectangleF bounds = item.Bounds;
            bounds.Inflate(padding, padding);
            if (bounds.Contains(point.X, point.Y))
            {
                hits.Add(item);
            }
        }
        return hits;
    }

    /// <summary>
    /// Each unordered pair of the given items that share a part of the tree, once. These are
    /// candidates: the caller tests their bounds exactly.
    /// </summary>
    public IEnumerable<(T, T)> GetCollisionPairs(List<T> items)
    {
        // A pair is given from the side of the item that comes first in the list only.
        Dictionary<T, int> order = new();
        for (int i = 0; i < items.Count; i++)
        {
            order[items[i]] = i;
        }

        List<T> candidates = new();
        for (int i = 0; i < items.Count; i++)
        {
            candidates.Clear();
            Retrieve(candidates, items[i].Bounds);
            foreach (T other in candidates)
            {
                if (order.TryGetValue(other, out int j) && j > i)
                {
                    yield return (items[i], other);
                }
            }
        }
    }

    private void Clear()
    {
        Items.Clear();
        Nodes = null;
    }

    private void Split()
    {
        float halfWidth = Bounds.Width / 2;
        float halfHeight = Bounds.Height / 2;
        float x = Bounds.X;
        float y = Bounds.Y;

        Nodes = new QuadTree<T>[]
        {
            new(Level + 1, new RectangleF(x, y, halfWidth, halfHeight)),
            new(Level + 1, new RectangleF(x + halfWidth, y, halfWidth, halfHeight)),
            new(Level + 1, new RectangleF(x, y + halfHeight, halfWidth, halfHeight)),
            new(Level + 1, new RectangleF(x + halfWidth, y + halfHeight, halfWidth, halfHeight)),
        };
    }

    /// <summary>
    /// The quarter that wholly contains the rectangle, or -1 when it fits in none (it straddles
    /// a dividing line or lies outside this node).
    /// </summary>
    private int GetIndex(RectangleF rect)
    {
        for (int i = 0; i < Nodes.Length; i++)
        {
            if (Nodes[i].Bounds.Contains(rect))
            {
                return i;
            }
        }
        return -1;
    }

    private void Insert(T item)
    {
        if (Nodes != null)
        {
            int index = GetIndex(item.Bounds);
            if (index != -1)
            {
                Nodes[index].Insert(item);
                return;
            }
        }

        Items.Add(item);

        if (Nodes == null && Items.Count > MAX_ITEMS && Level < MAX_LEVELS)
        {
            Split();

            // Moves down the items that now fit in a quarter; the others stay here.
            List<T> kept = new();
            foreach (T held in Items)
            {
                int index = GetIndex(held.Bounds);
                if (index != -1)
                {
                    Nodes[index].Insert(held);
                }
                else
                {
                    kept.Add(held);
                }
            }
            Items.Clear();
            Items.AddRange(kept);
        }
    }

    /// <summary>
    /// Adds the items of this node and of every quarter that overlaps the area. The root's own
    /// items are always added, since they include the ones outside its bounds.
    /// </summary>
    private void Retrieve(List<T> result, RectangleF area)
    {
        result.AddRange(Items);

        if (Nodes == null)
        {
            return;
        }

        foreach (QuadTree<T> node in Nodes)
        {
            if (node.Bounds.IntersectsWith(area) || node.Bounds.Contains(area))
            {
                node.Retrieve(result, area);
            }
        }
    }
}
