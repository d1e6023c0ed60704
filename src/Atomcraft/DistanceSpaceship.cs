using Godot;

namespace Atomcraft;

public partial class DistanceSpaceship : Control
{
	private Button Button;
	private AnimatedSprite2D AnimatedSprite2D;
	
	private float Speed = 100;
	private bool IsMovingRight = true;
	
	public override void _Ready()
	{
		AnimatedSprite2D = GetNode<AnimatedSprite2D>("AnimatedSprite2D");
		AnimatedSprite2D.Play();
		Button = GetNode<Button>("Button");
		Button.Pressed += OnButtonPressed;
	}
	public void OnButtonPressed() {
		GD.Print("DistanceSpaceship: OnButtonPressed");
		// Each click reverses direction and speeds the ship up 20%, so repeated clicks compound.
		IsMovingRight = !IsMovingRight;
		AnimatedSprite2D.FlipH = !IsMovingRight;
		Speed *= 1.2f;
		// Drops focus so keyboard input does not keep triggering the button.
		Button.ReleaseFocus();
	}
	public void Process(float delta) {
		GlobalPosition = GlobalPosition + (IsMovingRight ? Vector2.Right : Vector2.Left) * Speed * delta;
		// Freed once more than 1000 px beyond either viewport edge.
		if (GlobalPosition.X > GetViewportRect().Size.X + 1000 || GlobalPosition.X < -1000) {
			QueueFree();
		}
	}
}
