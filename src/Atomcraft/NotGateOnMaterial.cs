/*
 * On-state NOT gate. Each step it pushes an on signal into its output cell. It switches itself to
 * the off pixel once the input cell behind it holds a powered wire.
 */
using Godot;

namespace Atomcraft;

public class NotGateOnMaterial : NotGateMaterial {

	public NotGateOnMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	/// <summary>
	/// Converts the output cell to its TurnsOnInto form if it has one. Empty cells (-1) and ids
	/// with no material are skipped. The change is marked so the cell is not reprocessed this tick.
	/// </summary>
	private void TryOutput(SimField field, Vector2I outputPos) {
		var outputPixel = field.Get(outputPos.X, outputPos.Y);

		if (outputPixel == -1) return;

		var targetMat = Utils.ToMaterial(outputPixel);
		if (targetMat == null) return;

		if (targetMat.TurnsOnInto != null) {
			field.Set(outputPos.X, outputPos.Y, targetMat.TurnsOnInto.Value);
			field.SetUpdatedWithinCurrentTick(outputPos.X, outputPos.Y);
		}
	}

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var inputPos = GetInputPositions(posX, posY, Direction);
		var outputPos = GetOutputPosition(posX, posY, Direction);

		// Output is driven before the input is read, so a gate that turns off on this step still
		// emits one on signal.
		TryOutput(field, outputPos);

		var inputPixel = field.Get(inputPos.X, inputPos.Y);
		if (Materials.IsWireOn(inputPixel)) {
			field.Set(posX, posY, GetPixelForDirection(Direction, false));
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		return base.Step(posX, posY, field, tick);
	}
}
