/*
 * Keeps one global weather state and countdown in static members, so every instance and caller
 * sees the same weather. Init and Reset set it back to Sunny with a long random wait. The Start
 * methods force a given state with a matching wait. Process must be called each frame with the
 * elapsed time. When the countdown runs out, it moves Sunny to a rain or snow storm and any other
 * state back to Sunny, drawing a fresh countdown each time. AmbientTemperatureShift reads the
 * current state so other code can cool the world during snow.
 */
using Godot;

namespace Atomcraft
{
    public class Weather
    {
        public static WeatherState CurrentWeatherState { get; private set; } = WeatherState.Sunny;

        /// <summary>
        /// Bounds for the calm spell before the next storm, in the same units as the delta passed
        /// to Process. The storm bounds below are far shorter, so the weather spends most of its
        /// time calm.
        /// </summary>
        private const double MIN_TIME_TO_NEXT_PRECIPITATION = 3600;
        private const double MAX_TIME_TO_NEXT_PRECIPITATION = 4800;
        private const double MIN_TIME_TO_PRECIPITATION_END = 90;
        private const double MAX_TIME_TO_PRECIPITATION_END = 180;
        private const short AMBIENT_TEMPERATURE_SHIFT_FOR_SNOWSTORM = -30;

        /// <summary>
        /// Starts at a fixed 300 rather than a random value, so the first change comes after 300
        /// units unless Init or Reset runs first and replaces it.
        /// </summary>
        public static double TimeUntilNextWeatherChange = 300;

        public static short AmbientTemperatureShift
        {
            get
            {
                // Only a snowstorm lowers the temperature, by 30; every other state, Sunny
                // included, gives 0.
                if (CurrentWeatherState == WeatherState.Snowstorm) return AMBIENT_TEMPERATURE_SHIFT_FOR_SNOWSTORM;

                return 0;
            }
        }

        public static void StartSunny()
        {
            CurrentWeatherState = WeatherState.Sunny;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
        }

        public static void StartRainstorm()
        {
            CurrentWeatherState = WeatherState.Rainstorm;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_PRECIPITATION_END, MAX_TIME_TO_PRECIPITATION_END);
        }

        public static void StartSnowstorm()
        {
            CurrentWeatherState = WeatherState.Snowstorm;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_PRECIPITATION_END, MAX_TIME_TO_PRECIPITATION_END);
        }

        /// <summary>
        /// Foggy gets the long calm-spell wait, unlike the other non-sunny states.
        /// </summary>
        public static void StartFoggy()
        {
            CurrentWeatherState = WeatherState.Foggy;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
        }

        public static void StartFirestorm()
        {
            CurrentWeatherState = WeatherState.Firestorm;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_PRECIPITATION_END, MAX_TIME_TO_PRECIPITATION_END);
        }

        public static void StartAcidRain()
        {
            CurrentWeatherState = WeatherState.AcidRain;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_PRECIPITATION_END, MAX_TIME_TO_PRECIPITATION_END);
        }

        public void Init()
        {
            CurrentWeatherState = WeatherState.Sunny;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
        }

        public void Reset()
        {
            CurrentWeatherState = WeatherState.Sunny;
            TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
        }

        public void Process(float delta)
        {
            // Any overshoot below zero is dropped, because whichever branch runs assigns a fresh
            // countdown instead of adding to the remainder.
            TimeUntilNextWeatherChange -= delta;

            if (TimeUntilNextWeatherChange <= 0)
            {
                switch (CurrentWeatherState)
                {
                    case (WeatherState.Sunny):
                        // The int overload of RandRange includes both ends, so 0 comes up one time
                        // in three: rain has a 1/3 chance and snow 2/3.
                        if (GD.RandRange(0, 2) == 0)
                        {
                            CurrentWeatherState = WeatherState.Rainstorm;
                            GD.Print("Weather changed to Rainstorm");
                        }
                        else
                        {
                            CurrentWeatherState = WeatherState.Snowstorm;
                            GD.Print("Weather changed to Snowstorm");
                        }
                        TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_PRECIPITATION_END, MAX_TIME_TO_PRECIPITATION_END);
                        break;
                    case (WeatherState.Rainstorm):
                        CurrentWeatherState = WeatherState.Sunny;
                        TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
                        GD.Print("Weather changed to Sunny");
                        break;
                    case (WeatherState.Snowstorm):
                        CurrentWeatherState = WeatherState.Sunny;
                        TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
                        GD.Print("Weather changed to Sunny");
                        break;
                    // Foggy, Firestorm and AcidRain can only be set by the Start methods; they end
                    // here and return to Sunny.
                    default:
                        CurrentWeatherState = WeatherState.Sunny;
                        TimeUntilNextWeatherChange = GD.RandRange(MIN_TIME_TO_NEXT_PRECIPITATION, MAX_TIME_TO_NEXT_PRECIPITATION);
                        GD.Print("Weather changed to Sunny");
                        break;
                }
            }
        }
    }
}
