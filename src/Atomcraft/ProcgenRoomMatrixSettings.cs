/*
 * Stores paired x bounds for NPCs in the surface, cave, city and labs strata.
 */
using Godot;

namespace Atomcraft;

public class ProcgenRoomMatrixSettings
{
	public int NpcSurfaceLeftX;
	public int NpcSurfaceRightX;
	
	public int NpcCaveHiX;
	public int NpcCaveLoX;
	
	public int NpcCityHiX;
	public int NpcCityLoX;
	
	public int NpcLabsHiX;
	public int NpcLabsLoX;
}
