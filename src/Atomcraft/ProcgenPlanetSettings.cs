using System;
using System.Collections.Generic;

namespace Atomcraft;

[Serializable]
public class ProcGenPlanetSettings
{
    public int RoomsTall;
    public int RoomsWide;
    public Dictionary<int, string> DefaultStrataRoomTags;
    public List<string> RequiredRooms;
    
    /// <summary>
    /// Returns the tag string for a given depth, or null if not found...with a recursive "fall back to less deep" rule.
    /// </summary>
    /// <param name="depth">The depth to check</param>
    public string GetStrataTagForDepth(int depth)
    {
        // An exact match for the depth wins over any shallower entry.
        string strataTag;
        if (DefaultStrataRoomTags.TryGetValue(depth, out strataTag))
        {
            return strataTag;
        }

        // Walks upward one depth at a time. Keys deeper than the one asked for are never used.
        // With tags at 0 and 3, depth 5 gives the tag for 3 and depth 2 gives the tag for 0.
        for (int _depth = depth - 1; _depth >= 0; _depth--)
        {
            if (DefaultStrataRoomTags.TryGetValue(_depth, out strataTag))
            {
                return strataTag;
            }
        }

        // Returns null when no key at or above this depth exists, for example when the dictionary
        // is empty or the depth is negative.
        return null;
    }
}
