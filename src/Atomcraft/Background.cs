/*
 * Renders a layered parallax sky by having a shader blend two strata, side A and side B, each
 * picked from a static list by camera height and by whether its day flag matches the simulation's
 * day state. Load copies the planet's strata and must run first, since Process returns early while
 * the shader material is unset. Each frame, Process starts a new A-to-B transition when the camera
 * leaves the current band or the day state stops matching. It also eases weather lightness and
 * darkness, advances the blend, scrolls every layer, and moves spotlight colour and radius toward
 * the new band. InstantUpdate snaps to a band with no blend.
 */
using Godot;
using System;
using System.Collections.Generic;
using MessagePack;
using Steamworks;
using Steamworks.Data;
using System.Linq;
using static Atomcraft.SteamAvatarsNetworking;

namespace Atomcraft;

public partial class Background : Sprite2D
{
	/// <summary>
	/// Static, so the list, the A and B indexes and the weather levels are shared by every
	/// instance, and each Load replaces them.
	/// </summary>
	private static List<BackgroundStrata> Strata = new List<BackgroundStrata>();
	private static int Background_A_Index = 0;

	private static int Background_B_Index = 0;

	/// <summary>
	/// Goes from 0 at the start of a transition to 1 when side B fully replaces side A, and is sent
	/// to the shader as "blend".
	/// </summary>
	private float TransitionProgress = 1f; // 0-1.
	private static float Lightness = 0f;
	private static float Darkness = 0.9f;
	private ShaderMaterial MyShaderMaterial;

	public Color CurrentSpotlightDimColor { get; private set; }

	private Color PrevSpotlightDimColor;
	public float CurrentSpotlightRadius { get; private set; }
	private float PrevSpotlightRadius;
	public int CurrentStrataIndex { get { return Background_B_Index; } }
	/// <summary>
	/// An out-of-range index logs an error and falls back to the first strata, so at least one
	/// strata must be loaded.
	/// </summary>
	public static BackgroundStrata GetStrata(int index)
	{
		if (index < 0 || index >= Strata.Count)
		{
			GD.PrintErr("Background: GetStrata: index out of range: " + index);
			return Strata[0];
		}
		return Strata[index];
	}

	public static BackgroundStrata CurrentStrata
	{
		get
		{
			if (Background_B_Index < 0 || Background_B_Index >= Strata.Count)
			{
				GD.PrintErr("Background: CurrentStrata: Background_B_Index out of range: " + Background_B_Index);
				return Strata[0];
			}
			return Strata[Background_B_Index];
		}
	}

	/// <summary>
	/// Not clamped. With MinY 0, MaxY 1000 and the camera at Y 250 it gives 0.25, and a camera
	/// outside the band gives a value below 0 or above 1.
	/// </summary>
	public float FracThroughCurrentStrata
	{
		get
		{
			if (Background_B_Index < 0 || Background_B_Index >= Strata.Count)
			{
				GD.PrintErr("Background: FracThroughCurrentStrata: Background_B_Index out of range: " + Background_B_Index);
				return 0f;
			}
			var currentStrata = Strata[Background_B_Index];
			return (Client.FollowCam.GlobalPosition.Y - currentStrata.MinY) / (currentStrata.MaxY - currentStrata.MinY);
		}
	}

	public float TransitionRate { get; private set; }

	private BackgroundStrata Background_Strata_A
	{
		get
		{
			return Strata[Background_A_Index];
		}
	}

	private BackgroundStrata Background_Strata_B
	{
		get
		{
			return Strata[Background_B_Index];
		}
	}

