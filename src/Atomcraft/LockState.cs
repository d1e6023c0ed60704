/*
 * Briefly shows a locked or unlocked icon with a shrinking pulse. SetState picks the texture,
 * shows it and restarts both timers; Process counts them down, hiding the icon after 1 second and
 * easing the scale back to 1 over 0.5 seconds. Init must run first.
 */
using Godot;

namespace Atomcraft;

public partial class LockState : Control
{
	TextureRect TextureRect;

	public bool IsLocked { get; private set; } = false;

	const float DURATION_VISIBLE = 1.0f;
	float DurationRemainingVisible = 0.0f;

	const float DURATION_PULSE = 0.5f;
	float DurationRemainingInPulse = 0.0f;

	public LockState Init()
	{
		// Get nodes
		TextureRect = GetNode<TextureRect>("TextureRect");
		TextureRect.Visible = false;

		return this;
	}

	public void SetState(bool isLocked)
	{
		IsLocked = isLocked;

		if (IsLocked)
		{
			TextureRect.Texture = Atomcraft.Textures.LockStateOn;
		}
		else
		{
			TextureRect.Texture = Atomcraft.Textures.LockStateOff;
		}

		// Refresh durations
		DurationRemainingVisible = DURATION_VISIBLE;
		// Calling again mid-display restarts both timers.
		DurationRemainingInPulse = DURATION_PULSE;
		TextureRect.Visible = true;
	}

	public void Process(float delta)
	{
		if (DurationRemainingVisible > 0.0f)
		{
			DurationRemainingVisible -= delta;

			// Stop displaying once duration elapses
			if (DurationRemainingVisible <= 0.0f)
			{
				TextureRect.Visible = false;
			}
		}

		if (DurationRemainingInPulse > 0.0f)
		{
			DurationRemainingInPulse -= delta;

			// Simplifies to 1 plus the remaining pulse time: 1.5 at the start, 1.25 at 0.25
			// seconds left. This scales the whole control.
			Scale = Vector2.One * (1.0f + ((DURATION_PULSE * (DurationRemainingInPulse / DURATION_PULSE))));

			// Stop pulsing once duration elapses
			if (DurationRemainingInPulse <= 0.0f)
			{
				// Snaps back to 1, as the last frame may leave the remaining time negative.
				Scale = Vector2.One;
			}
		}
	}
}
