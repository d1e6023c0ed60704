/*
 * Liquid iron is a LiquidMaterial with no overrides, so all its behaviour is inherited.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class IronLiquidMaterial : LiquidMaterial
{
    public IronLiquidMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }
}