	public void Load(PlanetType planetType)
	{
		MyShaderMaterial = (ShaderMaterial)Material;
		Strata.Clear();
		foreach (BackgroundStrata strata in planetType.BackgroundStrata)
		{
			Strata.Add(new BackgroundStrata(strata));
		}
		SetTransition(0, 0);
	}
	/// <summary>
	/// Bad indexes are logged and reset to 0. Textures are then bound to 1-based slots such as
	/// "texture_a_1". The zero-delta Process call pushes the reset blend and the layer offsets at
	/// once without advancing scroll or weather.
	/// </summary>
	public void SetTransition(int a, int b)
	{
		Background_A_Index = a;
		Background_B_Index = b;
		TransitionProgress = 0f;
		if (Background_A_Index < 0 || Background_A_Index >= Strata.Count)
		{
			GD.PrintErr("Background: SetTransition: Background_A_Index out of range: " + Background_A_Index);
			Background_A_Index = 0;
		}
		if (Background_B_Index < 0 || Background_B_Index >= Strata.Count)
		{
			GD.PrintErr("Background: SetTransition: Background_B_Index out of range: " + Background_B_Index);
			Background_B_Index = 0;
		}
		var strata_a = Strata[Background_A_Index];
		var strata_b = Strata[Background_B_Index];
		for (int i = 0; i < strata_a.Layers.Length; i++)
		{
			MyShaderMaterial.SetShaderParameter("texture_a_" + (i + 1), strata_a.Layers[i].Texture2D);
		}
		for (int i = 0; i < strata_b.Layers.Length; i++)
		{
			MyShaderMaterial.SetShaderParameter("texture_b_" + (i + 1), strata_b.Layers[i].Texture2D);
		}
		Process(0f);
	}
	/// <summary>
	/// Returns the first strata whose half-open range MinY &lt;= y &lt; MaxY holds y and whose day
	/// flag matches the current day state, or -1.
	/// </summary>
	private int GetTargetStrata(float y)
	{
		for (int i = 0; i < Strata.Count; i++)
		{
			var strata = Strata[i];
			var isWithinBounds = strata.MinY <= y && strata.MaxY > y;
			var isBiomeDayTime = strata.IsDay == Simulation.IsDayTime;
			if (isWithinBounds && isBiomeDayTime)
				return i;
		}
		return -1; // In between biomes, no matching strata for the sky.
	}
	public StrataInterpolationValue GetTargetStrataPair(float y)
	{
		// A 512-unit window centred on y. For y 1000 the window runs from 744 to 1256, and each
		// end is looked up separately.
		float spanWorldSpace = 512;
		var minY = y - spanWorldSpace / 2;
		var maxY = y + spanWorldSpace / 2;
		var lowerBound = GetTargetStrata(minY);
		var upperBound = GetTargetStrata(maxY);
		if (lowerBound == -1)
		{
			// Y is in between strata.
			lowerBound = upperBound;
		}
		if (upperBound == -1)
		{
			// Y is in between strata.
			upperBound = lowerBound;
		}
		if (lowerBound == upperBound)
		{
			// Both are something.
			return new StrataInterpolationValue { LowerStrataIndex = lowerBound, UpperStrataIndex = upperBound, InterpolationFactor = 1f };
		}
		else
		{
			// Interpolate between the two.
			var yTransition = Strata[lowerBound].MaxY;
			// If the minY strata ends at 1100, distanceAbove is 356 and distanceBelow is 156, so
			// the factor is 156/512, about 0.30. The factor grows as more of the window lies past
			// the boundary.
			var distanceAbove = Mathf.Abs(yTransition - minY);
			var distanceBelow = Mathf.Abs(maxY - yTransition);
			return new StrataInterpolationValue { LowerStrataIndex = lowerBound, UpperStrataIndex = upperBound, InterpolationFactor = distanceBelow / (distanceAbove + distanceBelow) };
		}
	}
	private void TryUnlockBiomeMusicTracks()
	{
		// By biome, by default.
		var currentStrata = CurrentStrata;
		if (currentStrata == null) {
			GD.PrintErr("Background: TryUnlockBiomeMusicTracks: CurrentStrata is null");
			return;
		}
		if (currentStrata.UnlockableMusicTracks == null) {
			GD.PrintErr("Background: TryUnlockBiomeMusicTracks: CurrentStrata.UnlockableMusicTracks is null");
			return;
		}
		foreach (var trackFilename in currentStrata.UnlockableMusicTracks)
		{
			Audio.TryUnlock(trackFilename);
		}
	}
	public void OnLocalPlayerJoined() {
		TryUnlockBiomeMusicTracks();
	}
	/// <summary>
	/// Each side gets exactly three texture slots here, so every strata needs at least three
	/// layers. Setting the previous spotlight values equal to the current ones leaves nothing to
	/// interpolate.
	/// </summary>
	public void InstantUpdate(float globalPositionY) {
		GD.Print("Background: InstantUpdate: " + globalPositionY);
		var targetStrata = GetTargetStrata(globalPositionY);
		if (targetStrata < 0)
			targetStrata = 0;
		Background_B_Index = Background_A_Index = targetStrata;
		TransitionProgress = 1f;
		MyShaderMaterial.SetShaderParameter("texture_a_1", Strata[Background_A_Index].Layers[0].Texture2D);
		MyShaderMaterial.SetShaderParameter("texture_a_2", Strata[Background_A_Index].Layers[1].Texture2D);
		MyShaderMaterial.SetShaderParameter("texture_a_3", Strata[Background_A_Index].Layers[2].Texture2D);
		MyShaderMaterial.SetShaderParameter("texture_b_1", Strata[Background_B_Index].Layers[0].Texture2D);
		MyShaderMaterial.SetShaderParameter("texture_b_2", Strata[Background_B_Index].Layers[1].Texture2D);
		MyShaderMaterial.SetShaderParameter("texture_b_3", Strata[Background_B_Index].Layers[2].Texture2D);
		MyShaderMaterial.SetShaderParameter("blend", TransitionProgress);

		// Spotlight lighting (if any).
		var currentStrata = CurrentStrata;
		float fracThroughCurrentStrata = Client.Background.FracThroughCurrentStrata;
		var currentSpotlightDimColor = currentStrata.GetDimColor(fracThroughCurrentStrata);
		var currentSpotlightRadius = currentStrata.GetSpotlightRadius(fracThroughCurrentStrata);
		PrevSpotlightDimColor = currentSpotlightDimColor;
		PrevSpotlightRadius = currentSpotlightRadius;
		CurrentSpotlightDimColor = currentSpotlightDimColor;
		CurrentSpotlightRadius = currentSpotlightRadius;
	}

