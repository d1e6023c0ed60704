using System;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
using MessagePack;
using MessagePack.Formatters;
using Godot;

namespace Atomcraft;

// A simple serializable class holding the data of a planet segment
[Serializable]
public class PlanetSegment
{
	public Dictionary<short, string> LookupTable;
	public const int WIDTH = 192;
	public const int HEIGHT = 128;
	public int[] PixelData;
	
	public PlanetSegment() {}

	// Create a lookup table of all unique materials in the bounds of the segment
	// The lookup table also contains the names of the materials and is used when loading the segment
	// to map the material IDs to the new ones in the new world
	public static Dictionary<short, string> CreateMaterialLookupTableForPlanetSegment(int x_origin, int y_origin)
	{
		// Get unique material ids
		HashSet<short> MaterialIds = new HashSet<short>();
		// Scans a 192 by 128 block from the origin, 24576 cells; the set keeps each id once.
		for (int x = x_origin; x < x_origin + WIDTH; ++x)
			for (int y = y_origin; y < y_origin + HEIGHT; ++y)
			{
				short m = Simulation.CurrentState.Field.Get(x, y);
				MaterialIds.Add(m);
			}

		// Make a table of the materials in this section
		Dictionary<short, string> MaterialCodes = new Dictionary<short, string>();
		foreach (short b in MaterialIds)
		{
			BaseMaterial m = Utils.ToMaterial(b);
			// Ids that give no material are left out of the table.
			if (m != null)
			{
				// Add the material and its name to the ids
				MaterialCodes[b] = m.Name;
				// These offset ids get their base material's name appended, e.g. "Name
				// (BaseName)", so different offset ids stay distinguishable by name.
				if (BaseMaterial.IsMatchFilterOffset(b) || BaseMaterial.IsNonMatchFilterOffset(b) || BaseMaterial.IsSensorOffset(b))
				{
					BaseMaterial baseMaterial = Utils.ToMaterial(BaseMaterial.BaseId(b));
					if (baseMaterial != null)
						MaterialCodes[b] += " (" + baseMaterial.Name + ")";
				}
			}
		}

		// Rebuilt in ascending id order, so the table comes out the same for the same content.
		MaterialCodes =
			MaterialCodes.OrderBy(kvp => kvp.Key).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

		return MaterialCodes;
	}
}
