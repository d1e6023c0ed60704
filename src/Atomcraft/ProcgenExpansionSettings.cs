/*
 * One side's rules for expanding a room: allowed specific room names and required tags, both empty
 * by default.
 */
using System;
using System.Collections.Generic;

namespace Atomcraft;

[Serializable]
public class ProcGenExpansionSettings
{
    public List<string> SpecificRooms;
    public List<string> RequiredTags;

    public ProcGenExpansionSettings()
    {
        SpecificRooms = new List<string>();
        RequiredTags = new List<string>();
    }
}
