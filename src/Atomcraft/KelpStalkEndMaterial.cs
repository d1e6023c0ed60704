/*
 * Turns the top of a kelp stalk into a pneumatocyst once it loses support below. While supported,
 * it behaves as a BaseMaterial.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class KelpStalkEndMaterial : BaseMaterial
{
    public KelpStalkEndMaterial(short materialIndex, MaterialType materialType)
        : base(materialIndex, materialType)
    {
    }

    private bool IsKelpUnsupported(int posX, int posY, SimField field)
    {
        Vector2I belowPos = new Vector2I(posX, posY + 1);
        Vector2I belowLeftPos = new Vector2I(posX - 1, posY + 1);
        Vector2I belowRightPos = new Vector2I(posX + 1, posY + 1);

        // Support is a kelp stalk below, below-left or below-right, or sand or silt directly below
        // only. For example, sand at (x-1, y+1) with VOID directly beneath counts as unsupported,
        // while a stalk at (x-1, y+1) counts as support.
        if (field.Get(belowPos.X, belowPos.Y) != Materials.KELP_STALK
            && field.Get(belowLeftPos.X, belowLeftPos.Y) != Materials.KELP_STALK
            && field.Get(belowRightPos.X, belowRightPos.Y) != Materials.KELP_STALK
            && field.Get(belowPos.X, belowPos.Y) != Materials.SAND
            && field.Get(belowPos.X, belowPos.Y) != Materials.SILT)
        {
            return true;
        }

        return false;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (IsKelpUnsupported(posX, posY, field))
        {
            field.Set(posX, posY, Materials.PNEUMATOCYST);
            return true;
        }

        bool didStuff = base.Step(posX, posY, field, tick);
        if (didStuff)
        {
            return true;
        }

        return false;
    }
}
