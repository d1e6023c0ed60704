/*
 * Network copy of a tool slot, holding only the tool type id read from a SimToolSlot.
 */
using System;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class NetToolSlot
{
    public int ToolTypeId;

    // Constructor for serialization purposes
    public NetToolSlot() { }

    public NetToolSlot(SimToolSlot slot)
    {
        ToolTypeId = slot.ToolTypeId;
    }
}
