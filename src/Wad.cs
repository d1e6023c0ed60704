/*
 * Registry that stores data under sequential integer IDs and unique names, kept in three
 * dictionaries that Add fills together. IDs follow insertion order from 0, so an entry's ID equals
 * the count before it was added. Lookups come as throwing versions and Try versions that report
 * misses instead.
 */
using System.Collections.Generic;
using System;

public class Wad<T> // key-value pairs for storing data objects by *ID* OR *name*
{
    private Dictionary<int, T> IDtoDataType;
    private Dictionary<string, int> NameToID;
    private Dictionary<int, string> IDToName;
    public int Count => IDtoDataType.Values.Count;


    #region CONSTRUCTOR

    public Wad()
    {
        IDtoDataType = new Dictionary<int, T>();
        NameToID = new Dictionary<string, int>();
        IDToName = new Dictionary<int, string>();
    }

    #endregion

    #region TRANSACTIONS

    public void Add(string name, T data)
    {
        // Example: after three adds, the next entry gets id 3. A duplicate name makes NameToID.Add
        // throw ArgumentException after the data entry under the new id is already stored.
        int id = Count; // add one row at the end

        IDtoDataType.Add(id, data);
        NameToID.Add(name, id);
        IDToName.Add(id, name);
    }

    public T Get(int id)
    {
        // A missing id returns default(T) instead of throwing.
        return IDtoDataType.GetValueOrDefault(id);
    }

    public T Get(string name)
    {
        // An unknown name throws KeyNotFoundException from the name lookup.
        int id = GetIDFromName(name);
        return Get(id);
    }

    public string GetNameFromID(int id)
    {
        return IDToName[id];
    }

    public int GetIDFromName(string name)
    {
        return NameToID[name];
    }
    #endregion

    #region TRY TRANSACTIONS

    public bool TryGet(int id, out T result)
    {
        return IDtoDataType.TryGetValue(id, out result);
    }

    public bool TryGet(string name, out T result)
    {
        if (NameToID.TryGetValue(name, out int id))
        {
            return IDtoDataType.TryGetValue(id, out result);
        }
        else
        {
            result = default;
            return false;
        }
    }

    public bool TryGetID(string name, out int result)
    {
        return NameToID.TryGetValue(name, out result);
    }

    public bool TryGetName(int id, out string result)
    {
        return IDToName.TryGetValue(id, out result);
    }

    /// <summary>
    /// The case-insensitive path scans every name and returns the first match in dictionary
    /// enumeration order; a miss yields id 0 with false.
    /// </summary>
    public bool TryGetIDFromName(string name, out int result, bool ignoreCapitalization = false)
    {
        if (ignoreCapitalization)
        {
            foreach (KeyValuePair<string, int> kvp in NameToID)
            {
                if (string.Equals(kvp.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    result = kvp.Value;
                    return true;
                }
            }
            result = 0;
            return false;
        }
        else return NameToID.TryGetValue(name, out result);
    }

    #endregion

    public List<string> GetNames()
    {
        List<string> result = new();

        foreach (KeyValuePair<int, string> kvp in IDToName)
        {
            result.Add(kvp.Value);
        }

        return result;
    }

    /// <summary>
    /// Builds one "id: name" line per entry.
    /// </summary>
    public string ListAll()
    {
        string result = "";

        foreach (KeyValuePair<int, T> kvp in IDtoDataType)
        {
            result += kvp.Key.ToString() + ": " + IDToName[kvp.Key] + "\n";
        }

        return result;
    }
}
