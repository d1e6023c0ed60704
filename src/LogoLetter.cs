/*
 * Animates one logo sprite. StartShake jitters it for half a second around the position captured
 * in _Ready. StartMove sends it flying and spinning in a random direction. _Process applies both
 * effects each frame, and once the sprite is moving, further shakes are ignored.
 */
using Godot;

public partial class LogoLetter : Sprite2D {
	Vector2 BasePosition; // Original position
	float ShakeDuration; // Shake duration in seconds
	float ShakeMagnitude; // Shake intensity in pixels
	float ShakeElapsed;
	bool IsMoving;
	Vector2 MovementDirection;
	float MovementSpeed;
	float RotationSpeed;
	
	public override void _Ready() {
		BasePosition = this.GlobalPosition;
	}

	public void StartShake() {
		if (IsMoving) {
			return;
		}

		ShakeDuration = 0.5f;
		ShakeElapsed = 0;
		ShakeMagnitude = 5.0f;
	}
    
	public void StartMove() {
		IsMoving = true;
		// Setting elapsed to duration ends any running shake, so the shake block no longer resets
		// the position that the movement below advances.
		ShakeElapsed = ShakeDuration;
		// Each component is in [-1, 1) before normalizing, so speed alone sets the travel rate of
		// 400 to 500 pixels per second.
		MovementDirection = new Vector2(GD.Randf() * 2 - 1, GD.Randf() * 2 - 1).Normalized();
		MovementSpeed = GD.Randf() * 100 + 400;
		RotationSpeed = GD.Randf() * 2 + 1;
	}

	public override void _Process(double delta) {
		float deltaFloat = (float)delta;

		// Handle shaking motion
		if (ShakeElapsed < ShakeDuration) {
			// Both offsets fall in [0, magnitude], so the jitter only moves right and down of the
			// base.
			float offsetX = GD.Randf() * ShakeMagnitude;
			float offsetY = GD.Randf() * ShakeMagnitude;
			this.GlobalPosition = BasePosition + new Vector2(offsetX, offsetY);
			ShakeElapsed += deltaFloat;

			if (ShakeElapsed >= ShakeDuration) {
				this.GlobalPosition = BasePosition; // Restore position
			}
		}

		if (IsMoving) {
			this.GlobalPosition += MovementDirection * MovementSpeed * deltaFloat;
			this.GlobalRotation += RotationSpeed * deltaFloat;
		}
	}
}
