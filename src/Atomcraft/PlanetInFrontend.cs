/*
 * Drives one carousel planet: Init binds its child nodes, texture, badge labels and click handler,
 * and Process animates it each frame. The carousel sets the badge flags, which take effect only on
 * the next Process. A click asks the carousel to spotlight this planet.
 */
using Godot;

namespace Atomcraft
{
	public partial class PlanetInFrontend : Control
	{
		private static readonly Vector2 TextureRectBuiltInOffset = new Vector2(-100.0f, -100.0f);

		private TextureRect TextureRect;
		private Button Button;
		private Control DemoBlocked;
		private Control ComingSoon;
		private LocalizedLabel LabelDemoBlocked;
		private LocalizedLabel LabelComingSoon;
		private float RandomOffset;
		private bool ShowDemoBlocked;
		private bool ShowComingSoon;
		public int Index { get; private set; } = -1;
		public PlanetType PlanetType { get; private set; }

		public void Init(int planetIndex, PlanetType planetType)
		{
			// The random phase offset keeps the planets from drifting in step with each other.
			RandomOffset = GD.RandRange(0, 4000);
			Index = planetIndex;
			PlanetType = planetType;

			TextureRect = GetNode<TextureRect>("TextureRect");
			Button = GetNode<Button>("Button");
			DemoBlocked = GetNode<Control>("DemoBlocked");
			LabelDemoBlocked = DemoBlocked.GetNode<LocalizedLabel>("Label").Init("DEMO_BLOCKED");
			ComingSoon = GetNode<Control>("ComingSoon");
			LabelComingSoon = ComingSoon.GetNode<LocalizedLabel>("Label").Init("COMING_SOON");

			TextureRect.Texture = planetType.SpaceshipScreenTexture;

			Button.Pressed += OnButtonPressed;
		}

		public void SetDemoBlockedVisibility(bool isVisible)
		{
			ShowDemoBlocked = isVisible;
		}

		public void SetComingSoonVisibility(bool isVisible)
		{
			ShowComingSoon = isVisible;
		}

		public void OnLocalizationChanged()
		{
			LabelDemoBlocked.OnLocalizationChanged();
			LabelComingSoon.OnLocalizationChanged();
		}

		private void OnButtonPressed()
		{
			GD.Print($"Planet button pressed: {PlanetType.LocIdPlanetName}");
			NewWorldMenu.PlanetCarousel.SetSpotlightPlanetIndex(Index);
		}

		public void Process(float delta)
		{
			// Coming soon wins, so when both flags are set only that badge shows.
			if (ShowComingSoon)
			{
				ComingSoon.Visible = true;
				DemoBlocked.Visible = false;
			}
			else
			{
				ComingSoon.Visible = false;

				if (ShowDemoBlocked)
				{
					DemoBlocked.Visible = true;
				}
				else
				{
					DemoBlocked.Visible = false;
				}
			}

			// A visible badge pulses between 0.9 and 1.1 scale, with one cycle about every 1257 ms
			// (2π × 200).
			if (DemoBlocked.Visible)
			{
				// Scale pulsation amplitude: 10%
				float scale = 1.0f + (0.1f * Mathf.Sin((float)Time.GetTicksMsec() / 200));
				DemoBlocked.Scale = Vector2.One * scale;
			}

			if (ComingSoon.Visible)
			{
				// Scale pulsation amplitude: 10%
				float scale = 1.0f + (0.1f * Mathf.Sin((float)Time.GetTicksMsec() / 200));
				ComingSoon.Scale = Vector2.One * scale;
			}

			// Planet pulsation
			float amplitude = 4;
			// The x and y periods differ (about 3142 ms and 3770 ms), so the texture wanders
			// within ±4 px instead of moving along a line.
			float pulse1 = amplitude * Mathf.Sin((float)Time.GetTicksMsec() / 500 + RandomOffset / 500);
			float pulse2 = amplitude * Mathf.Sin((float)Time.GetTicksMsec() / 600 + RandomOffset / 500);

			// The drift is added to the fixed offset each frame rather than accumulated, so it
			// never builds up.
			TextureRect.Position = new Vector2(pulse1, pulse2) + TextureRectBuiltInOffset;
		}
	}
}
