/*
 * Shared layout for the static OR gate materials. A gate faces one direction, emits into the cell
 * ahead of it and reads two diagonal cells behind it. The on and off variants call these helpers
 * with their Direction and write the matching pixel back into the field.
 */
using Godot;

namespace Atomcraft;

public class OrGateMaterial : StaticMaterial {

	public OrGateMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	/// <summary>
	/// The output cell is one step along the facing, with y increasing downward. Unknown directions
	/// return the gate's own cell.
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
	/// The two inputs are the diagonal cells on the back side of the gate. For example, facing Up
	/// at (5,5) reads (4,6) and (6,6), and facing Right reads (4,4) and (4,6). Non-cardinal
	/// directions return the gate's own cell twice.
	/// </summary>
	protected (Vector2I A, Vector2I B) GetInputPositions(int posX, int posY, EightWayDirection direction) {
		switch (direction) {
			case EightWayDirection.Up:    return (new Vector2I(posX - 1, posY + 1), new Vector2I(posX + 1, posY + 1));
			case EightWayDirection.Right: return (new Vector2I(posX - 1, posY - 1), new Vector2I(posX - 1, posY + 1));
			case EightWayDirection.Down:  return (new Vector2I(posX + 1, posY - 1), new Vector2I(posX - 1, posY - 1));
			case EightWayDirection.Left:  return (new Vector2I(posX + 1, posY + 1), new Vector2I(posX + 1, posY - 1));
			default:                      return (new Vector2I(posX, posY), new Vector2I(posX, posY));
		}
	}

	/// <summary>
	/// Picks the OR gate pixel id for a facing and state. Any direction outside the four cardinal
	/// ones uses the Down pixels.
	/// </summary>
	protected short GetPixelForDirection(EightWayDirection direction, bool isOn) {
		switch (direction) {
			case EightWayDirection.Up:
				return isOn ? Materials.OR_GATE_UP_ON : Materials.OR_GATE_UP_OFF;
			case EightWayDirection.Right:
				return isOn ? Materials.OR_GATE_RIGHT_ON : Materials.OR_GATE_RIGHT_OFF;
			case EightWayDirection.Down:
				return isOn ? Materials.OR_GATE_DOWN_ON : Materials.OR_GATE_DOWN_OFF;
			case EightWayDirection.Left:
				return isOn ? Materials.OR_GATE_LEFT_ON : Materials.OR_GATE_LEFT_OFF;
			default:
				return isOn ? Materials.OR_GATE_DOWN_ON : Materials.OR_GATE_DOWN_OFF;
		}
	}
}
