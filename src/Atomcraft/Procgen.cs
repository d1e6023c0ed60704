/*
 * Holds procedural-generation constants and forwards the strata heights and planet settings to
 * ProcGen_3, so callers do not depend on that class directly. GetBorderDirectionOfTile labels a
 * tile by which edge or corner of a grid it sits on.
 */
using System.Collections.Generic;
using System.Text.Json;
using Godot;

namespace Atomcraft;

public static class ProcGen
{
    // The strata bounds and room settings of the default generator, ProcGen_3.
    public static float TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION => ProcGen_3.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION;
    public static float TOP_OF_SURFACE_IN_GLOBALPOSITION => ProcGen_3.TOP_OF_SURFACE_IN_GLOBALPOSITION;
    public static float TOP_OF_CAVES_IN_GLOBALPOSITION => ProcGen_3.TOP_OF_CAVES_IN_GLOBALPOSITION;
    public static float TOP_OF_CITY_IN_GLOBALPOSITION => ProcGen_3.TOP_OF_CITY_IN_GLOBALPOSITION;
    public static float TOP_OF_DARK_IN_GLOBALPOSITION => ProcGen_3.TOP_OF_DARK_IN_GLOBALPOSITION;
    public static float TOP_OF_LAVA_IN_GLOBALPOSITION => ProcGen_3.TOP_OF_LAVA_IN_GLOBALPOSITION;
    public static ProcGenPlanetSettings CurrentPlanetSettings => ProcGen_3.CurrentPlanetSettings;

    private static string BaseName;
    private static Dictionary<EightWayDirection, List<short[,]>> ChunksByDirection;
    /// <summary>
    /// Rooms are 256 by 128 pixels, which is two by one at 128 pixels per map tile.
    /// </summary>
    public const int MAP_TILE_TO_MAP_PIXEL = 128;
    public const int ROOM_WIDTH_IN_PIXELS = 256;
    public const int ROOM_HEIGHT_IN_PIXELS = 128;
    
    /// <summary>
    /// Corners are tested before edges, so x=0 with y=max_y gives DownLeft and not Left. Interior
    /// tiles return None. When max_x is 0, the x==0 branch wins, so Right is never returned.
    /// </summary>
    private static EightWayDirection GetBorderDirectionOfTile(int x, int y, int max_x, int max_y)
    {
        if (x == 0)
        {
            if (y == 0)
            {
                return EightWayDirection.UpLeft;
            }
            if (y == max_y) 
            {
                return EightWayDirection.DownLeft;
            }
            return EightWayDirection.Left;
        }
        
        if (x == max_x)
        {
            if (y == 0)
            {
                return EightWayDirection.UpRight;
            }
            if (y == max_y) 
            {
                return EightWayDirection.DownRight;
            }
            return EightWayDirection.Right;
        }

        if (y == 0)
        {
            return EightWayDirection.Up;
        }

        if (y == max_y)
        {
            return EightWayDirection.Down;
        }
        return EightWayDirection.None;
    }
}
