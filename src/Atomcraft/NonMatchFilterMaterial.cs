/*
 * A static material whose impact handler always returns false, so impacts against it report no
 * effect.
 */
using Godot;

namespace Atomcraft;

public class NonMatchFilterMaterial : StaticMaterial {

	public NonMatchFilterMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool OnImpact(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field,
		int tick
	) {
		return false;
	}
}
