/*
 * Turns a launcher sprite toward a given angle; Init caches its child nodes and must precede
 * SetOrientation.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolNukeLauncher : Node2D, IAvatarTool {
	Sprite2D NukeLauncherSprite = null!;
	Node2D NukeOrigin = null!;

	public IAvatarTool Init(Avatar avatar) {
		NukeLauncherSprite = GetNode<Sprite2D>("NukeLauncherSprite");
		NukeOrigin = GetNode<Node2D>("NukeOrigin");

		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
		// Beyond a quarter turn, e.g. angle 2.0 rad, the sprite faces left and flips to stay
		// upright.
		NukeLauncherSprite.FlipV = Mathf.Abs(angle) > Mathf.Pi / 2;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}

	void IAvatarTool.SetVisible(bool visible) => base.SetVisible(visible);
}
