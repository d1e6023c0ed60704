/*
 * Shared geometry and pixel selection for the static NOT gate materials, used by the on and off
 * variants. The gate's facing direction picks an output cell one step ahead and an input cell one
 * step behind. It also picks the on or off pixel id to write back for that facing.
 */
using Godot;

namespace Atomcraft;

public class NotGateMaterial : StaticMaterial {

	public NotGateMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	/// <summary>
	/// Returns the cell one step along the facing, with y growing downward (Up is posY - 1). Any
	/// non-cardinal direction yields the gate's own cell.
	/// </summary>
	protected Vector2I GetOutputPosition(int posX, int posY, EightWayDirection direction) {
		switch (direction) {
			case EightWayDirection.Up:    return new Vector2I(posX, posY - 1);
			case EightWayDirection.Right: return new Vector2I(posX + 1, posY);
			case EightWayDirection.Down:  return new Vector2I(posX, posY + 1);
			case EightWayDirection.Left:  return new Vector2I(posX - 1, posY);
			default:                      return new Vector2I(posX, posY);
		}
	}

	/// <summary>
	/// Returns the cell directly behind the facing, mirroring GetOutputPosition. For example,
	/// facing Right at (5,3) reads (4,3).
	/// </summary>
	protected Vector2I GetInputPositions(int posX, int posY, EightWayDirection direction) {
		switch (direction) {
			case EightWayDirection.Up:    return new Vector2I(posX, posY + 1);
			case EightWayDirection.Right: return new Vector2I(posX - 1, posY);
			case EightWayDirection.Down:  return new Vector2I(posX, posY - 1);
			case EightWayDirection.Left:  return new Vector2I(posX + 1, posY);
			default:                      return new Vector2I(posX, posY);
		}
	}

	/// <summary>
	/// Maps facing and state to a NOT gate pixel id. Directions outside the four cardinal ones fall
	/// back to the Down pixels.
	/// </summary>
	protected short GetPixelForDirection(EightWayDirection direction, bool isOn) {
		switch (direction) {
			case EightWayDirection.Up:
				return isOn ? Materials.NOT_GATE_UP_ON : Materials.NOT_GATE_UP_OFF;
			case EightWayDirection.Right:
				return isOn ? Materials.NOT_GATE_RIGHT_ON : Materials.NOT_GATE_RIGHT_OFF;
			case EightWayDirection.Down:
				return isOn ? Materials.NOT_GATE_DOWN_ON : Materials.NOT_GATE_DOWN_OFF;
			case EightWayDirection.Left:
				return isOn ? Materials.NOT_GATE_LEFT_ON : Materials.NOT_GATE_LEFT_OFF;
			default:
				return isOn ? Materials.NOT_GATE_DOWN_ON : Materials.NOT_GATE_DOWN_OFF;
		}
	}
}
