namespace Atomcraft;

public static partial class Data {
	/// <summary>
	/// The "no material" id, the same -1 that an empty cell holds.
	/// </summary>
	public const short NULL_MATERIAL_ID = -1;

	/// <summary>
	/// Linear scan over every NPC type; returns the first whose actor type name matches, or null
	/// when none does.
	/// </summary>
	public static NPCType GetNPCTypeFromName(string name) {
		foreach (NPCType npcType in NPCTypes.Values) {
			if (npcType.NPCActorTypeName == name)
				return npcType;
		}
		return null;
	}
}
