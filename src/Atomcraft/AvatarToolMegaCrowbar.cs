/*
 * Rotates a crowbar node to the aim angle once Init has cached its sprite. It never flips the
 * sprite, and Use and Process do nothing.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolMegaCrowbar : Node2D, IAvatarTool {
	Sprite2D CrowbarSprite = default!;

	public IAvatarTool Init(Avatar avatar) {
		CrowbarSprite = GetNode<Sprite2D>("CrowbarSprite");
		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}
}
