using System;
using System.Collections;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// Keeps four maps in step, so each entry is reachable by short id or by name; ids and names are
/// each unique.
/// </summary>
public class DualKeyDictionary<TValue>: IEnumerable<TValue>
{
    // Values keyed by primitive token ID (short)
    private readonly Dictionary<short, TValue> _byIndex = new Dictionary<short, TValue>();

    // Values keyed by name, plus the mapping between IDs and names
    private readonly Dictionary<string, TValue> _byName = new Dictionary<string, TValue>();
    private readonly Dictionary<short, string>  _idToName = new Dictionary<short, string>();
    private readonly Dictionary<string, short>  _nameToId = new Dictionary<string, short>();

    // Add entry with both keys
    public void Add(short index, string name, TValue value)
    {
        // Both keys are checked before any map is written, so a rejected Add leaves all four maps
        // unchanged.
        if (_byIndex.ContainsKey(index))
            throw new ArgumentException($"Index key '{index}' already exists.");

        if (_byName.ContainsKey(name))
            throw new ArgumentException($"Name key '{name}' already exists.");

        _byIndex[index] = value;
        _byName[name]   = value;
        _idToName[index]= name;
        _nameToId[name] = index;
    }

    // Indexer by primitive key (token ID)
    public TValue this[short index]
    {
        // Throws KeyNotFoundException for an absent id; use TryGetValue when the id may be
        // missing.
        get => _byIndex[index];
    }

    // Indexer by name
    public TValue this[string name]
    {
        get => _byName[name];
    }

    // Check and get by index
    public bool TryGetValue(short index, out TValue value)
    {
        return _byIndex.TryGetValue(index, out value);
    }

    // Check and get by name
    public bool TryGetValue(string name, out TValue value)
    {
        return _byName.TryGetValue(name, out value);
    }

    /// <summary>
    /// The value at an id, or default (null for classes) when the id is absent.
    /// </summary>
    public TValue GetValueOrDefault(short index)
    {
        return _byIndex.GetValueOrDefault(index);
    }

    // Retrieve name from a token ID
    public string GetNameFromId(short id)
    {
        _idToName.TryGetValue(id, out var name);
        // Null stands for an unknown id, so callers must check before using the name.
        return name; // returns null if not found
    }

    // Retrieve token ID from a name, optionally ignoring case
    public short? GetIdFromName(string name, bool ignoreCapitalization = false)
    {
        if (!ignoreCapitalization)
        {
            return _nameToId.TryGetValue(name, out var id) ? id : null;
        }

        // Case-insensitive lookup walks every entry and returns the first match, so it costs time
        // in proportion to Count.
        foreach (var kvp in _nameToId)
        {
            if (string.Equals(kvp.Key, name, StringComparison.OrdinalIgnoreCase))
                return kvp.Value;
        }

        return null;
    }

    // Check key existence
    public bool ContainsKey(short index) => _byIndex.ContainsKey(index);
    /// <summary>
    /// Name lookups here are case-sensitive, as in the default string comparer.
    /// </summary>
    public bool ContainsKey(string name) => _byName.ContainsKey(name);

    // Number of entries
    public int Count => _byIndex.Count;

    // Remove by index
    public bool Remove(short index)
    {
        // The value is removed from the id map first, then the name is found through _idToName to
        // clear the other three maps.
        if (_byIndex.TryGetValue(index, out var val))
        {
            _byIndex.Remove(index);
            if (_idToName.TryGetValue(index, out var nm))
            {
                _byName.Remove(nm);
                _nameToId.Remove(nm);
                _idToName.Remove(index);
            }
            return true;
        }
        return false;
    }

    // Remove by name
    public bool Remove(string name)
    {
        if (_byName.TryGetValue(name, out var val))
        {
            _byName.Remove(name);
            if (_nameToId.TryGetValue(name, out var i))
            {
                _byIndex.Remove(i);
                _idToName.Remove(i);
                _nameToId.Remove(name);
            }
            return true;
        }
        return false;
    }

    // Update entry by index
    public void UpdateByIndex(short index, TValue newValue)
    {
        if (!_byIndex.ContainsKey(index))
            throw new KeyNotFoundException($"Index key '{index}' does not exist.");

        // The name map must be updated too, or lookups by name would still return the old value.
        string name = _idToName[index];
        _byIndex[index] = newValue;
        _byName[name]   = newValue;
    }

    /// <summary>
    /// Enumeration follows the id map; both maps hold the same values, so Count and Values match
    /// by-name content.
    /// </summary>
    public IEnumerator<TValue> GetEnumerator()
    {
        // Enumerate over the _byIndex dictionary
        return _byIndex.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    // Key and value enumerables
    public IEnumerable<short> KeysByIndex => _byIndex.Keys;
    public IEnumerable<string> KeysByName => _byName.Keys;
    public IEnumerable<TValue> Values => _byIndex.Values;
}
