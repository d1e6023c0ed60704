/*
 * Off-state NOT gate. Each step it pushes an off signal into its output cell. When the input cell
 * behind it holds no powered wire, it switches itself to the on pixel. It then defers to the
 * static base step.
 */
using Godot;

namespace Atomcraft;

public class NotGateOffMaterial : NotGateMaterial {

	public NotGateOffMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	/// <summary>
	/// An empty cell (-1) and ids with no material are skipped, as are materials without a
	/// TurnsOffInto form. Marking the changed cell keeps it from acting again this tick.
	/// </summary>
	private void TryOutput(SimField field, Vector2I outputPos) {
		var outputPixel = field.Get(outputPos.X, outputPos.Y);

		if (outputPixel == -1) return;

		var targetMat = Utils.ToMaterial(outputPixel);
		if (targetMat == null) return;

		if (targetMat.TurnsOffInto != null) {
			field.Set(outputPos.X, outputPos.Y, targetMat.TurnsOffInto.Value);
			field.SetUpdatedWithinCurrentTick(outputPos.X, outputPos.Y);
		}
	}

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var inputPos = GetInputPositions(posX, posY, Direction);
		var outputPos = GetOutputPosition(posX, posY, Direction);

		TryOutput(field, outputPos);

		var inputPixel = field.Get(inputPos.X, inputPos.Y);
		// Inversion: an unpowered input turns this gate on.
		if (!Materials.IsWireOn(inputPixel)) {
			field.Set(posX, posY, GetPixelForDirection(Direction, true));
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		return base.Step(posX, posY, field, tick);
	}
}
