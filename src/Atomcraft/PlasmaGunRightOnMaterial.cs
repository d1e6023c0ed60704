/*
 * On each step a firing rightward gun places a bullet at posX + 1 when that cell is empty (-1). It
 * then switches back to its right-facing off pixel and reports true.
 */
using Godot;

namespace Atomcraft;

public class PlasmaGunRightOnMaterial : StaticMaterial {

	public PlasmaGunRightOnMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var bulletPosX = posX + 1;
		var bulletPosY = posY;
		if (field.Get(bulletPosX, bulletPosY) == -1) {
			field.Set(bulletPosX, bulletPosY, Materials.PLASMA_BULLET_RIGHT);
		}

		field.Set(posX, posY, Materials.PLASMA_GUN_RIGHT_OFF);

		return true;
	}
}