	public void Process(float delta)
	{
		if (Avatars.LocalAvatar == null)
			return;
		if (MyShaderMaterial == null)
			return;
		if (Game.Server.IsPaused)
			return;
		var globalPositionY = Client.FollowCam.GlobalPosition.Y;
		bool isTimeForNightSky = CurrentStrata.IsDay != Simulation.IsDayTime;
		// Leaving the current band is what triggers a transition and a music unlock.
		bool hasLeftStrata = !CurrentStrata.ContainsY(globalPositionY);
		if (hasLeftStrata)
		{
			TryUnlockBiomeMusicTracks();
		}
		// The pattern binds the index only when a matching strata exists. Otherwise the current
		// band and any transition in progress carry on unchanged.
		if ((isTimeForNightSky || hasLeftStrata) && GetTargetStrata(globalPositionY) is int futureTargetStrataIndex and >= 0)
		{
			// Captured from the outgoing band before SetTransition changes the B index, so the
			// spotlight blend below starts from what was lit.
			PrevSpotlightDimColor = CurrentStrata.GetDimColor(FracThroughCurrentStrata);
			PrevSpotlightRadius = CurrentStrata.GetSpotlightRadius(FracThroughCurrentStrata);
			// The old target becomes side A so the blend starts from what is on screen.
			// Between bands no transition starts and the current band stays, so the index is
			// never -1 here.
			SetTransition(Background_B_Index, futureTargetStrataIndex);
			// At rate 1 the blend finishes in one second. At 0.2, used when only the day state
			// changed, it takes five seconds.
			if (hasLeftStrata)
				TransitionRate = 1f;
			else
				TransitionRate = 0.2f;
		}

		if (CurrentStrata.SupportWeather) {
			// Lerp by delta times a rate approaches each target gradually. At 60 frames per second
			// and rate 0.5, about 0.8 percent of the gap closes per frame. Unlisted weather states
			// leave both levels unchanged.
			switch (Weather.CurrentWeatherState) {
				case WeatherState.Sunny:
					Lightness = Mathf.Lerp(Lightness, 0f, delta * 0.5f);
					Darkness = Mathf.Lerp(Darkness, 0.9f, delta * 0.5f);
					break;
				case WeatherState.Rainstorm:
					Lightness = Mathf.Lerp(Lightness, 0.0f, delta * 0.7f);
					Darkness = Mathf.Lerp(Darkness, 0.65f, delta * 0.7f);
					break;
				case WeatherState.Snowstorm:
					Lightness = Mathf.Lerp(Lightness, 0.5f, delta * 0.6f);
					Darkness = Mathf.Lerp(Darkness, 0.9f, delta * 0.6f);
					break;
				case WeatherState.Foggy:
					Lightness = Mathf.Lerp(Lightness, 0.15f, delta * 0.4f);
					Darkness = Mathf.Lerp(Darkness, 0.85f, delta * 0.4f);
					break;
			}
		} else {
			Lightness = Mathf.Lerp(Lightness, 0f, delta * 0.5f);
			Darkness = Mathf.Lerp(Darkness, 0.9f, delta * 0.5f);
		}
		MyShaderMaterial.SetShaderParameter("lightness", Lightness);
		MyShaderMaterial.SetShaderParameter("darkness", Darkness);
		if (TransitionProgress < 1f)
		{
			// Clamped so the blend and the spotlight interpolation below never pass the new band's
			// values.
			TransitionProgress += TransitionRate * delta;
			if (TransitionProgress > 1f)
				TransitionProgress = 1f;
			MyShaderMaterial.SetShaderParameter("blend", TransitionProgress);
		}

		for (int i = 0; i < Background_Strata_A.Layers.Length; i++)
		{
			var layer = Background_Strata_A.Layers[i];
			// Each layer's offset is camera X scaled by its scroll rate, plus its own ambient
			// scroll accumulated over time.
			float parallax = layer.ScrollRate * Client.FollowCam.GlobalPosition.X;
			layer.ScrollAmount += layer.GetAmbientScrollRate(delta);
			MyShaderMaterial.SetShaderParameter("offset_a_" + (i + 1), parallax + layer.ScrollAmount);
		}
		for (int i = 0; i < Background_Strata_B.Layers.Length; i++)
		{
			var layer = Background_Strata_B.Layers[i];
			float parallax = layer.ScrollRate * Client.FollowCam.GlobalPosition.X;
			layer.ScrollAmount += layer.GetAmbientScrollRate(delta);
			MyShaderMaterial.SetShaderParameter("offset_b_" + (i + 1), parallax + layer.ScrollAmount);
		}

		// Spotlights lights.
		var currentStrata = CurrentStrata;
		float fracThroughCurrentStrata = Client.Background.FracThroughCurrentStrata;
		var currentSpotlightDimColor = currentStrata.GetDimColor(fracThroughCurrentStrata);
		var currentSpotlightRadius = currentStrata.GetSpotlightRadius(fracThroughCurrentStrata);
		// At progress 0 these hold the captured values of the old band. At progress 1 they equal
		// the current band's values at the camera's position.
		CurrentSpotlightDimColor = PrevSpotlightDimColor.Lerp(currentSpotlightDimColor, TransitionProgress);
		CurrentSpotlightRadius = PrevSpotlightRadius + (currentSpotlightRadius - PrevSpotlightRadius) * TransitionProgress;
	}
}
