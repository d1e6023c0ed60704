/*
 * Turns a rocket launcher sprite toward a given angle; Init caches its child nodes and must run
 * before SetOrientation.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolRocketLauncher : Node2D, IAvatarTool {
	Sprite2D RocketLauncherSprite = null!;
	Node2D RocketOrigin = null!;

	public IAvatarTool Init(Avatar avatar) {
		RocketLauncherSprite = GetNode<Sprite2D>("RocketLauncherSprite");
		RocketOrigin = GetNode<Node2D>("RocketOrigin");

		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
		// Flips for angles beyond ±π/2, such as −2.0 rad, so the sprite stays upright.
		RocketLauncherSprite.FlipV = Mathf.Abs(angle) > Mathf.Pi / 2;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}

	void IAvatarTool.SetVisible(bool visible) => base.SetVisible(visible);
}
