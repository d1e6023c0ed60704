/*
 * On-state OR gate. When neither diagonal input holds a powered wire, it reverts to its off pixel.
 * Otherwise it converts the output cell to its TurnsOnInto form.
 */
using Godot;

namespace Atomcraft;

public class OrGateOnMaterial : OrGateMaterial {

	public OrGateOnMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var (inputALoc, inputBLoc) = GetInputPositions(posX, posY, Direction);
		var outputLoc = GetOutputPosition(posX, posY, Direction);

		var outputPixel = field.Get(outputLoc.X, outputLoc.Y);
		// An empty output cell (-1) leaves the gate unchanged, even with both inputs unpowered.
		if (outputPixel == -1) return base.Step(posX, posY, field, tick);

		var outputMat = Utils.ToMaterial(outputPixel);

		var inputAPixel = field.Get(inputALoc.X, inputALoc.Y);
		var inputBPixel = field.Get(inputBLoc.X, inputBLoc.Y);

		// Switching off returns at once, so the output is not powered on the step the gate turns
		// off.
		if (!Materials.IsWireOn(inputAPixel) && !Materials.IsWireOn(inputBPixel)) {
			field.Set(posX, posY, GetPixelForDirection(Direction, false));
			field.SetUpdatedWithinCurrentTick(posX, posY);
			return base.Step(posX, posY, field, tick);
		}

		// Output ids with no material or no on form are left untouched.
		if (outputMat != null && outputMat.TurnsOnInto != null) {
			field.Set(outputLoc.X, outputLoc.Y, outputMat.TurnsOnInto.Value);
			field.SetUpdatedWithinCurrentTick(outputLoc.X, outputLoc.Y);
		}

		return base.Step(posX, posY, field, tick);
	}
}
