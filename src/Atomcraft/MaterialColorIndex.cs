/*
 * Caches each material type's color sampler, base color and presence flag in arrays indexed by
 * type id, so per-pixel color lookups skip the material lookup. Build must run before TryGetColor,
 * whose arrays start null. TryGetColor returns false for -1 and for ids that are out of range or
 * have no material, and yellow for ids that IsNormal rejects.
 */
namespace Atomcraft;

using Godot;
using Godot.Collections;
using System.Runtime.CompilerServices;

public static class MaterialColorIndex
{
	static ColorSampler[]	Samplers			= null!;
	static Color[]			BaseColors			= null!;
	static bool[]			HasMaterial			= null!;

	public static void Build(int materialCount)
	{
		Samplers		= new ColorSampler[materialCount];
		BaseColors		= new Color[materialCount];
		HasMaterial		= new bool[materialCount];

		for (int i = 0; i < materialCount; i++)
		{
			var baseMaterial = Utils.ToMaterial((short) i);
			if (baseMaterial != null)
			{
				HasMaterial[i] = true;
				Samplers[i] = baseMaterial.ColorSampler;
				BaseColors[i] = baseMaterial.Color;
			}
		}
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static bool TryGetColor(short materialTypeId, int x, int y, int tick, out Color color)
	{
		if (materialTypeId == -1)
		{
			color = default;
			return false;
		}

		if (!BaseMaterial.IsNormal(materialTypeId))
		{
			// Yellow to make it pop out
			color = Colors.Yellow;
			return true;
		}

		if (materialTypeId < 0 || materialTypeId >= Samplers.Length)
		{
			color = default;
			return false;
		}

		if (!HasMaterial[materialTypeId])
		{
			color = default;
			return false;
		}

		var sampler = Samplers[materialTypeId];
		// A material without a sampler falls back to its fixed base color, so its pixels ignore x,
		// y and tick.
		color = sampler != null ? sampler(x, y, tick) : BaseColors[materialTypeId];

		return true;
	}
}
