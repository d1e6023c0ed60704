namespace Atomcraft;

/// <summary>
/// The size of the game's view at zoom 1, in simulation cells: the default display resolution
/// (1920 x 1080) divided by the cell size of 8, so 240 x 135 cells.
/// </summary>
public static class GameConstants
{
	public static float Game_WidthInCells => Consts.DEFAULT_RESOLUTION.X / Game.CELL_SIZE;
	public static float Game_HeightInCells => Consts.DEFAULT_RESOLUTION.Y / Game.CELL_SIZE;
}
