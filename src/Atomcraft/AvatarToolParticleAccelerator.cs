/*
 * Turns a playing accelerator animation toward a given angle; Init caches its child nodes, starts
 * the animation and must precede SetOrientation.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarToolParticleAccelerator : Node2D, IAvatarTool {
	AnimatedSprite2D ParticleAcceleratorAnim = null!;
	Node2D ParticleAcceleratorOrigin = null!;

	public IAvatarTool Init(Avatar avatar) {
		ParticleAcceleratorAnim = GetNode<AnimatedSprite2D>("ParticleAcceleratorAnim");
		ParticleAcceleratorOrigin = GetNode<Node2D>("ParticleAcceleratorOrigin");
		ParticleAcceleratorAnim.Play();
		return this;
	}

	public void SetOrientation(float angle, ToolState state) {
		// Adds a quarter turn, while the flip below still tests the raw angle.
		Rotation = angle + Mathf.Pi / 2;
		ParticleAcceleratorAnim.FlipV = Mathf.Abs(angle) > Mathf.Pi / 2;
	}

	public void Use(Vector2I targetTile) {}

	public void Process(float delta) {}

	void IAvatarTool.SetVisible(bool visible) => base.SetVisible(visible);
}
