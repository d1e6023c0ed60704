/*
 * Rotates a hammer node to the aim angle once Init has cached its sprite. The sprite is never
 * flipped, and Use and Process do nothing.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolHammer : Node2D, IAvatarTool {
	Sprite2D HammerSprite = default!;

	public IAvatarTool Init(Avatar avatar) {
		HammerSprite = GetNode<Sprite2D>("HammerSprite");
		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}
}
