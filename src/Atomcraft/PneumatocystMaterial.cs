/*
 * While the cell below is empty, the pixel takes the base step. When resting on something, it
 * occasionally swaps places with a liquid beside it, trying the cell at posX + 1 before posX - 1.
 */
using Godot;

namespace Atomcraft;

public class PneumatocystMaterial : BaseMaterial {

	public PneumatocystMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		if (field.Get(posX, posY + 1) == -1) {
			return base.Step(posX, posY, field, tick);
		}

		var rand = RNG.RollPct(posX, posY, tick);
		// Only rolls of 96 or above continue; below that the step ends with no movement.
		if (rand < 96) return false;

		// Of those, rolls divisible by 3 try a swap. Here leftPixel holds the cell at posX + 1 and
		// rightPixel the cell at posX - 1.
		if (rand % 3 == 0) {
			var rightPixel = field.Get(posX - 1, posY);
			var leftPixel = field.Get(posX + 1, posY);

			if (leftPixel >= 0 && Materials.IsLiquid(leftPixel)) {
				var rising = field.Get(posX, posY);
				field.Set(posX + 1, posY, rising);
				field.Set(posX, posY, leftPixel);
				return true;
			}

			if (rightPixel >= 0 && Materials.IsLiquid(rightPixel)) {
				var rising = field.Get(posX, posY);
				field.Set(posX - 1, posY, rising);
				field.Set(posX, posY, rightPixel);
				return true;
			}
		}

		return base.Step(posX, posY, field, tick);
	}
}
