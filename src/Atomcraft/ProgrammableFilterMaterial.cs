/*
 * A static filter that lets an impacting pixel pass through when a pixel of the same id sits
 * directly left or right of the filter. The impacter is swapped into the cell on the far side of
 * the filter. That cell is reached by applying an offset derived from the two positions.
 */
using Godot;

namespace Atomcraft;

public class ProgrammableFilterMaterial : StaticMaterial {

	public ProgrammableFilterMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool OnImpact(int impacterPosX, int impacterPosY, int impactPosX, int impactPosY, SimField field,
		int tick
	) {
		// Impacts from the same row are ignored, so only vertical or diagonal approaches can pass.
		if (impacterPosY == impactPosY) return false;
		var localIndex = field.Index(impacterPosX, impacterPosY);
		var filterVal = field.Get(localIndex);
		var filterMat = Utils.ToMaterial(filterVal);
		if (filterMat == null) return false;


		// The offset is the opposite of the direction computed between the filter and impacter
		// positions. It is added to the filter position to find the far-side cell.
		Utils.GetDirectionOffset(Utils.GetOppositeDirection(
				Utils.GetDirectionOfPositionRelateToOrigin(
					impactPosX, impactPosY, impacterPosX, impacterPosY)),
			out var offX, out var offY);

		var impactedPosX = impactPosX + offX;
		var impactedPosY = impactPosY + offY;

		var impactedIndex = field.Index(impactedPosX, impactedPosY);
		var impactedVal = field.Get(impactedIndex);

		// Passing requires the far-side cell to be empty (-1).
		if (impactedVal == -2 || impactedVal != -1) return false;

		var left = field.Get(impactPosX - 1, impactPosY);
		var right = field.Get(impactPosX + 1, impactPosY);

		var leftPixel = Utils.ToMaterial(left);
		var rightPixel = Utils.ToMaterial(right);

		var has_left_in_line = leftPixel != null;
		var has_right_in_line = rightPixel != null;
		// With no material on either side of the filter, there is nothing to match against.
		if (!has_left_in_line && !has_right_in_line) return false;

		var shouldMove = false;

		if (has_left_in_line) {
			if (filterVal == left) {
				shouldMove = true;
			}
		}

		if (has_right_in_line) {
			if (filterVal == right) {
				shouldMove = true;
			}
		}

		// A match on either side is enough. The impacter then takes the far-side cell via
		// SwapWithTarget and the impact reports true.
		if (shouldMove) {
			BaseMaterial.SwapWithTarget(localIndex, impacterPosX, impacterPosY, impactedIndex, impactedPosX,
				impactedPosY,
				field, tick);
			return true;
		}

		return false;
	}
}
