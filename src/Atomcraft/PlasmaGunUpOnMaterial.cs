/*
 * An upward gun takes its bullet cell from the material's Direction offset. It places an upward
 * bullet there if the cell is empty (-1). It then reverts to the up-facing off pixel and always
 * reports true.
 */
using Godot;

namespace Atomcraft;

public class PlasmaGunUpOnMaterial : StaticMaterial {

	public PlasmaGunUpOnMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		Utils.GetDirectionOffset(Direction, out var dx, out var dy);
		var bulletPosX = posX + dx;
		var bulletPosY = posY + dy;
		if (field.Get(bulletPosX, bulletPosY) == -1) {
			field.Set(bulletPosX, bulletPosY, Materials.PLASMA_BULLET_UP);
		}

		field.Set(posX, posY, Materials.PLASMA_GUN_UP_OFF);

		return true;
	}
}
