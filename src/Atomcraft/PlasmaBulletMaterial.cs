/*
 * A plasma bullet travels one cell per step along its Direction. It moves into free or unknown
 * cells and ignites targets that have an Ignition setting. Targets plasma cannot cut destroy it.
 * Any other target cell is cleared and the bullet moves into it.
 */
using System;
using Godot;

namespace Atomcraft;

public class PlasmaBulletMaterial : BaseMaterial {

	public PlasmaBulletMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var curDirIndex = field.Index(posX, posY);

		Utils.GetDirectionOffset(Direction, out var dx, out var dy);
		var nextPosX = posX + dx;
		var nextPosY = posY + dy;
		var nextIndex = field.Index(nextPosX, nextPosY);
		var nextPixel = field.Get(nextIndex);

		// Negative ids are non-material cells; if the bullet cannot shift into them it removes
		// itself.
		if (nextPixel < 0) {
			var shifted = TryShift(posX, posY, Direction, field, tick);
			if (!shifted) {
				field.Set(curDirIndex, -1);
			}

			return shifted;
		}

		var nextMaterial = Utils.ToMaterial(nextPixel);

		if (nextMaterial == null) {
			var shifted = TryShift(posX, posY, Direction, field, tick);
			if (!shifted) {
				field.Set(curDirIndex, -1);
			}

			return shifted;
		}

		// A material with an Ignition setting is set alight and the bullet is consumed.
		if (nextMaterial.Ignition != null) {
			TryIgnite(nextIndex, nextPosX, nextPosY, field, tick);
			field.Set(curDirIndex, -1);
			return true;
		}

		if (!nextMaterial.CanBeCutByPlasma) {
			field.Set(curDirIndex, -1);
			return true;
		}

		// The cuttable cell is cleared first so the shift below has room to move into.
		field.Set(nextIndex, -1);
		return TryShift(posX, posY, Direction, field, tick);
	}
}
