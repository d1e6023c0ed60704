/*
 * Holds one background layer's texture and scroll values, and computes its per-frame ambient
 * scroll by easing a speed multiplier toward a weather-specific target while the current strata
 * supports weather.
 */
using Atomcraft;
using Godot;

public class BackgroundLayer
{
    public Texture2D Texture2D;
    public float ScrollAmount = 0.0f;
    public float ScrollRate = 0.0f;
    /// <summary>
    /// Starts at 0, so the ambient scroll stays 0 until weather easing raises it.
    /// </summary>
    public float AmbientScrollRateModifier;
    public float AmbientScrollRate = 0.0f;

    public float GetAmbientScrollRate(float delta)
    {
        if (Background.CurrentStrata.SupportWeather)
        {
            switch (Weather.CurrentWeatherState)
            {
                case WeatherState.Sunny:
                    // Lerp with weight delta closes that fraction of the remaining gap on each
                    // call, e.g. going from 1 toward 2 with delta 0.1 gives 1.1.
                    AmbientScrollRateModifier = Mathf.Lerp(AmbientScrollRateModifier, 2f, delta);
                    break;
                case WeatherState.Rainstorm:
                    AmbientScrollRateModifier = Mathf.Lerp(AmbientScrollRateModifier, 8f, delta);
                    break;
                case WeatherState.Snowstorm:
                    AmbientScrollRateModifier = Mathf.Lerp(AmbientScrollRateModifier, 0.8f, delta);
                    break;
                case WeatherState.Foggy:
                    AmbientScrollRateModifier = Mathf.Lerp(AmbientScrollRateModifier, 1.5f, delta);
                    break;

                default:
                    break;
            }
        }

        if (AmbientScrollRate == 0.0f)
        {
            return 0f;
        }

        return AmbientScrollRate * AmbientScrollRateModifier * delta;
    }
}
