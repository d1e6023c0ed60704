/*
 * Stores one saved tool type ID, with -1 meaning an empty slot; MessagePack serializes it keyed by
 * member name.
 */
using MessagePack;
using Godot;
using System;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class SaveData_ToolSlot
{
    public int ToolTypeId;

    public SaveData_ToolSlot()
    {
        ToolTypeId = -1;  
    }

    public SaveData_ToolSlot(SimToolSlot slot)
    {
        // A null slot is logged and saved as empty.
        if (slot == null)
        {
            GD.Print("SimToolSlot is null, setting ToolTypeId to -1");
            ToolTypeId = -1;
            return;
        }
        ToolTypeId = slot.ToolTypeId;
    }

}
