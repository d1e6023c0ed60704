/*
 * A Control holding a post's character type, LocId and like count.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

public partial class NPCPost : Control
{
	public CharacterTypeIndex CharacterTypeIndex;
	public string LocId;
	public int Likes;

	public void Init()
	{
	}

}
