/*
 * Shows an achievement medal as two texture layers: an "On" image, visible only while the
 * achievement is unlocked, and an "Off" image that always stays visible. Init must run first
 * because it fetches both layers and records the base scale. When unlocked, a button press or
 * mouse entry starts a damped sway, and the end of a sway may trigger a short flash through the
 * "to_white" shader parameter. Process takes elapsed seconds and advances the sway, the flash, the
 * hover scaling and the tooltip.
 */
using Godot;

namespace Atomcraft;

public partial class AchievementMedal : Control
{
	private TextureRect On;
	private TextureRect Off;
	private Button Button;
	private ShaderMaterial MyShaderMaterial => On.Material as ShaderMaterial;
	private Vector2 BaseScale;
	private const float HOVER_SCALE_MOD = 1.1f;
	public string AchievementId { get; private set; }
	public string LocIdDescription { get; private set; }
	public bool isOn { get; private set; }

	private float SwayDurationMin = 0.5f;
	private float SwayDurationMax = 1f;
	private float LeftRight = -1f;
	private float SwayAmountDegrees = 45f;
	private float SwayTimer = 0;
	private float SwayDuration = 0;
	private float FlashTimer = 0;

	private const float FlashDuration = 0.1f;

	public bool IsHovered
	{
		get
		{
			return On.GetGlobalRect().HasPoint(GetGlobalMousePosition());
		}
	}

	public AchievementMedal Init()
	{
		On = GetNode<TextureRect>("On");
		Off = GetNode<TextureRect>("Off");

		BaseScale = On.Scale;

		// Starting the flash timer at its end keeps the shader from flashing until StartFlash
		// resets it.
		FlashTimer = FlashDuration;
		return this;
	}

	public AchievementMedal Init(string achievementId, string locIdDescription, bool isOn)
	{
		Init();

		// The button is optional; without it, only direct calls to StartSway make the medal sway.
		Button = GetNodeOrNull<Button>("Button");
		if (Button != null)
		{
			Button.Pressed += OnButtonPressed;
			Button.MouseEntered += OnMouseEntered;
		}

		AchievementId = achievementId;
		LocIdDescription = locIdDescription;
		Set(isOn);

		return this;
	}

	public void OnButtonPressed()
	{
		if (isOn)
		{
			StartSway();
		}
	}

	public void OnMouseEntered()
	{
		if (isOn)
		{
			StartSway();
		}
	}

	public void SetAchievementId(AchievementType achievementType)
	{
		On.Texture = achievementType.Medal_On;
		Off.Texture = achievementType.Medal_Off;

		Set(true);
	}

	public void Refresh()
	{
		if (Client.CachedAchievements == null)
		{
			GD.PrintErr($"Cannot refresh achievement medal {AchievementId} because Client.CachedAchievements is null");
			return;
		}
		// The first entry with a matching identifier wins; with no match, the state is left
		// unchanged.
		foreach (var achievement in Client.CachedAchievements)
		{
			if (achievement.Identifier == AchievementId)
			{
				Set(achievement.State);
				break;
			}
		}
	}

	public void Set(bool on)
	{
		isOn = on;
		On.Visible = isOn;
		Off.Visible = true;
	}

	public void StartSway()
	{
		SwayTimer = 0f;
		SwayDuration = NonDeterministicRNG.RandfRange(SwayDurationMin, SwayDurationMax);

		LeftRight = NonDeterministicRNG.RandfRange(0f, 1f) < 0.5f ? -1f : 1f;
		SwayAmountDegrees *= LeftRight;
	}

	public void StartFlash()
	{
		// Only about a quarter of calls start a flash; the rest return without touching the
		// shader.
		if (NonDeterministicRNG.RandfRange(0f, 1f) > 0.25f)
		{
			return;
		}

		FlashTimer = 0f;
		MyShaderMaterial.SetShaderParameter("to_white", 1f);
	}

	public void Process(float delta)
	{
		if (SwayTimer < SwayDuration)
		{
			SwayTimer += delta;
			float swayProgress = SwayTimer / SwayDuration;
			float dampingFactor = swayProgress;
			// A full sine period, scaled down linearly to zero: at progress 0.25 with 45 degrees,
			// the angle is 45 × 1 × 0.75 = 33.75.
			float rotation = Mathf.Sin(swayProgress * Mathf.Pi * 2f) * SwayAmountDegrees * (1f - dampingFactor);
			RotationDegrees = rotation;
			Off.RotationDegrees = -rotation;

			// This is reached on the update that pushes the timer past the duration, so each
			// finished sway tries to flash once.
			if (swayProgress >= 1f)
			{
				StartFlash();
			}
		}
		else
		{
			RotationDegrees = 0f;
			Off.RotationDegrees = 0f;
		}

		if (FlashTimer < FlashDuration)
		{
			FlashTimer += delta;
			float flashProgress = FlashTimer / FlashDuration;
			// White fades linearly from 1 to 0; 0.05 seconds in, to_white is 0.5.
			float to_white = 1f - flashProgress;
			MyShaderMaterial.SetShaderParameter("to_white", to_white);
		}
		else
		{
			MyShaderMaterial.SetShaderParameter("to_white", 0f);
		}

		Vector2 hoverScale = IsHovered ? BaseScale * HOVER_SCALE_MOD : BaseScale;
		// With FlashDuration as the weight, the scale moves 10% of the remaining way toward the
		// target on each call.
		On.Scale = On.Scale.Lerp(hoverScale, FlashDuration);

		if (IsHovered)
		{
			Gameplay.Tooltip.Show(Tr(LocIdDescription), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
		}
	}
}
