using System.Collections.Generic;
using Godot;

namespace Atomcraft;

/// <summary>
/// Periodic-table data of the 118 elements: the series each belongs to and its symbol icon. Init runs
/// in Game._Ready; nothing here is usable before it.
/// </summary>
public static class Elements
{
	/// <summary>
	/// Keyed by atomic number, 1 to 118.
	/// </summary>
	public static Dictionary<int, PeriodicTableSeries> SeriesByAtomicNumber { get; private set; }

	/// <summary>
	/// The element symbol art of the periodic table, keyed by atomic number.
	/// </summary>
	private static Dictionary<int, Texture2D> IconsByAtomicNumber;

	public static void Init()
	{
		SeriesByAtomicNumber = new Dictionary<int, PeriodicTableSeries>();
		IconsByAtomicNumber = new Dictionary<int, Texture2D>();
		for (int atomicNumber = 1; atomicNumber <= Consts.ELEMENT_COUNT; atomicNumber++)
		{
			SeriesByAtomicNumber[atomicNumber] = GetSeries(atomicNumber);
			// Same art as the progression window's periodic table.
			string name = Groupings.AllElements[atomicNumber - 1].ToLower();
			IconsByAtomicNumber[atomicNumber] = GD.Load<Texture2D>($"res://Art/PeriodicTable/element_symbol_{name}.png");
		}
		GD.Print($"Elements: Init - {SeriesByAtomicNumber.Count} elements");
	}

	/// <summary>
	/// The symbol icon of the element a material is made of; every form of an element (e.g. "Hydrogen Gas")
	/// gives that element's icon. The material must be an element, as in ElementNameToAtomicNumber.
	/// </summary>
	public static Texture2D GetElementIcon(short materialTypeId)
	{
		int atomicNumber = Atoms.ElementNameToAtomicNumber[materialTypeId.ToMaterialName()];
		return IconsByAtomicNumber[atomicNumber];
	}

	private static PeriodicTableSeries GetSeries(int atomicNumber)
	{
		return atomicNumber switch
		{
			3 or 11 or 19 or 37 or 55 or 87 => PeriodicTableSeries.AlkaliMetals,
			4 or 12 or 20 or 38 or 56 or 88 => PeriodicTableSeries.AlkalineEarthMetals,
			>= 57 and <= 71 => PeriodicTableSeries.Lanthanides,
			>= 89 and <= 103 => PeriodicTableSeries.Actinides,
			(>= 21 and <= 30) or (>= 39 and <= 48) or (>= 72 and <= 80) or (>= 104 and <= 108) or 112 => PeriodicTableSeries.TransitionMetals,
			13 or 31 or 49 or 50 or 81 or 82 or 83 or 84 => PeriodicTableSeries.PostTransitionMetals,
			5 or 14 or 32 or 33 or 51 or 52 or 85 => PeriodicTableSeries.Metalloids,
			1 or 6 or 7 or 8 or 9 or 15 or 16 or 17 or 34 or 35 or 53 => PeriodicTableSeries.ReactiveNonmetals,
			2 or 10 or 18 or 36 or 54 or 86 => PeriodicTableSeries.NobleGases,
			// 109 to 111 and 113 to 118: too short-lived for their chemistry to be known.
			_ => PeriodicTableSeries.Unknown,
		};
	}
}
