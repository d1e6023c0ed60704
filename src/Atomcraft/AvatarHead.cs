/*
 * Drives an avatar head built from child sprites named Hair, Face, Eyes and Hat. Call Init first
 * to find them, then ApplySettings, because SetFacingDirection reads Settings. Turning plays the
 * matching eight-way animation on each layer that exists and moves the hat into place. The hat
 * stays hidden until SetHeadgear gives it a hat type.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHead : Node2D
{
	protected AnimatedSprite2D Face;
	protected AnimatedSprite2D Hair;
	protected AnimatedSprite2D Eyes;
	protected AnimatedSprite2D Hat;
	protected AvatarSettings Settings;
	protected HatType HatType;
	protected Vector2 HatOffset;

	protected EightWayDirection CurrentDirection;

	public void Init()
	{
		Hair = GetNodeOrNull<AnimatedSprite2D>("Hair");
		Face = GetNodeOrNull<AnimatedSprite2D>("Face");
		Eyes = GetNodeOrNull<AnimatedSprite2D>("Eyes");
		Hat = GetNodeOrNull<AnimatedSprite2D>("Hat");
		Hat.Visible = false;
	}

	public void ApplySettings(AvatarSettings settings)
	{
		Settings = settings;
		if (Hair != null)
			Hair.Modulate = Settings.HairColor;
		if (Face != null)
			Face.Modulate = Settings.SkinColor;
	}

	public void Process(float elapsed)
	{
	}

	public void SetFacingDirection(EightWayDirection direction)
	{
		CurrentDirection = direction;

		if (Hair != null)
			Utils.PlayEightWayAnim(Hair, direction);
		if (Settings.CharacterTypeIndex != CharacterTypeIndex.Fire)
		{
			if (Face != null)
				Utils.PlayEightWayAnim(Face, direction);
		}

		if (Eyes != null)
			Utils.PlayEightWayAnim(Eyes, direction);

		RefreshHat();
	}

	public void SetHeadgear(HatType hatType)
	{
		// A null hat only hides the sprite. The previous HatType stays set and is still
		// repositioned on later turns.
		if (hatType == null)
		{
			Hat.Visible = false;
			return;
		}

		HatType = hatType;
		Hat.SpriteFrames = HatType.SpriteFrames;
		Hat.Visible = true;
		RefreshHat();
	}

	private void RefreshHat()
	{
		if (Hat == null)
			return;

		if (HatType == null)
			return;

		// HatOffset adds the same shift for every direction, so (0, 7) draws the hat 7 pixels
		// lower.
		Hat.Position = HatType.SpriteOffsets[(int)CurrentDirection] + HatOffset;
		Utils.PlayHatAnim(Hat, CurrentDirection);
	}
}
