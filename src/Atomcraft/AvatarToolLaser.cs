/*
 * Aims a laser node by rotating it to an angle. Init caches the sprite, animation and origin
 * children, and it must run before SetOrientation.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolLaser : Node2D, IAvatarTool {
	Sprite2D LaserSprite = default!;
	AnimatedSprite2D LaserAnim = default!;
	Node2D LaserOrigin = default!;

	public IAvatarTool Init(Avatar avatar) {
		LaserSprite = GetNode<Sprite2D>("LaserSprite");
		LaserAnim = GetNode<AnimatedSprite2D>("LaserAnim");
		LaserOrigin = GetNode<Node2D>("LaserOrigin");
		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
		// Flips past ±π/2 so the sprite stays upright when aimed left.
		LaserSprite.FlipV = Mathf.Abs(angle) > Mathf.Pi/2;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}
}
