/*
 * Petal pixels drift sideways while the cell below them is empty, moving one cell left or right
 * into free space on some ticks. Other cases fall back to the base step.
 */
using Godot;

namespace Atomcraft;

public class PetalMaterial : BaseMaterial {

	public PetalMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var rand = RNG.RollPct(posX, posY, tick);
		// Rolls below 64 skip the step entirely, including the base step.
		if (rand < 64) return false;

		if (field.Get(posX, posY + 1) == -1) {
			// The roll modulo 3 picks the drift: 1 tries left, 2 tries right and 0 uses the base
			// step. For example, a roll of 70 gives 1, so the petal moves left if that cell is
			// empty.
			var roll = rand % 3;
			if (roll == 1) {
				var pixel = field.Get(posX, posY);
				if (field.Get(posX - 1, posY) == -1) {
					field.Set(posX - 1, posY, pixel);
					field.Set(posX, posY, -1);
					return true;
				}
			}
			else if (roll == 2) {
				var pixel = field.Get(posX, posY);
				if (field.Get(posX + 1, posY) == -1) {
					field.Set(posX + 1, posY, pixel);
					field.Set(posX, posY, -1);
					return true;
				}
			}
			else {
				return base.Step(posX, posY, field, tick);
			}
		}

		return base.Step(posX, posY, field, tick);
	}
}
