using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// Named lists of materials.
/// </summary>
public static class Groupings
{
	/// <summary>
	/// The 118 element names in order of atomic number, so index = atomic number - 1 (0 is "Hydrogen").
	/// They are the names of the element materials, as taken by Materials.ToMaterialTypeId.
	/// </summary>
	public static List<string> AllElements { get; } = GetAllElements();

	private static List<string> GetAllElements()
	{
		var elements = new List<string>();
		for (int atomicNumber = 1; atomicNumber <= Consts.ELEMENT_COUNT; atomicNumber++)
		{
			elements.Add(Atoms.AtomicNumberToElementName[atomicNumber]);
		}
		return elements;
	}
}
