/*
 * A falling rubber pixel that shifts down while it can. When blocked, it fires the target's impact
 * handler. If the cell still holds rubber-down, it bounces by turning into a left, right or up
 * rubber pixel based on which side neighbours are solid.
 */
using Godot;

namespace Atomcraft;

public class RubberDownMaterial : BaseMaterial {

	public RubberDownMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var didShift = TryShift(posX, posY, EightWayDirection.Down, field, tick);

		if (!didShift) {
			var targetPosX = posX;
			var targetPosY = posY + 1;
			var target = Utils.ToMaterial(field.Get(targetPosX, targetPosY));

			var hasImpacted = target.OnImpact(posX, posY, targetPosX, targetPosY, field, tick);
			// The impact may have moved or replaced this pixel; if the cell no longer holds
			// rubber-down, stop here.
			if (field.Get(posX, posY) != Materials.RUBBER_DOWN) return false;

			var leftPosX = posX - 1;
			var leftPosY = posY;

			var rightPosX = posX + 1;
			var rightPosY = posY;

			var leftPixel = field.Get(leftPosX, leftPosY);
			var rightPixel = field.Get(rightPosX, rightPosY);

			var isSolidLeft = Utils.IsSolidOrStatic(leftPixel);
			var isSolidRight = Utils.IsSolidOrStatic(rightPixel);

			// A solid or static cell on the left only deflects the pixel right; one on the right
			// only deflects it left.
			if (isSolidLeft && !isSolidRight) {
				field.Set(posX, posY, Materials.RUBBER_RIGHT);
				field.SetUpdatedWithinCurrentTick(posX, posY);
				return true;
			}

			if (!isSolidLeft & isSolidRight) {
				field.Set(posX, posY, Materials.RUBBER_LEFT);
				field.SetUpdatedWithinCurrentTick(posX, posY);
				return true;
			}

			// Both sides solid or both open: bounce straight up.
			field.Set(posX, posY, Materials.RUBBER_UP);
			field.SetUpdatedWithinCurrentTick(posX, posY);
			return true;
		}

		return true;
	}
}
