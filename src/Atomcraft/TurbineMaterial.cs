/*
 * Static block that produces power when struck from directly above or below. It asks Utils for the
 * direction of the impact and reverses it. If the cell one step from the impact point in that
 * reversed direction is empty, it calls SwapWithTarget with its own index and that cell, then adds
 * 0.2 to the power grid.
 */
using System;

namespace Atomcraft;

public class TurbineMaterial(short materialIndex, MaterialType materialType) : StaticMaterial(materialIndex, materialType)
{
	public override bool Step(int posX, int posY, SimField field, int tick)
	{
		return base.Step(posX, posY, field, tick);
	}

	public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY,
		SimField field, int tick)
	{
		var anyMoved = false;
		// Side and diagonal impacts are ignored.
		if (impactPosX != posX || !(impactPosY == posY - 1 || impactPosY == posY + 1)) return false;

		var otherMat = field.Get(impactPosX, impactPosY);
		// Impacters that Materials does not map to a base material cause nothing.
		if (!Materials.HasBaseMaterial(otherMat)) return false;

		// we take the opposite direction of the impact and we move the mat to that direction.
		var impactDirection = Utils.GetDirectionOfPositionRelateToOrigin(impactPosX, impactPosY, posX, posY);
		var oppositeOfTheImpact = Utils.GetOppositeDirection(impactDirection);
		Utils.GetDirectionOffset(oppositeOfTheImpact, out var offsetX, out var offsetY);
		var finalX = impactPosX + offsetX;
		var finalY = impactPosY + offsetY;
		if (field.Get(finalX, finalY) == Materials.EMPTY)
		{
			var impacterIndex = field.Index(posX, posY);
			var targetIndex = field.Index(finalX, finalY);
			SwapWithTarget(impacterIndex, posX, posY, targetIndex, finalX, finalY, field, tick);
			anyMoved = true;
		}

		if (anyMoved) Simulation.AddElectricityToPowerGrid(0.2f);

		return anyMoved;
	}
}
