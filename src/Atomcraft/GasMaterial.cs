/*
 * Gas behaves as a BaseMaterial except for impacts: OnImpact changes nothing and always returns
 * false.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GasMaterial : BaseMaterial
{
    public GasMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {

    }

    public override bool OnImpact(
        int posX, int posY,
        int impactPosX, int impactPosY,
        SimField field, int tick)
    {
        return false;
    }
}
