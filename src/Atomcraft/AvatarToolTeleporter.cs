/*
 * Turns a teleporter sprite to a given angle after Init has cached it.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolTeleporter : Node2D, IAvatarTool {
	Sprite2D Sprite = null!;

	public IAvatarTool Init(Avatar avatar) {
		Sprite = GetNode<Sprite2D>("Sprite");

		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		Rotation = angle;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}

	/// <summary>
	/// Explicit interface member forwarding to the node's own SetVisible.
	/// </summary>
	void IAvatarTool.SetVisible(bool visible) => base.SetVisible(visible);
}
