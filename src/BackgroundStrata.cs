/*
 * Describes one vertical band of the background by its Y range, layers, dimming colours, spotlight
 * radii, weather support, ambience per weather and music options. Callers test a Y value with
 * ContainsY and turn a fraction from 0 to 1 into a colour or radius by clamped linear
 * interpolation. The copy constructor assigns field by field, so the new object shares the
 * source's layer array and track list instead of duplicating them.
 */
using Atomcraft;
using Godot;
using Godot.Collections;
using System.Collections.Generic;

public class BackgroundStrata
{
    public BackgroundLayer[] Layers;
    public float MinY;
    public float MaxY;
    public Color MinDimColor;
    public Color MaxDimColor;
    public float MinSpotlightRadius;
    public float MaxSpotlightRadius;
    public bool IsDay = false;
    public bool SupportWeather = false;
    public AudioStream Ambience_Clear;
    public AudioStream Ambience_Rain;
    public AudioStream Ambience_Snow;
    public GenericDropTable<int> MusicDropTable;
    public List<string> UnlockableMusicTracks;

    public bool ContainsY(float y)
    {
        // MinY is inclusive and MaxY exclusive, so two strata that meet at one Y never both claim
        // it.
        return y >= MinY && y < MaxY;
    }

    public AudioStream GetAmbienceForWeatherState(WeatherState weatherState)
    {
        switch (weatherState)
        {
            case WeatherState.Sunny:
                return Ambience_Clear;
            case WeatherState.Rainstorm:
                return Ambience_Rain;
            case WeatherState.Snowstorm:
                return Ambience_Snow;
            case WeatherState.Foggy:
                // Fog reuses the clear ambience, and any other state yields null.
                return Ambience_Clear;
            default:
                return null;
        }
    }

    public Color GetDimColor(float frac)
    {
        frac = Mathf.Clamp(frac, 0.0f, 1.0f);
        return MinDimColor.Lerp(MaxDimColor, frac);
    }

    public float GetSpotlightRadius(float frac)
    {
        frac = Mathf.Clamp(frac, 0.0f, 1.0f);
        // Example: radii 50 to 150 with frac 0.3 give 80, and frac 2 clamps to 150.
        return MinSpotlightRadius + (MaxSpotlightRadius - MinSpotlightRadius) * frac;
    }

    public BackgroundStrata(BackgroundStrata other)
    {
        Layers = other.Layers;
        MinY = other.MinY;
        MaxY = other.MaxY;
        MinDimColor = other.MinDimColor;
        MaxDimColor = other.MaxDimColor;
        MinSpotlightRadius = other.MinSpotlightRadius;
        MaxSpotlightRadius = other.MaxSpotlightRadius;
        IsDay = other.IsDay;
        SupportWeather = other.SupportWeather;
        Ambience_Clear = other.Ambience_Clear;
        Ambience_Rain = other.Ambience_Rain;
        Ambience_Snow = other.Ambience_Snow;
        MusicDropTable = other.MusicDropTable;
        UnlockableMusicTracks = other.UnlockableMusicTracks;
    }

    public BackgroundStrata() { }
}
