/*
 * Green slime is a LiquidMaterial with no overrides, so all its behaviour is inherited.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class GreenSlimeMaterial : LiquidMaterial
{
    public GreenSlimeMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }
}
