/*
 * Full network state of a spaceship, built from its simulation snapshot: its position, one
 * NetSpaceshipInventorySlot per snapshot inventory slot, and a SpaceshipSystemsState constructed
 * from the snapshot's systems state.
 */
using System;
using Godot;

namespace Atomcraft;

[Serializable]
[MessagePack.MessagePackObject(keyAsPropertyName: true)]
public class NetSpaceshipFullState
{
    public Vector2 Position;
    public NetSpaceshipInventorySlot[] InventorySlots;
    public SpaceshipSystemsState SystemsState;

    public NetSpaceshipFullState() { }

    public NetSpaceshipFullState(SimSpaceshipSnapshot spaceshipSnapshot)
    {
        Position = spaceshipSnapshot.Position;
        // The array length equals the snapshot's slot count, so every entry is copied from the
        // matching slot.
        InventorySlots = new NetSpaceshipInventorySlot[spaceshipSnapshot.InventorySlots.Count];
        for (int i = 0; i < InventorySlots.Length; i++)
        {
            if (i < spaceshipSnapshot.InventorySlots.Count)
            {
                InventorySlots[i] = new(spaceshipSnapshot.InventorySlots[i]);
            }
            else
            {
                InventorySlots[i] = new();
            }
        }
        SystemsState = new SpaceshipSystemsState(spaceshipSnapshot.SystemsState);
    }
}
