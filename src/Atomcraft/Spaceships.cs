/*
 * Keeps NPC spaceships as children of this node, keyed by character type. Init must create the
 * dictionary before AddSpaceship, GetSpaceship or Process is used. Process forwards each frame's
 * delta to every stored ship, and ClearAllSpaceships queues the still-valid ones for freeing and
 * empties the map.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class Spaceships : Node2D
{
	private Dictionary<CharacterTypeIndex, NPCSpaceship> NPCSpaceshipList;

	public void ClearAllSpaceships()
	{
		if(NPCSpaceshipList != null)
		{
			foreach(NPCSpaceship ship in NPCSpaceshipList.Values)
			{
				if (GodotObject.IsInstanceValid(ship))
				{
					ship.QueueFree();
				}
			}
			NPCSpaceshipList.Clear();
		}
	}

	public Spaceships Init()
	{
		NPCSpaceshipList = new Dictionary<CharacterTypeIndex, NPCSpaceship>();

		return this;
	}

	public void AddSpaceship(CharacterTypeIndex index, NPCSpaceship npcSpaceship)
	{
		GD.Print("Adding NPC Spaceship: " + npcSpaceship.Name);
		AddChild(npcSpaceship);
		// Dictionary.Add throws on a duplicate index, and by then AddChild has already run.
		NPCSpaceshipList.Add(index, npcSpaceship);
	}

	public NPCSpaceship GetSpaceship(CharacterTypeIndex index)
	{
		if(NPCSpaceshipList.ContainsKey(index))
		{
			return NPCSpaceshipList[index];
		}
		return null;
	}


	// -----------------------
	// Process every NPC spacheship every frame.
	public void Process(float delta)
	{
		foreach(NPCSpaceship npcSpaceship in NPCSpaceshipList.Values)
		{
			npcSpaceship.Process(delta);
		}
	}

}
