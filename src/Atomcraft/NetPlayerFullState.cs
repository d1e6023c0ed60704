/*
 * Builds the full network description of one player from its simulation snapshot and its live
 * avatar: id, name, world position, every slot array and the avatar's look. The slot arrays are
 * copied into SaveData entries. The tool, gear and equipment arrays always have fixed lengths,
 * padded with default entries or cut short to fit.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class NetPlayerFullState
{
    public int PlayerID;
    public string Username;
    public Vector2 Position;
    public SaveData_InventorySlot[] InventorySlots;
    public SaveData_ToolSlot[] ToolSlots;
    public SaveData_ToolSlot[] GearSlots;
    public SaveData_ToolSlot[] EquipmentSlots;
    public SerializableAvatarSettings AvatarSettings;

    public NetPlayerFullState() { }

    public NetPlayerFullState(SimPlayerSnapshot playerSnapshot)
    {
        PlayerID = playerSnapshot.PlayerId;
        Username = playerSnapshot.PlayerName;

        // Position and avatar settings come from the avatar node, so an avatar must exist for this
        // player when the constructor runs.
        Avatar avatar = Avatars.GetAvatar(playerSnapshot.PlayerId);
        Position = avatar.GlobalPosition;

        // Sized from the snapshot, so the inventory array always matches the snapshot's slot
        // count.
        InventorySlots = new SaveData_InventorySlot[playerSnapshot.InventorySlots.Count];
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            if (i < playerSnapshot.InventorySlots.Count)
            {
                InventorySlots[i] = new(playerSnapshot.InventorySlots[i]);
            }
            else
            {
                InventorySlots[i] = new();
            }
        }

        // Always 8 entries: a snapshot with 6 tool slots yields 6 copies and 2 default entries,
        // and one with 10 keeps only the first 8.
        ToolSlots = new SaveData_ToolSlot[8];
        for (int i = 0; i < ToolSlots.Length; i++)
        {
            if (i < playerSnapshot.ToolSlots.Length)
            {
                ToolSlots[i] = new(playerSnapshot.ToolSlots[i]);
            }
            else
            {
                ToolSlots[i] = new();
            }
        }

        // Fixed at 3 entries, padded or cut short like the tool slots.
        GearSlots = new SaveData_ToolSlot[3];
        for (int i = 0; i < GearSlots.Length; i++)
        {
            if (i < playerSnapshot.GearSlots.Length)
            {
                GearSlots[i] = new(playerSnapshot.GearSlots[i]);
            }
            else
            {
                GearSlots[i] = new();
            }
        }

        // Fixed at 32 entries, padded or cut short like the tool slots.
        EquipmentSlots = new SaveData_ToolSlot[32];
        for (int i = 0; i < EquipmentSlots.Length; i++)
        {
            if (i < playerSnapshot.EquipmentSlots.Length)
            {
                EquipmentSlots[i] = new(playerSnapshot.EquipmentSlots[i]);
            }
            else
            {
                EquipmentSlots[i] = new();
            }
        }

        AvatarSettings = new SerializableAvatarSettings(avatar.Settings);
    }
}
