/*
 * Registers a fixed set of material audio types at startup and exposes their integer ids through
 * the static fields. Init must run before Get or Set, since both read the dictionary that Init
 * creates. Ids follow registration order, so SOLID_MATERIAL is 0, LIQUID_MATERIAL 1,
 * METAL_MATERIAL 2 and ROCK_MATERIAL 3. When an id is missing, Get returns a fresh default
 * MaterialAudioType and Set changes nothing, and both log an error.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public static class MaterialAudioTypes {
	private static Dictionary<int, MaterialAudioType> Dict;

	public static int SOLID_MATERIAL;
	public static int METAL_MATERIAL;
	public static int ROCK_MATERIAL;
	public static int LIQUID_MATERIAL;

	public static MaterialAudioType Get(int materialId) {
		if (Dict.TryGetValue(materialId, out var audioType)) {
			return audioType;
		}

		GD.PrintErr($"MaterialAudioTypes: Attempted to get audio type for material ID {materialId}, but it does not exist in the dictionary.");

		// An unknown id yields a new default instance rather than null, so callers always get an
		// object back.
		return new MaterialAudioType();
	}

	/// <summary>
	/// Set only replaces existing entries; the only place new ids are created is
	/// AddMaterialAudioType, during Init.
	/// </summary>
	public static void Set(int materialId, MaterialAudioType materialAudioType) {
		if (Dict.ContainsKey(materialId)) {
			Dict[materialId] = materialAudioType;
		}
		else {
			GD.PrintErr($"MaterialAudioTypes: Attempted to set audio type for material ID {materialId}, but it does not exist in the dictionary.");
		}
	}

	/// <summary>
	/// Init builds a new dictionary each time it runs, so calling it again drops any Set overrides
	/// and hands out the same ids again.
	/// </summary>
	public static void Init() {
		Dict = new();

		SOLID_MATERIAL = AddMaterialAudioType(new MaterialAudioType {
			LoopBigAudioCueTypeId = AudioCueTypes.SOLID_FALL_LOOP_BIG,
			LoopSmallAudioCueTypeId = AudioCueTypes.SOLID_FALL_LOOP_SMALL,
			SingleAudioCueTypeIds = new[] { AudioCueTypes.SOLID_FALL_SINGLE },
		});

		LIQUID_MATERIAL = AddMaterialAudioType(new MaterialAudioType {
			LoopBigAudioCueTypeId = AudioCueTypes.LIQUID_FALL_LOOP_BIG,
			LoopSmallAudioCueTypeId = AudioCueTypes.LIQUID_FALL_LOOP_SMALL,
			SingleAudioCueTypeIds = new[] { AudioCueTypes.LIQUID_FALL_SINGLE },
		});

		METAL_MATERIAL = AddMaterialAudioType(new MaterialAudioType {
			LoopBigAudioCueTypeId = AudioCueTypes.METAL_FALL_LOOP_BIG,
			LoopSmallAudioCueTypeId = AudioCueTypes.METAL_FALL_LOOP_SMALL,
			SingleAudioCueTypeIds = new[] { AudioCueTypes.METAL_FALL_SINGLE },
		});

		ROCK_MATERIAL = AddMaterialAudioType(new MaterialAudioType {
			LoopBigAudioCueTypeId = AudioCueTypes.ROCK_FALL_LOOP_BIG,
			LoopSmallAudioCueTypeId = AudioCueTypes.ROCK_FALL_LOOP_SMALL,
			SingleAudioCueTypeIds = new[] { AudioCueTypes.ROCK_FALL_SINGLE },
		});
	}

	// Save the audio types to JSON
	private static void SaveMaterialAudioTypes() {
		Serializable_MaterialAudioType solidAudioType = new() {
			LoopBigAudioCueTypeName = "SFX_Solid_Loop_Big",
			LoopSmallAudioCueTypeName = "SFX_Solid_Loop_Small",
			SingleAudioCueTypeNames = new List<string> { "SFX_Solid_Single" },
		};

		FileManager.SaveMaterialAudioType("user://Sounds/SolidMaterialAudioType.json", solidAudioType);

		Serializable_MaterialAudioType liquidAudioType = new() {
			LoopBigAudioCueTypeName = "SFX_Liquid_Loop_Big",
			LoopSmallAudioCueTypeName = "SFX_Liquid_Loop_Small",
			SingleAudioCueTypeNames = new List<string> { "SFX_Liquid_Single" },
		};

		FileManager.SaveMaterialAudioType("user://Sounds/LiquidMaterialAudioType.json", liquidAudioType);
	}

	private static int AddMaterialAudioType(MaterialAudioType materialAudioType) {
		// The next id is the current count, which stays unused as long as entries are only added
		// here and never removed; if that ever fails, the caller gets -1.
		var id = Dict.Count;
		if (Dict.ContainsKey(id)) {
			GD.PrintErr($"MaterialAudioTypes: Attempted to add audio type for material ID {id}, but it already exists in the dictionary.");
			return -1;
		}

		Dict[id] = materialAudioType;
		return id;
	}
}
