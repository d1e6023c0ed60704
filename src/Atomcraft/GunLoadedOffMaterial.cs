/*
 * A loaded gun that is off does nothing by itself: Step skips the wire check and always returns
 * true.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GunLoadedOffMaterial : GunLoadedMaterial
{
    public GunLoadedOffMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        return true;
    }
}
