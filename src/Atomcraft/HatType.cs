/*
 * Plain data record for one hat's name, sprite frames, status effect and offsets.
 */
using Godot;

namespace Atomcraft;

public class HatType
{
	public string Name;
	public SpriteFrames SpriteFrames;
	public string StatusEffectName;
	public Vector2[] SpriteOffsets;
}
