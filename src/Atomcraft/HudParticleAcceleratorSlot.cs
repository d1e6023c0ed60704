/*
 * Drives one HUD slot for a particle accelerator beam type. Init must run before anything else,
 * since it binds the child nodes and the button handler. SetSelected starts or stops the optional
 * animation, and Flash arms a countdown. Every frame, _Process uses the selection state and that
 * countdown to set the tint and to shake or rest the optional icon.
 */
using Godot;

namespace Atomcraft;

public partial class HUDParticleAcceleratorSlot : TextureRect
{
	public Image Image { get; private set; }

	public ParticleAcceleratorBeamType BeamType { get; private set; }

	private Sprite2D Sprite2D;

	private Button Button;

	private Sprite2D Icon;
	private Vector2 IconOriginalPosition;

	private AnimatedSprite2D Anim;

	private const float FLASH_TIME = 0.2f;
	private float FlashDurationRemaining;

	private bool IsSelected;

	public void Init(ParticleAcceleratorBeamType beamType)
	{
		BeamType = beamType;

		Sprite2D = GetNode<Sprite2D>("Sprite2D");

		Button = GetNode<Button>("Button");
		Button.Pressed += OnButtonPressed;

		// Icon and Anim may be absent, so every later use checks for null.
		Icon = GetNodeOrNull<Sprite2D>("Icon");
		if (Icon != null)
			IconOriginalPosition = Icon.Position;

		Anim = GetNodeOrNull<AnimatedSprite2D>("Anim");
	}

	public void OnButtonPressed()
	{

	}

	public void Refresh()
	{
		Simulation.CurrentState.GetPlayerSnapshot(Avatars.LocalPlayerId, out var localPlayerSnapshot);
	}

	public void SetSelected(bool isSelected)
	{
		IsSelected = isSelected;

		if (IsSelected)
		{
			Anim?.Play();
		} else
		{
			Anim?.Stop();
		}

		if (!IsSelected && Icon != null)
		{
			Icon.Position = IconOriginalPosition;
		}
	}

	public void Flash()
	{
		FlashDurationRemaining = FLASH_TIME;
		SelfModulate = new Color(1, 0, 0, 1);
	}

	public override void _Process(double delta)
	{
		float deltaf = (float) delta;
		// The check comes before the decrement, so each Flash shows red for at least one frame:
		// 0.2 s at 60 fps is about 12 frames.
		bool shouldFlash = FlashDurationRemaining > 0;
		if (shouldFlash)
			FlashDurationRemaining -= deltaf;

		SelfModulate = shouldFlash ? Colors.Red : (IsSelected ? Colors.White : new Color(1, 1, 1, 0.5f));

		if (IsSelected && Icon != null)
		{
			// While selected, the icon jumps each frame to a random point up to 10 pixels off its
			// rest position on each axis.
			float iconXOffset = (float) GD.RandRange(-10.0, 10.0);
			float iconYOffset = (float) GD.RandRange(-10.0, 10.0);
			Icon.Position = IconOriginalPosition + new Vector2(iconXOffset, iconYOffset);
		} else if (Icon != null) {
			Icon.Position = IconOriginalPosition;
        }
    }

	public string GetTooltipString()
	{
		return "";
	}
}
