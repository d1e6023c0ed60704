/*
 * Turns a drill animation to face a given angle; Init must cache it first.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolTeleDrill : Node2D, IAvatarTool {
	AnimatedSprite2D DrillAnim = null!;

	public IAvatarTool Init(Avatar avatar) {
		DrillAnim = GetNode<AnimatedSprite2D>("DrillAnim");

		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		// Subtracts a half turn, so angle 0 gives rotation −π.
		Rotation = angle - Mathf.Pi;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}

	void IAvatarTool.SetVisible(bool visible) => base.SetVisible(visible);
}
