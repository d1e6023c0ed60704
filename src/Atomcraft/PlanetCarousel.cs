/*
 * Shows four planet controls on a flattened ellipse, with one in the spotlight at the front. Init
 * must run first: it fills the static planet list, gives each planet its type and wires the arrow
 * buttons. Arrows and planet clicks move the spotlight, which refreshes the description and the
 * badge flags and reports the new type to NewWorldMenu. Process runs per frame, easing every
 * planet toward its slot and then running each planet's own Process.
 */
using System.Collections.Generic;
using MessagePack;
using MessagePack.Formatters;
using Godot;

namespace Atomcraft;

public partial class PlanetCarousel : Control
{
	/// <summary>
	/// Static, so every carousel instance shares these fields; Init fills them, and all other
	/// members read them.
	/// </summary>
	private static List<PlanetInFrontend> PlanetList;
	private static Button ButtonPlanetLeft;
	private static Button ButtonPlanetRight;
	private static LocalizedLabel LabelPlanetDescription;
	private const int PLANET_COUNT = 4;

	/// <summary>
	/// SpotlightPlanetIndex stays within 0..3. AbsolutePlanetIndex moves by the same steps but is
	/// never wrapped, and it only sets the visit order in Process.
	/// </summary>
	private int SpotlightPlanetIndex;
	private int AbsolutePlanetIndex;

	public PlanetInFrontend SpotlightPlanet
	{
		get
		{
			return PlanetList[SpotlightPlanetIndex];
		}
	}

	public PlanetType SpotlightPlanetType
	{
		get
		{
			return SpotlightPlanet.PlanetType;
		}
	}

	public PlanetCarousel Init()
	{
		PlanetList = new List<PlanetInFrontend>();
		ButtonPlanetLeft = GetNode<Button>("ButtonPlanetLeft");
		ButtonPlanetRight = GetNode<Button>("ButtonPlanetRight");
		ButtonPlanetLeft.Pressed += OnButtonPlanetLeftPressed;
		ButtonPlanetRight.Pressed += OnButtonPlanetRightPressed;
		LabelPlanetDescription = GetNode<LocalizedLabel>("LabelPlanetDescription");

		for (int i = 0; i < PLANET_COUNT; ++i)
		{
			PlanetInFrontend p = GetNode<PlanetInFrontend>($"Planet_{i}");
			p.Init(i, PlanetTypes.Get(i));
			PlanetList.Add(p);
		}
		
		UpdatePlanetDescription();

		return this;
	}

	public void OnOpen()
	{
		OnSpotlightPlanetChanged();

		foreach (PlanetInFrontend p in PlanetList)
		{
			p.OnLocalizationChanged();
		}
	}

	public void SetSpotlightPlanetIndex(int index)
	{
		// Steps right one planet at a time until it reaches index, so going from 3 to 1 takes two
		// steps. Asking for the current planet turns a full cycle of four.
		do
		{
			SpotlightPlanetIndex = (SpotlightPlanetIndex + 1) % PLANET_COUNT;
			AbsolutePlanetIndex++;
		} while (SpotlightPlanetIndex != index);

		OnSpotlightPlanetChanged();
	}

	public void OnButtonPlanetLeftPressed()
	{
		// Adding PLANET_COUNT keeps the operand non-negative, so index 0 wraps to 3.
		SpotlightPlanetIndex = (SpotlightPlanetIndex - 1 + PLANET_COUNT) % PLANET_COUNT;
		AbsolutePlanetIndex--;
		OnSpotlightPlanetChanged();
	}

	public void OnButtonPlanetRightPressed()
	{
		SpotlightPlanetIndex = (SpotlightPlanetIndex + 1) % PLANET_COUNT;
		AbsolutePlanetIndex++;
		OnSpotlightPlanetChanged();
	}

	private void OnSpotlightPlanetChanged()
	{
		UpdatePlanetDescription();
		NewWorldMenu.OnSpotlightPlanetChanged(SpotlightPlanetType);
	}

	private void UpdatePlanetDescription()
	{
		PlanetType type = SpotlightPlanetType;
		LabelPlanetDescription.Text = Tr(type.LocIdPlanetDescription);

		foreach (PlanetInFrontend p in PlanetList)
		{
			if (p.Index == SpotlightPlanetIndex)
			{
				p.SetDemoBlockedVisibility(p.PlanetType.IsDemoBlocked);
				p.SetComingSoonVisibility(p.PlanetType.IsComingSoon);
			}
			else
			{
				p.SetDemoBlockedVisibility(false);
				p.SetComingSoonVisibility(false);
			}
		}
	}

	private int GetNormalizedPlanetIndex(int absoluteIndex)
	{
		// The double modulo maps negative values into 0..3, so -1 becomes (-1 + 4) % 4 = 3.
		return ((absoluteIndex % PLANET_COUNT) + PLANET_COUNT) % PLANET_COUNT;
	}

	public void Process(float delta)
	{
		float angle_diff = 90;
		for (int j = 0; j < PLANET_COUNT; ++j)
		{
			int i = GetNormalizedPlanetIndex(AbsolutePlanetIndex + j);
			PlanetInFrontend p = PlanetList[i];

			// The spotlight planet gets angle 0, so it sits at x 0, y 20 with scale 1 and ZIndex
			// 100. Planets at ±90 sit at x ∓320 with scale 0.666 and ZIndex 75. At ±180 the cosine
			// is -1, which extrapolates to scale about 0.33 and ZIndex 50.
			float angle = (i - SpotlightPlanetIndex) * angle_diff;
			float rad = Mathf.DegToRad(angle) + Mathf.DegToRad(90);
			float x = Mathf.Cos(rad) * 320;
			float y = Mathf.Sin(rad) * 20;

			// Moves 10% of the remaining distance per call, so the planet eases into place instead
			// of jumping.
			p.Position = p.Position.Lerp(new Vector2(x, y), 0.1f);

			float scale = Mathf.Lerp(0.666f, 1.0f, Mathf.Cos(Mathf.DegToRad(angle)));
			
			p.Scale = p.Scale.Lerp(Vector2.One * scale, 0.1f);
			
			float col = Mathf.Lerp(0.75f, 1.0f, Mathf.Cos(Mathf.DegToRad(angle)));
			p.Modulate = new Color(col, col, col, 1);

			p.ZIndex = (int)(col * 100f);
		}

		foreach (PlanetInFrontend p in PlanetList)
		{
			p.Process(delta);
		}
	}
}
