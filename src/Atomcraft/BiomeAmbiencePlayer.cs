/*
 * Crossfades two ambience players when the weather changes. SwitchWeather and SetStrata record the
 * new state and raise a refresh flag, and Process, run each frame, advances a five-second fade,
 * sets both volumes and reloads streams from the current strata. Player A carries the previous
 * weather's sound and fades out while player B carries the current weather's sound and fades in.
 * Init must run first, since Stop and Process use the nodes it fetches.
 */
using Godot;

namespace Atomcraft;

public partial class BiomeAmbiencePlayer : Node2D
{
    private AudioStreamPlayer2D AmbiencePlayer_WeatherA;
    private AudioStreamPlayer2D AmbiencePlayer_WeatherB;
    /// <summary>
    /// Starts at -1, so the first SetStrata call with any other index triggers a stream reload.
    /// </summary>
    private int StrataIndex  = -1;
    private WeatherState CurrentWeatherState;
    private WeatherState PreviousWeatherState;
    private const float WEATHER_CROSSFADE_DURATION = 5.0f;
    private float DurationRemainingInWeatherTransition = 0.0f;
    private bool NeedsRefresh = false;

    public BiomeAmbiencePlayer Init()
    {
        AmbiencePlayer_WeatherA = GetNode<AudioStreamPlayer2D>("WeatherA");
        AmbiencePlayer_WeatherB = GetNode<AudioStreamPlayer2D>("WeatherB");
        return this;
    }

    public void SetStrata(int strataIndex)
    {
        if (strataIndex != StrataIndex)
            NeedsRefresh = true;
        StrataIndex = strataIndex;
    }

    public void SwitchWeather(WeatherState newWeatherState)
    {
		// Ignoring a repeat of the same state keeps a fade that is already running from
		// restarting.
		if(newWeatherState == CurrentWeatherState)
			return;

        PreviousWeatherState = CurrentWeatherState;
        CurrentWeatherState = newWeatherState;
        DurationRemainingInWeatherTransition = WEATHER_CROSSFADE_DURATION;
        NeedsRefresh = true;
    }

    public void Stop()
	{
		AmbiencePlayer_WeatherA.Stop();
		AmbiencePlayer_WeatherB.Stop();
	}

    public void Process(float delta, float blend_factor)
    {
        DurationRemainingInWeatherTransition = Mathf.Max(DurationRemainingInWeatherTransition - delta, 0.0f);

        // If CurrentWeather is active, we should fade towards it
        float blend_weather = 1.0f - DurationRemainingInWeatherTransition / WEATHER_CROSSFADE_DURATION;
        // Example: with 2.5 s remaining, blend_weather is 0.5, so both players sit at half of
        // blend_factor. At 0 s remaining, A reaches -80 dB and B reaches full volume.
        float blend_factor_weather_current = blend_factor * (1.0f - blend_weather);
        float blend_factor_weather_previous = blend_factor * blend_weather;

        float volumeDB = Audio.AmbienceVolumeDb;
        if (volumeDB < -80f)
            volumeDB = -80f;

		AmbiencePlayer_WeatherA.VolumeDb = Mathf.Lerp(-80f, volumeDB, blend_factor_weather_current);
		AmbiencePlayer_WeatherB.VolumeDb = Mathf.Lerp(-80f, volumeDB, blend_factor_weather_previous);

		// A player that has finished is restarted, and any refresh reloads both players so they
		// follow the new strata and weather.
		if (!AmbiencePlayer_WeatherA.Playing || NeedsRefresh)
		{
			AmbiencePlayer_WeatherA.Stream = Background.GetStrata(StrataIndex).GetAmbienceForWeatherState(PreviousWeatherState);
			if(AmbiencePlayer_WeatherA.Stream != null)
                AmbiencePlayer_WeatherA.Play();
		}
		
		if (!AmbiencePlayer_WeatherB.Playing || NeedsRefresh)
		{
			AmbiencePlayer_WeatherB.Stream = Background.GetStrata(StrataIndex).GetAmbienceForWeatherState(CurrentWeatherState);
			if(AmbiencePlayer_WeatherB.Stream != null)
                AmbiencePlayer_WeatherB.Play();
		}

        NeedsRefresh = false;
    }
}
