/*
 * A loaded gun that is on tries to shoot in its direction every step. TryShoot's result is
 * ignored, and Step always returns true.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GunLoadedOnMaterial : GunLoadedMaterial
{
    public GunLoadedOnMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        CardinalDirection direction = Utils.ToCardinalDirection(Direction);
        TryShoot(posX, posY, direction, field, tick);
        return true;
    }
}
