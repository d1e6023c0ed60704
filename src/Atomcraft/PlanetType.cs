/*
 * Holds one planet's setup data: names, spaceship screen content, size, day and night temperature
 * keys, spawn rules and background strata. InitAmbientTemperatureTable expands the sparse
 * temperature keys into one value per row for day and night. The two getters then read those
 * arrays by row index. InitAmbientTemperatureTable must therefore run after HeightInCells and both
 * key dictionaries are set, and before any lookup, since the arrays are null until then.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft
{
    public class PlanetType
    {

        public string LocIdPlanetName;
        public string LocIdPlanetDescription;

        public Texture2D SpaceshipScreenTexture;

        public string SpaceshipScreenText;
        public string SpaceshipScreenDescription;

        public string InterplanetaryTravelDescription;

        public bool IsDemoBlocked = false;
        public bool IsComingSoon = false;


        public int WidthInCells; // Total width of the planet
        public int HeightInCells; // Total height of the planet

        /// <summary>
        /// Keys are row indices. Rows between two keys get a linearly interpolated value, and rows
        /// beyond the outermost key copy that key's value.
        /// </summary>
        public Dictionary<int, int> TemperatureKeys; // (y, temperature in celsius)
        public Dictionary<int, int> TemperatureKeysNight; // (y, temperature in celsius)

        /// <summary>
        /// Built by InitAmbientTemperatureTable with one entry per row, so its length is
        /// HeightInCells.
        /// </summary>
        int[] AmbientTemperatureTable; // (y, temperature in celsius)
        int[] AmbientTemperatureTableNight; // (y, temperature in celsius)


        public List<AmbientSpawnRule> AmbientSpawnRules;
        public List<BackgroundStrata> BackgroundStrata;


        public string BaseName;

        // init ambient temperature table so
        // we dont have to spend HeightInCells^2 loops to find the right temperature
        // was getting slowwww
        public void InitAmbientTemperatureTable()
        {
            // With no day keys, both tables are still allocated at full height but left all zero,
            // so every lookup returns 0 °C instead of failing.
            if (TemperatureKeys == null || TemperatureKeys.Count == 0)
            {
                GD.PrintErr("InitAmbientTemperatureTable: TemperatureKeys is null or empty.");

                AmbientTemperatureTable = new int[HeightInCells];
                AmbientTemperatureTableNight = new int[HeightInCells];

                return;
            }
            AmbientTemperatureTable = new int[HeightInCells];
            AmbientTemperatureTableNight = new int[HeightInCells];

            for (int y = 0; y < HeightInCells; y++)
            {
                // An exact key for this row is used as is and skips the search below.
                if (TemperatureKeys.TryGetValue(y, out int temp))
                {
                    AmbientTemperatureTable[y] = temp;
                }
                else
                {
                    // A value of -1 means no key has been found yet on that side.
                    int lower = -1;
                    int upper = -1;
                    // Each row scans every key: lower ends as the largest key at or above the row
                    // (key <= y), and upper as the smallest key at or below it (key >= y).
                    foreach (var key in TemperatureKeys.Keys)
                    {
                        if (key <= y && (lower == -1 || key > lower))
                            lower = key;
                        if (key >= y && (upper == -1 || key < upper))
                            upper = key;
                    }

                    if (lower != -1 && upper != -1)
                    {
                        // An exact match was already handled, so here lower < y < upper and the
                        // divisor is positive. For keys {0: 20, 100: -40} and y = 25, t = 0.25,
                        // and the value is 20 * 0.75 + (-40) * 0.25 = 5. The int cast truncates
                        // toward zero.
                        float t = (float)(y - lower) / (upper - lower);
                        AmbientTemperatureTable[y] = (int)(TemperatureKeys[lower] * (1 - t) + TemperatureKeys[upper] * t);
                    }
                    else if (lower != -1)
                    {
                        // Rows deeper than the last key keep that key's temperature.
                        AmbientTemperatureTable[y] = TemperatureKeys[lower];
                    }
                    else if (upper != -1)
                    {
                        // Rows above the first key take that key's temperature.
                        AmbientTemperatureTable[y] = TemperatureKeys[upper];
                    }
                    else
                    {
                        AmbientTemperatureTable[y] = 0;
                    }
                }

                // Night rows are filled by the same exact-match, interpolate or clamp steps, using
                // the night keys.
                if (TemperatureKeysNight.TryGetValue(y, out int nightTemp))
                {
                    AmbientTemperatureTableNight[y] = nightTemp;
                }
                else
                {
                    int lower = -1;
                    int upper = -1;
                    foreach (var key in TemperatureKeysNight.Keys)
                    {
                        if (key <= y && (lower == -1 || key > lower))
                            lower = key;
                        if (key >= y && (upper == -1 || key < upper))
                            upper = key;
                    }

                    if (lower != -1 && upper != -1)
                    {
                        float t = (float)(y - lower) / (upper - lower);
                        AmbientTemperatureTableNight[y] = (int)(TemperatureKeysNight[lower] * (1 - t) + TemperatureKeysNight[upper] * t);
                    }
                    else if (lower != -1)
                    {
                        AmbientTemperatureTableNight[y] = TemperatureKeysNight[lower];
                    }
                    else if (upper != -1)
                    {
                        AmbientTemperatureTableNight[y] = TemperatureKeysNight[upper];
                    }
                    else
                    {
                        AmbientTemperatureTableNight[y] = 0;
                    }
                }
            }
        }

        public Temperature GetAmbientTemperature(int y, bool isNight = false)
        {
            // Only the day table's length is checked, which works because both tables are built
            // with the same length. An out-of-range row logs an error and yields 0 °C.
            if (y < 0 || y >= AmbientTemperatureTable.Length)
            {
                GD.PrintErr("GetAmbientTemperature: y value out of bounds: " + y + " max is " + (AmbientTemperatureTable.Length - 1));
                return new Temperature(0);
            }
            if (isNight)
            {
                return new Temperature(AmbientTemperatureTableNight[y]);
            }
            return new Temperature(AmbientTemperatureTable[y]);
        }
        public short GetAmbientTemperatureHeatmapValue(int y, bool isNight = false)
        {
            if (y < 0 || y >= AmbientTemperatureTable.Length)
            {
                GD.PrintErr("GetAmbientTemperatureHeatmapValue: y value out of bounds: " + y + " max is " + (AmbientTemperatureTable.Length - 1));
                return 0;
            }
            if (isNight)
            {
                // The stored Celsius value is narrowed to short for the heatmap. Values outside
                // the short range would wrap.
                return (short)AmbientTemperatureTableNight[y];
            }
            return (short)AmbientTemperatureTable[y];
        }
    }
}
