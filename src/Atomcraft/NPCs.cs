/*
 * Static registry of NPCs: AddNPC appends without checking duplicates, lookups scan the list in
 * order, and Reset empties it.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public static class NPCs
{
	static List<NPC> NPCList = new List<NPC>();

	public static void AddNPC(NPC npc)
	{
		NPCList.Add(npc);
	}

	public static NPC GetNearestNPC(Vector2 origin)
	{
		NPC nearestNPC = null;
		float nearestDistance = float.MaxValue;

		foreach (NPC npc in NPCList)
		{
			// Squared distance is enough for comparing and skips a square root; ties keep the
			// earlier NPC, and an empty list returns null.
			float distance = origin.DistanceSquaredTo(npc.GlobalPosition);
			if (distance < nearestDistance)
			{
				nearestDistance = distance;
				nearestNPC = npc;
			}
		}

		return nearestNPC;
	}

	public static NPC GetNPC(string npcTypeName)
	{
		foreach (NPC npc in NPCList)
		{
			// Returns the first NPC whose actor type name matches, or null if none does.
			if (npc.NPCType.NPCActorTypeName == npcTypeName)
			{
				return npc;
			}
		}
		return null;
	}

	public static void Reset()
	{
		NPCList.Clear();
	}
}
