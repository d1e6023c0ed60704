/*
 * Describes one procedurally placed room: its tags, placement limits, neighbour rules for each
 * side, and a grid of material ids loaded from JSON. Apply stamps the room onto flat planet grids.
 * It first remaps the room's stored ids to the ids currently registered in Materials, then clears
 * the room rectangle, and then writes ambient temperature and the remapped materials for each
 * cell.
 */
using System;
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

[Serializable]
public class ProcGenRoom
{
    public string Name;
    public List<string> Tags;
    public ColorSerializable MapColor;
    /// <summary>
    /// With a value of 0 or below the room count is not limited.
    /// </summary>
    public int MaxCount; // Used to limit number of certain rooms; Note that <=0 is equal to "Infinity"
    public int? MinX;
    public int? MaxX;
    public int? MinY;
    public int? MaxY;
    public int Probability;

    public ProcGenExpansionSettings Up;
    public ProcGenExpansionSettings Down;
    public ProcGenExpansionSettings Left;
    public ProcGenExpansionSettings Right;
    
    
    // Determined when the JSON is loaded
    public Dictionary<short, string> MaterialNameLookUpTable;
    
    // Determined loaded when the JSON is loaded.
    public short[,] MaterialTypeIds;

    /// <summary>
    /// True when any of the four sides lists at least one specific room name; RequiredTags are not
    /// checked here.
    /// </summary>
    public bool RequiresAnySpecificAdjacentRooms
    {
        get
        {
            return (Up.SpecificRooms.Count > 0)
            || (Down.SpecificRooms.Count > 0)
            || (Left.SpecificRooms.Count > 0)
            || (Right.SpecificRooms.Count > 0);
        }
    }

    /// <summary>
    /// Every collection gets an empty default, so a room missing these JSON fields still has
    /// non-null lists and a 0×0 material grid.
    /// </summary>
    public ProcGenRoom()
    {
        MaterialNameLookUpTable = new Dictionary<short, string>();
        MaterialTypeIds = new short[0, 0];
        Tags = new List<string>();
        Up = new ProcGenExpansionSettings();
        Down = new ProcGenExpansionSettings();
        Left = new ProcGenExpansionSettings();
        Right = new ProcGenExpansionSettings();
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    private static int FieldIndex(int x, int y, int fieldWidth) 
    {
	    // Row-major index into the flat grids; for example x=3, y=2 with fieldWidth 10 gives 23.
	    return x + (y * fieldWidth);
    } 
    
    /// <summary>
    /// Apply the room's materials and temperature to the planet map location provided.
    /// </summary>
    public void Apply(short[] materialGrid, short[] heatmapGrid, int fieldWidth, RectInt roomExtents)
    {
        // Only ids whose stored name differs from the current registration get an entry; ids whose
        // names match are used unchanged below.
        var materialNameMapping = new Dictionary<short, short>();
        foreach (KeyValuePair<short, string> kvp in MaterialNameLookUpTable)
        {
            short planetTypeId = kvp.Key;
            string material = kvp.Value;
            if (Materials.TryGetBaseMaterial(planetTypeId, out var baseMaterial))
            {
                // already assigned properly
                if (baseMaterial.Name != material)
                {
                    // we need to reassign
                    if (Materials.TryGetBaseMaterialId(material, out var assignedTypeId))
                    {
                        materialNameMapping[planetTypeId] = assignedTypeId;
                    }
                    else
                    {
                        GD.PrintErr($"Material not found: {material}");
                        // -1 marks an unresolvable material, and cells with it are left erased.
                        materialNameMapping[planetTypeId] = -1;
                    }
                }
            }
            else
            {
                GD.PrintErr($"Material not loaded: {material}");
                materialNameMapping[planetTypeId] = -1;
            }
        }
        
        // BEFORE APPLYING THE NEW MATERIALS - WE ERASE ALL MATERIALS IN THAT REGION
        for (int x = 0; x < roomExtents.width; x++)
        {
	        // The whole rectangle is cleared to -1 before any material is written, so empty cells
	        // in the room template do not keep the planet's old materials. roomExtents has to lie
	        // inside the grids, or the index goes out of range.
	        for (int y = 0; y < roomExtents.height; y++)
	        {
	            int xx = roomExtents.min.X + x;
	            int yy = roomExtents.min.Y + y;
            
	            var field_index = FieldIndex(xx, yy, fieldWidth);
	            materialGrid[field_index] = -1;
            }
        }
        
        // NOW APPLY THE NEW MATERIALS
        for (int x = 0; x < roomExtents.width; x++)
        {
	        for (int y = 0; y < roomExtents.height; y++)
	        {
	            int xx = roomExtents.min.X + x;
	            int yy = roomExtents.min.Y + y;
            
	            var field_index = FieldIndex(xx, yy, fieldWidth);
	            // 1. Apply Temperature
	            {
		            // Temperature depends only on the absolute row yy, so every cell in a row gets
		            // the same value.
		            Temperature	temp = Utils.GetAmbientTemperature(yy);
	
		            heatmapGrid[field_index] = (short)temp.Kelvin;
	            }

	            // 2. Apply Materials
	            {
		            var roomCoord = new Vector2I(xx, yy);
		            // Indexed by room-local x,y, so MaterialTypeIds must be at least width by
		            // height; a 0×0 grid from the default constructor throws here unless the
		            // extents are empty.
		            var material = MaterialTypeIds[x, y];
		            if (materialNameMapping.TryGetValue(material, out var remappedMaterial))
		            {
			            material = remappedMaterial;
		            }
		            // An id of -1, whether stored in the template or produced by the remap, leaves
		            // the cell cleared.
		            if (material != -1)
		            {
			            materialGrid[field_index] = material;
		            }
	            }
            }
        }
    }
}
