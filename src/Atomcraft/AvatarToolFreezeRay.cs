/*
 * Rotates a freeze-ray to the aim angle. Call Init before SetOrientation so the child nodes are
 * cached.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolFreezeRay : Node2D, IAvatarTool {
	Sprite2D FreezeRaySprite = default!;
	Node2D FreezeRayOrigin = default!;

	public IAvatarTool Init(Avatar avatar) {
		FreezeRaySprite = GetNode<Sprite2D>("FreezeRaySprite");
		FreezeRayOrigin = GetNode<Node2D>("FreezeRayOrigin");
		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
		// Angles beyond ±π/2 point left, so flipping keeps the sprite upright.
		FreezeRaySprite.FlipV = Mathf.Abs(angle) > Mathf.Pi/2;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}
}
