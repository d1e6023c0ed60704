/*
 * Holds a required count and a list of material costs, which starts empty.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public class SpaceshipSystemMaterialCost
{
    public int NumberOfCostsRequired;
	public List<MaterialCost> MaterialCosts = new List<MaterialCost>();
}
