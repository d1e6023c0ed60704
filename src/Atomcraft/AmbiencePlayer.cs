/*
 * Crossfades two biome ambience players according to the local avatar's height. Init must run
 * first, because Stop and Process use the static players it fetches. Process does nothing until
 * Start sets the flag.
 */
namespace Atomcraft;

public partial class AmbiencePlayer : Node2D
{
	public static AmbiencePlayer Instance;
	static BiomeAmbiencePlayer Biome_A;
	static BiomeAmbiencePlayer Biome_B;
	static bool AmbienceOn;

	public AmbiencePlayer Init()
	{
		Instance = this;
		Biome_A = GetNode<BiomeAmbiencePlayer>("BiomeA").Init();
		Biome_B = GetNode<BiomeAmbiencePlayer>("BiomeB").Init();
		return this;
	}

	public static void Start()
	{
		AmbienceOn = true;
	}

	public static void Stop()
	{
		Biome_A.Stop();
		Biome_B.Stop();
		AmbienceOn = false;
	}

	public static void Process(float delta)
	{
		if (!AmbienceOn)
			return;
		if (Game.LocalAvatar == null)
			return;

		// Biome_A always tracks the lower stratum and Biome_B the upper one. An interpolation
		// factor of 0.25 gives A a weight of 0.75 and B a weight of 0.25, so the two weights
		// always sum to 1.
		StrataInterpolationValue pair = Client.Background.GetTargetStrataPair(Game.LocalAvatar.GlobalPosition.Y);
		Biome_A.SetStrata(pair.LowerStrataIndex);
		Biome_B.SetStrata(pair.UpperStrataIndex);
		Biome_A.SwitchWeather(Weather.CurrentWeatherState);
		Biome_B.SwitchWeather(Weather.CurrentWeatherState);

		var slide_state_lower = 1f - pair.InterpolationFactor;
		var slide_state_upper = pair.InterpolationFactor;

		Biome_A.Process(delta, slide_state_lower);
		Biome_B.Process(delta, slide_state_upper);
	}
}
