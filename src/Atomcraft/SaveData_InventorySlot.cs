using MessagePack;

namespace Atomcraft;

/// <summary>
/// Used to serialize the player's inventory.
/// 
/// These are exactly the same fields as SimInventorySlot. The only difference is that SimInventorySlot 
/// stores material type as an int, which is more performant in gameplay but doesn't work if it needs to 
/// be serialized and deserialized on a different session. This uses SaveData_InventorySlot to avoid that 
/// issue.
/// </summary>
[System.Serializable]
[MessagePackObject(true)]
public class SaveData_InventorySlot
{
    /// <summary>
    /// -1 from the default constructor marks an empty slot.
    /// </summary>
    public short MaterialTypeId;
    public int Amount;

    public SaveData_InventorySlot()
    {
        MaterialTypeId = -1;
        Amount = 0;
    }

    /// <summary>
    /// Copy constructor; a null slot throws.
    /// </summary>
    public SaveData_InventorySlot(SaveData_InventorySlot slot)
    {
        this.MaterialTypeId = slot.MaterialTypeId;
        this.Amount = slot.Amount;
    }

    /// <summary>
    /// Copies the numeric id as is, so it is only valid against the same material table.
    /// </summary>
    public SaveData_InventorySlot(SimInventorySlot slot)
    {
        this.MaterialTypeId = slot.MaterialTypeId;
        this.Amount = slot.Amount;
    }
}
