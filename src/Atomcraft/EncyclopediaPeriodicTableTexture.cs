namespace Atomcraft;

/// <summary>
/// Tile source ids of the subatomic particles drawn by EncyclopediaPeriodicTable's TileMapLayer.
/// </summary>
public enum EncyclopediaPeriodicTableTexture
{
	Proton,
	Neutron,
	Electron,
}
