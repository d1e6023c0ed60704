/*
 * Flattens a Composition's Elements entries into a list of (key, value) tuples for saving, keeping
 * the source's enumeration order. The parameterless constructor starts with an empty list rather
 * than null.
 */
using System;
using System.Collections.Generic;
using MessagePack;

namespace Atomcraft;

[Serializable]
public class Serializable_Composition
{
    public List<(string, int)> Elements;

    public Serializable_Composition()
    {
        Elements = new List<(string, int)>();
    }

    public Serializable_Composition(Composition composition)
    {
        Elements = new List<(string, int)>();
        foreach (var kvp in composition.Elements)
        {
            Elements.Add((kvp.Key, kvp.Value));
        }
    }
}
