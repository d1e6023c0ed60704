using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft;

/// <summary>
/// Used to serialize the player's inventory when names (not IDs) are relevant. 
/// Sometimes, when transferring items and inventories between different saves
/// or game versions, the ID of a particular material might not be consistent,
/// so we use the name instead.
/// </summary>
[System.Serializable]
[MessagePackObject(true)]
public class SaveData_NamedInventorySlot
{
    public string MaterialTypeName;
    public int Amount;

    public SaveData_NamedInventorySlot()
    {
        MaterialTypeName = string.Empty;
        Amount = 0;
    }

    public SaveData_NamedInventorySlot(SaveData_NamedInventorySlot slot)
    {
        this.MaterialTypeName = slot.MaterialTypeName;
        this.Amount = slot.Amount;
    }

    public SaveData_NamedInventorySlot(SimInventorySlot slot)
    {
        // Unknown material ids become an empty name with amount 0 instead of throwing.
        if (!Materials.TryGetBaseMaterial(slot.MaterialTypeId, out var bm)) {
            MaterialTypeName = string.Empty;
            Amount = 0;
            return;
        }

        // Stores the name, not the id, so slots survive material id changes across saves.
        MaterialTypeName = bm.Name;
        Amount = slot.Amount;
    }

    public SaveData_NamedInventorySlot(SimSpaceshipInventorySlot slot)
    {
        // Same fallback as the SimInventorySlot overload: unknown ids give an empty slot.
        if (!Materials.TryGetBaseMaterial(slot.MaterialTypeId, out var bm)) {
            MaterialTypeName = string.Empty;
            Amount = 0;
            return;
        }

        MaterialTypeName = bm.Name;
        Amount = slot.Amount;
    }
}
