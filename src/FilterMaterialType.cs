/// <summary>
/// Filter settings that allow or block one material phase, or allow all.
/// </summary>
public enum FilterMaterialType
{
	AllowSolids,
	AllowLiquids,
	AllowGases,
	BlockSolids,
	BlockLiquids,
	BlockGases,
	AllowAll,
}
