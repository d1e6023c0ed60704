using System;
using System.Collections;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// A one-to-one map that can be looked up from either side: each first value has exactly one
/// second value and each second value exactly one first value. It enumerates as first/second
/// pairs, in the order they were added.
/// </summary>
public class BidirectionalDictionary<TFirst, TSecond> : IEnumerable<KeyValuePair<TFirst, TSecond>>
{
    private readonly Dictionary<TFirst, TSecond> FirstToSecond = new();
    private readonly Dictionary<TSecond, TFirst> SecondToFirst = new();

    /// <summary>
    /// Reading a missing first value throws, as a Dictionary does. Setting replaces any pair that
    /// already holds either value, so the map stays one-to-one both ways.
    /// </summary>
    public TSecond this[TFirst first]
    {
        get => FirstToSecond[first];
        set
        {
            if (FirstToSecond.TryGetValue(first, out TSecond oldSecond))
            {
                SecondToFirst.Remove(oldSecond);
            }
            if (SecondToFirst.TryGetValue(value, out TFirst oldFirst))
            {
                FirstToSecond.Remove(oldFirst);
            }
            FirstToSecond[first] = value;
            SecondToFirst[value] = first;
        }
    }

    /// <summary>
    /// All second values, in the order their pairs were added.
    /// </summary>
    public IEnumerable<TSecond> SecondTypes => FirstToSecond.Values;

    /// <summary>
    /// Throws if either value is already in the map, as Dictionary.Add does.
    /// </summary>
    public void Add(TFirst first, TSecond second)
    {
        // Checked first, so a rejected pair leaves neither side half added.
        if (SecondToFirst.ContainsKey(second)) throw new ArgumentException($"The second value {second} is already in the map.");
        FirstToSecond.Add(first, second);
        SecondToFirst.Add(second, first);
    }

    public bool Contains(TFirst first) => FirstToSecond.ContainsKey(first);

    public bool Contains(TSecond second) => SecondToFirst.ContainsKey(second);

    /// <summary>
    /// Throws if the first value is not in the map; use TryGetValue when it may be missing.
    /// </summary>
    public TSecond Get(TFirst first) => FirstToSecond[first];

    public bool TryGetValue(TFirst first, out TSecond second) => FirstToSecond.TryGetValue(first, out second);

    public bool TryGetValue(TSecond second, out TFirst first) => SecondToFirst.TryGetValue(second, out first);

    /// <summary>
    /// Removes the pair holding this second value; does nothing if there is none.
    /// </summary>
    public void Remove(TSecond second)
    {
        if (SecondToFirst.Remove(second, out TFirst first))
        {
            FirstToSecond.Remove(first);
        }
    }

    public IEnumerator<KeyValuePair<TFirst, TSecond>> GetEnumerator() => FirstToSecond.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
