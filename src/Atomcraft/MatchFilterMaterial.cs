/*
 * Static material whose impact handler returns false without acting, in place of the static base's
 * impact handling.
 */
using Godot;

namespace Atomcraft;

public class MatchFilterMaterial : StaticMaterial
{
    public MatchFilterMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {

    }

    public override bool OnImpact(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field, int tick)
    {
        return false;
    }
}
