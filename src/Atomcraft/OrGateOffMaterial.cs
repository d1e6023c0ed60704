/*
 * Off-state OR gate. It reads its two diagonal inputs and pushes an off signal into the output
 * cell. It switches itself to the on pixel when at least one input holds a powered wire.
 */
using Godot;

namespace Atomcraft;

public class OrGateOffMaterial : OrGateMaterial {

	public OrGateOffMaterial(short materialIndex, MaterialType materialType)
		: base(materialIndex, materialType) { }

	public override bool Step(int posX, int posY, SimField field, int tick) {
		var (inputALoc, inputBLoc) = GetInputPositions(posX, posY, Direction);
		var outputLoc = GetOutputPosition(posX, posY, Direction);

		var outputPixel = field.Get(outputLoc.X, outputLoc.Y);
		// With an empty output cell (-1), the gate only runs the base step, even if its inputs are
		// powered.
		if (outputPixel == -1) return base.Step(posX, posY, field, tick);
		var outputMat = Utils.ToMaterial(outputPixel);

		var inputAPixel = field.Get(inputALoc.X, inputALoc.Y);
		var inputBPixel = field.Get(inputBLoc.X, inputBLoc.Y);

		// Both inputs powered switches the gate on here; the count check further down covers this
		// case too.
		if (Materials.IsWireOn(inputAPixel) && Materials.IsWireOn(inputBPixel)) {
			field.Set(posX, posY, GetPixelForDirection(Direction, true));
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		// The output is turned off even on a step where the gate itself has just switched on.
		if (outputMat != null && outputMat.TurnsOffInto != null) {
			field.Set(outputLoc.X, outputLoc.Y, outputMat.TurnsOffInto.Value);
			field.SetUpdatedWithinCurrentTick(outputLoc.X, outputLoc.Y);
		}

		var inputAShouldBePowered = Materials.IsWireOn(inputAPixel);
		var inputBShouldBePowered = Materials.IsWireOn(inputBPixel);
		var inputPowerSum = 0;

		if (inputAShouldBePowered) inputPowerSum++;
		if (inputBShouldBePowered) inputPowerSum++;

		// For example, input A powered and B unpowered gives a sum of 1, so the gate becomes its
		// on pixel.
		if (inputPowerSum > 0) {
			field.Set(posX, posY, GetPixelForDirection(Direction, true));
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		return base.Step(posX, posY, field, tick);
	}
}
