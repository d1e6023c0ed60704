/*
 * Pairs a grid cell position with the material-window mode that applies to it.
 */
using Godot;

namespace Atomcraft
{
	public struct ProgrammableCellAndMode
	{
		public Vector2I Position;
		public SelectMaterialWindowMode Mode;

		public ProgrammableCellAndMode(Vector2I position, SelectMaterialWindowMode mode)
		{
			Position = position;
			Mode = mode;
		}
	}
}
