namespace Atomcraft;

public static partial class Data {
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
