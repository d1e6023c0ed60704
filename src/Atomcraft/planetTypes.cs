/*
 * Builds the fixed registry of planet kinds the game offers and answers lookups into it. Init must
 * run before any lookup. It builds four PlanetType objects in turn: Primora, Cryalune, Wacky and
 * Ignis. Each gets display text, a size, day and night temperature keys, ambient spawn rules and a
 * list of BackgroundStrata depth bands, and is then appended through Add, so a planet's id is its
 * position in that order. After all four are registered, a final pass calls
 * InitAmbientTemperatureTable on each, while Get resolves an id and the two name lookups scan the
 * same list for a matching BaseName.
 */
using Godot;
using System;
using System.Collections.Generic;

// This is a handcrafted file containing descriptions of every PlanetType used in the game.
// Where possible numbers here are consolidated to Consts.cs
// And constructors in Scripts/procgen/planetTypes.

namespace Atomcraft
{
    /// <summary>
    /// Holds no state beyond List. Every member either reads that one list or appends to it, and
    /// nothing in the class removes from it or clears it, so the registry keeps whatever Init put
    /// there for the rest of the process.
    /// </summary>
    public static class PlanetTypes
    {
        /// <summary>
        /// Backing store for every registered PlanetType, indexed by id. It starts empty, so until
        /// Init runs Get throws for any id and both name lookups report no match. Only Add appends
        /// to it, so a second Init call would place four more planets after the first four, at ids
        /// 4 to 7.
        /// </summary>
        static List<PlanetType> List = new List<PlanetType>();

        /// <summary>
        /// Returns the planet at index planetTypeId with no range check of its own; the List
        /// indexer throws ArgumentOutOfRangeException for a negative id or one at or beyond Count.
        /// After Init, ids 0, 1, 2 and 3 are Primora, Cryalune, Wacky and Ignis, following the
        /// order of the Add calls.
        /// </summary>
        public static PlanetType Get(int planetTypeId)
        {
            return List[planetTypeId];
        }

        // returns false if no match found
        public static bool GetByBaseName(string baseName, out PlanetType result)
        {
            // Linear scan in registration order using string ==, which compares ordinally and is
            // case-sensitive, so "Primora" does not match the stored "primora". When two planets
            // share a BaseName, the one registered first wins and later ones are never reached. A
            // null baseName matches only a planet whose BaseName is null, and Init gives all four
            // planets a BaseName.
            foreach (PlanetType planetType in List)
            {
                if (planetType.BaseName == baseName)
                {
                    result = planetType;
                    return true;
                }
            }
            // On no match the out parameter still has to be assigned before returning, so result
            // is set to null; callers must check the returned bool before using result.
            result = null;
            return false;
        }

        // returns -1 if no match found
        public static int GetIdByBaseName(string baseName)
        {
            // Same ordinal, first-match scan as GetByBaseName, but it returns the index, which is
            // exactly the id Get accepts. For example, "ignis" yields 3 after Init because Ignis
            // is the fourth planet added.
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i].BaseName == baseName)
                {
                    return i;
                }
            }
            // -1 is the not-found marker. It must be checked before being handed to Get, whose
            // list indexer throws on a negative index.
            return -1;
        }

        /// <summary>
        /// The only path into List. Because it is private, only Init can register planets, so ids
        /// are fixed by the order of the Add calls there. Inserting a new planet ahead of an
        /// existing block shifts the id of every planet after it.
        /// </summary>
        private static void Add(PlanetType planetType)
        {
            List.Add(planetType);
        }

        /// <summary>
        /// Populates the registry. It loads textures through ResourceLoader and audio streams
        /// through AudioCueTypes as it goes, so it needs the Godot resource system to be usable,
        /// and it must run before any Get or name lookup. Each planet is fully configured in a
        /// local before Add, and temperature tables are built only after all four are in the list.
        /// </summary>
        public static void Init()
        {
            // One local is reused for all four planets. Each block overwrites it with a fresh
            // PlanetType, so a block must finish configuring its planet and call Add before the
            // next new PlanetType() replaces the reference.
            PlanetType planetType;
            // Scratch stratum used only by the Primora block, which appends strata one at a time
            // after its initial list. The other three planets build their strata inline and never
            // touch this variable.
            BackgroundStrata backgroundStrata;



            // Primora is added first, so its id is 0. It is also the only planet in this file
            // given any ambient spawn rules.
            planetType = new PlanetType();
            // The two LocId fields hold uppercase key strings following the PLANET_PROFILE_NAME_
            // and PLANET_DESCRIPTION_ pattern shared by all four planets. The SpaceshipScreen and
            // travel fields below hold literal display text instead.
            planetType.LocIdPlanetName = "PLANET_PROFILE_NAME_PRIMORA";
            planetType.LocIdPlanetDescription = "PLANET_DESCRIPTION_PRIMORA";
            // ResourceLoader.Load returns a general Resource, and the as cast gives null instead
            // of throwing when the loaded resource is not a Texture2D. A missing or wrongly typed
            // asset therefore becomes a null texture here rather than failing at this point.
            planetType.SpaceshipScreenTexture = ResourceLoader.Load("res://Art/planet_green.png") as Texture2D;
            planetType.SpaceshipScreenText = "Primora";
            planetType.SpaceshipScreenDescription = "A broken planet, once a thriving world, now a desolate wasteland.";
            planetType.InterplanetaryTravelDescription = "Ruins of Primora";
            // Primora is the only planet with IsDemoBlocked and IsComingSoon both false; the other
            // three set both flags to true.
            planetType.IsDemoBlocked = false;
            planetType.IsComingSoon = false;
            // BaseName is the string both name lookups compare against, so it should stay unique
            // across planets. Changing its spelling or case breaks any caller that looks the
            // planet up by the old string, because the comparison is exact.
            planetType.BaseName = "primora";
            // The planet is 6144 by 6144 cells, the same size as the other three. The last key in
            // each Primora temperature table is also 6144, so the keys reach the full height.
            planetType.WidthInCells = 6144;
            planetType.HeightInCells = 6144;
            // Keys ascend from 1728 to 6144, and each is paired with a temperature value. The day
            // table moves from 275 at 1728 to 295 at 2304, holds 295 through 3840, and jumps to
            // 1573 at 4416, keeping that value to 6144. InitAmbientTemperatureTable, called at the
            // end of Init, runs after this table is assigned.
            planetType.TemperatureKeys = new()
            {
                {1728, 275}, // primora: atmosphere begins to darken outside the planet
                {2304, 295}, // primora: reaches this temperature by the time you reach the surface
                {2496, 295}, // primora: building caves darker
                {3264, 295}, // primora: caves begin to look darker
                {3840, 295}, // primora: dark caves start to lighten
                {4416, 1573}, // primora: dark caves have their most light
                {6144, 1573} // above max
            };
            // The night table uses the same seven keys as the day table and differs only at 2304,
            // where it holds 285 instead of 295. The surface key is therefore 10 lower at night,
            // while every key from 2496 down matches the day values.
            planetType.TemperatureKeysNight = new()
            {
                {1728, 275}, // atmosphere begins to darken outside the planet
                {2304, 285}, // primora: reaches this temperature by the time you reach the surface
                {2496, 295}, // primora: building caves darker
                {3264, 295}, // primora: caves begin to look darker
                {3840, 295}, // primora: dark caves start to lighten
                {4416, 1573}, // primora: dark caves have their most light
                {6144, 1573} // above max
            };

            // Six rules in three pairs, each bounded by two ProcGen positions. Chicken and Cow run
            // from the surface top to the caves top, Blue and Yellow Slime from the caves top to
            // the city top, and Red Slime and Ghost from the city top to the dark top. The two
            // deeper pairs pass a trailing true that the surface pair omits, so the surface pair
            // takes the constructor's default for that parameter. Each rule wraps
            // SpawnManager.GetValidSpawnPositions in its own delegate instance.
            planetType.AmbientSpawnRules = new()
            {
                new AmbientSpawnRule("Chicken", ProcGen.TOP_OF_SURFACE_IN_GLOBALPOSITION, ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION,
                        3, 60.0f, 90.0f, false,
                        new GetValidSpawnPositionsDelegate(SpawnManager.GetValidSpawnPositions)),
                new AmbientSpawnRule("Cow", ProcGen.TOP_OF_SURFACE_IN_GLOBALPOSITION, ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION,
                        3, 60.0f, 90.0f, false,
                        new GetValidSpawnPositionsDelegate(SpawnManager.GetValidSpawnPositions)),

                new AmbientSpawnRule("Blue Slime", ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION, ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION,
                        5, 35.0f, 45.0f, false,
                        new GetValidSpawnPositionsDelegate(SpawnManager.GetValidSpawnPositions), true),
                new AmbientSpawnRule("Yellow Slime", ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION, ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION,
                        5, 35.0f, 45.0f, false,
                        new GetValidSpawnPositionsDelegate(SpawnManager.GetValidSpawnPositions), true),

                new AmbientSpawnRule("Red Slime", ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION, ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION,
                        5, 35.0f, 45.0f, false,
                        new GetValidSpawnPositionsDelegate(SpawnManager.GetValidSpawnPositions), true),
                new AmbientSpawnRule("Ghost", ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION, ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION,
                        5, 35.0f, 45.0f, false,
                        new GetValidSpawnPositionsDelegate(SpawnManager.GetValidSpawnPositions), true),
            };

            // Primora's BackgroundStrata - start
            planetType.BackgroundStrata = new()
            {
                // atmosphere - day
                new()
                {
                    // The list starts with only this day atmosphere band; the rest are appended
                    // below. The final order is atmosphere, surface, caves, city, dark and lava,
                    // each as day then night. All three layers here reuse bg_primora.png with
                    // ScrollRate 0, 0.000065 and 0.000125, so the rate is the only difference
                    // between them. Both dim colours are Consts.TRANSPARENT_BLACK and the
                    // spotlight is 2048 at both ends.
                    Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.0f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                    },
                    MinY = (0),
                    MaxY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                    MinDimColor = (Consts.TRANSPARENT_BLACK),
                    MaxDimColor = (Consts.TRANSPARENT_BLACK),
                    MinSpotlightRadius = (2048),
                    MaxSpotlightRadius = (2048),
                    IsDay = (true),
                    SupportWeather = (false),
                    MusicDropTable = new GenericDropTable<int>(
                        new System.Collections.Generic.Dictionary<int, int>{
                                    {AudioCueTypes.MUSIC_STARVALLEY, 75},
                                    {AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    {AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                    {AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                                    }),
                    UnlockableMusicTracks = new System.Collections.Generic.List<String>{
                                    AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                    AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                    AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                    AudioCueTypes.TRACKNAME_STARVALLEY
                    },
                },
            };
            // atmosphere - night
            backgroundStrata = new();
            // Night counterpart of the atmosphere band in the initializer. It has the same three
            // bg_primora.png layers at the same rates and the same MinY and MaxY, and differs only
            // in IsDay being false and in the dim colours set below.
            backgroundStrata.Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000000f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f }
                    };
            // In this file, each day band and its night band share identical MinY and MaxY, so a
            // height alone does not single out one band; IsDay is the field that differs between
            // them.
            backgroundStrata.MinY = (0);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION);
            // Explicit black with alpha 0.5 at MinY and 0.95 at MaxY, where the day band uses
            // Consts.TRANSPARENT_BLACK at both ends. Cryalune and Ignis write the same colours as
            // Godot.Colors.Black * 0.5f and * 0.95f. Godot's C# Color multiplication scales all
            // four channels, so those give the same (0, 0, 0, 0.5) and (0, 0, 0, 0.95).
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 0.95f);
            backgroundStrata.MinSpotlightRadius = 2048;
            backgroundStrata.MaxSpotlightRadius = 2048;
            backgroundStrata.IsDay = (false);
            backgroundStrata.SupportWeather = (false);
            // Each stratum builds its own GenericDropTable from a fresh dictionary, even when the
            // entries repeat another band's. The weights total 75 + 25 + 25 + 25 = 150; if draws
            // follow weight, STARVALLEY comes up 75 times in 150 (half) and each other track once
            // in six. A Dictionary collection initializer calls Add, so repeating a cue constant
            // inside one initializer throws ArgumentException when Init runs.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(
                new System.Collections.Generic.Dictionary<int, int>{
                                    {AudioCueTypes.MUSIC_STARVALLEY, 75},
                                    {AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    {AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                    {AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                                    });
            // UnlockableMusicTracks holds TRACKNAME_ strings, a separate set of constants from the
            // MUSIC_ cue ids that key the drop table. The two collections are therefore maintained
            // independently, and a track can be listed in one without appearing in the other.
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>{
                                    AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                    AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                    AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                    AudioCueTypes.TRACKNAME_STARVALLEY
                            };
            // Appends after the day atmosphere band created in the list initializer. The order of
            // these Add calls fixes each band's index within BackgroundStrata.
            planetType.BackgroundStrata.Add(backgroundStrata);

            // surface - day
            backgroundStrata = new();
            // The first layer is the only Primora layer with a nonzero AmbientScrollRate: it has
            // ScrollRate 0 and AmbientScrollRate 0.005. The two mid layers both use
            // bg_grassy_mid.png at ScrollRate 0.000065 with no ambient rate.
            backgroundStrata.Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_grassy_back.png") as Texture2D, ScrollRate = 0.00000f, AmbientScrollRate = 0.005f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_grassy_mid.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_grassy_mid.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                    };
            // The surface bands start at TOP_OF_ATMOSPHERE, where the atmosphere bands end, and
            // stop at TOP_OF_CAVES, where the cave bands start. Shared ProcGen boundaries chain
            // every Primora band in the same way, from 0 down to the lava band.
            backgroundStrata.MinY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION);
            backgroundStrata.MinDimColor = (Consts.TRANSPARENT_BLACK);
            backgroundStrata.MaxDimColor = (Consts.TRANSPARENT_BLACK);
            backgroundStrata.MinSpotlightRadius = 2048;
            backgroundStrata.MaxSpotlightRadius = 2048;
            backgroundStrata.IsDay = (true);
            // Only the atmosphere bands set SupportWeather, to false, and the two surface bands
            // set it to true. The bands from the caves down leave it at BackgroundStrata's
            // default.
            backgroundStrata.SupportWeather = (true);
            // The surface day band supplies three ambience streams, one each for clear, rain and
            // snow, fetched by cue id. The night surface band below changes only the clear stream,
            // to AMBIENCE_NIGHT, and keeps rain and snow.
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_DAY);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_RAIN);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_SNOW);
            // Four tracks at 25 each make a total of 100. If draws follow weight, each track plays
            // a quarter of the time, so unlike the atmosphere table no track is favoured.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    {AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    {AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                    {AudioCueTypes.MUSIC_FROSTYSUMMER, 25},
                                    {AudioCueTypes.MUSIC_STARVALLEY, 25}
            });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                AudioCueTypes.TRACKNAME_SNAPPYDUST,
                AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                AudioCueTypes.TRACKNAME_STARVALLEY
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // surface - night
            backgroundStrata = new();
            // The night surface swaps the backdrop to bg_blue_cropped.png with both rates 0, so
            // that layer does not scroll at all. The grassy mid layers switch to their dark
            // variant at the same 0.000065 rate.
            backgroundStrata.Layers = new BackgroundLayer[]{
                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_blue_cropped.png") as Texture2D, ScrollRate = 0.0f, AmbientScrollRate = 0.0f },
                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_grassy_mid_dark.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_grassy_mid_dark.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                };
            backgroundStrata.MinY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION);
            // Same dimming as the night atmosphere band: alpha 0.5 at MinY rising to 0.95 at MaxY.
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.5f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 0.95f);
            // The night surface narrows the spotlight from 2048 to 1600. Both ends are equal, so
            // the radius does not vary across this band.
            backgroundStrata.MinSpotlightRadius = 1600;
            backgroundStrata.MaxSpotlightRadius = 1600;
            backgroundStrata.IsDay = (false);
            backgroundStrata.SupportWeather = (true);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_NIGHT);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_RAIN);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_SNOW);
            // MUSIC_FACINGTHEDARK takes the heavy 75 weight that STARVALLEY has in the atmosphere
            // tables: 75 of a 150 total, with three 25-weight tracks making up the rest.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_FACINGTHEDARK, 75},
                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                    { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
            });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                AudioCueTypes.TRACKNAME_SNAPPYDUST,
                AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                AudioCueTypes.TRACKNAME_STARVALLEY
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // caves
            backgroundStrata = new();
            // All three cave layers use the same bg_primora_caves.png at ScrollRate 0.00025, so
            // they move together. That rate is exactly twice the 0.000125 of the front atmosphere
            // layer.
            backgroundStrata.Layers = new BackgroundLayer[]{
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            // The caves band covers TOP_OF_CAVES to TOP_OF_CITY, the same vertical range given to
            // the Blue and Yellow Slime spawn rules above.
            backgroundStrata.MinY = ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION;
            backgroundStrata.MaxY = ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION;
            // Dimming starts darker than on the surface, with alpha 0.75 at MinY and 0.85 at MaxY.
            // The spotlight drops to 768 at both ends.
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 0.85f);
            backgroundStrata.MinSpotlightRadius = 768;
            backgroundStrata.MaxSpotlightRadius = 768;
            // IsDay true marks the day copy. The band added next is identical except that IsDay is
            // false, so the caves look and sound the same at any time of day.
            backgroundStrata.IsDay = true;
            // Clear, rain and snow all use the limestone-caves ambience, so the weather state does
            // not change what this band plays.
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LIMESTONE_CAVES);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LIMESTONE_CAVES);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LIMESTONE_CAVES);
            // UndergroundDystopia has 75 of a 150 total, and the other three tracks 25 each. The
            // same table is rebuilt entry for entry in the night copy.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_UNDERGROUNDDYSTOPIA, 75},
                                    { AudioCueTypes.MUSIC_FACINGTHEDARK, 25},
                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25}
            });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_FACINGTHEDARK,
                AudioCueTypes.TRACKNAME_UNDERGROUNDDYSTOPIA
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // Night copy of the caves band: every value matches the band above except IsDay, which
            // is set to false further down.
            backgroundStrata = new();
            backgroundStrata.Layers = new BackgroundLayer[]{
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            backgroundStrata.MinY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION);
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.75f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 0.85f);
            backgroundStrata.MinSpotlightRadius = 768;
            backgroundStrata.MaxSpotlightRadius = 768;
            backgroundStrata.IsDay = (false);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LIMESTONE_CAVES);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LIMESTONE_CAVES);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LIMESTONE_CAVES);
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_UNDERGROUNDDYSTOPIA, 75},
                                    { AudioCueTypes.MUSIC_FACINGTHEDARK, 25},
                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25}
            });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_FACINGTHEDARK,
                AudioCueTypes.TRACKNAME_UNDERGROUNDDYSTOPIA
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // city
            backgroundStrata = new();
            // City layers put bg_primora_caves.png twice at 0.000125 behind
            // bg_buried_city_buildings.png at 0.00025, so the buildings layer moves at twice the
            // rate of the two cave layers.
            backgroundStrata.Layers = new BackgroundLayer[]{
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_buried_city_buildings.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            // The city band spans TOP_OF_CITY to TOP_OF_DARK, the same range used by the Red Slime
            // and Ghost spawn rules.
            backgroundStrata.MinY = (ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION);
            // Dimming rises again, from alpha 0.85 at MinY to 0.975 at MaxY. The spotlight stays
            // at 768, the same as in the caves, so the extra darkness here comes only from the dim
            // colour.
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.85f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 0.975f);
            backgroundStrata.MinSpotlightRadius = 768; // city is very dark
            backgroundStrata.MaxSpotlightRadius = 768;
            backgroundStrata.IsDay = (true);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_BURIED_CITY);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_BURIED_CITY);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_BURIED_CITY);
            // Three tracks at 30 each make a total of 90, so if draws follow weight each track
            // gets one third.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(
                new System.Collections.Generic.Dictionary<int, int>{
                    { AudioCueTypes.MUSIC_SUNKENCITY, 30},
                    { AudioCueTypes.MUSIC_PILLARSOFTHEUNDERGROUND, 30},
                    { AudioCueTypes.MUSIC_UNDERGROUNDDYSTOPIA, 30}
                });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_SUNKENCITY,
                AudioCueTypes.TRACKNAME_PILLARSOFTHEUNDERGROUND
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // Night copy of the city band; only IsDay differs.
            backgroundStrata = new();
            backgroundStrata.Layers = new BackgroundLayer[]{
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_buried_city_buildings.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            backgroundStrata.MinY = (ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION);
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.85f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 0.975f);
            backgroundStrata.MinSpotlightRadius = 768; // city is very dark
            backgroundStrata.MaxSpotlightRadius = 768;
            backgroundStrata.IsDay = (false);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_BURIED_CITY);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_BURIED_CITY);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_BURIED_CITY);
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(
                new System.Collections.Generic.Dictionary<int, int>{
                    { AudioCueTypes.MUSIC_SUNKENCITY, 30},
                    { AudioCueTypes.MUSIC_PILLARSOFTHEUNDERGROUND, 30},
                    { AudioCueTypes.MUSIC_UNDERGROUNDDYSTOPIA, 30}
                });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_SUNKENCITY,
                AudioCueTypes.TRACKNAME_PILLARSOFTHEUNDERGROUND
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // Band from TOP_OF_DARK to TOP_OF_LAVA, drawn with mushroom-cave art: two
            // bg_mushroom_caves.png layers at 0.000125 and a bg_mushroom_caves_fg.png layer at
            // 0.00025.
            backgroundStrata = new();
            backgroundStrata.Layers = new BackgroundLayer[]{
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_mushroom_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_mushroom_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_mushroom_caves_fg.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            backgroundStrata.MinY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION);
            // Dimming runs from alpha 0.975 at MinY to a fully opaque 1.0 at MaxY.
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.975f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            backgroundStrata.MinSpotlightRadius = 768;
            // This is the only Primora band whose two spotlight ends differ: 768 at MinY shrinking
            // to 256 at MaxY, one third of the starting radius.
            backgroundStrata.MaxSpotlightRadius = 256; // dark is very, very dark
            backgroundStrata.IsDay = (true);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_MUSHROOM_CAVES);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_MUSHROOM_CAVES);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_MUSHROOM_CAVES);
            // The weights 60, 30 and 10 total exactly 100, so under weight-proportional drawing
            // each reads directly as a percentage: GlowingCave 60, SunkenCity 30 and
            // PillarsOfTheUnderground 10.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 60},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 30},
                                    { AudioCueTypes.MUSIC_PILLARSOFTHEUNDERGROUND, 10}
            });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_GLOWINGCAVE
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // Night copy of the dark band; only IsDay differs.
            backgroundStrata = new();
            backgroundStrata.Layers = new BackgroundLayer[]{
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_mushroom_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_mushroom_caves.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f },
                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_mushroom_caves_fg.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            backgroundStrata.MinY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION);
            backgroundStrata.MinDimColor = new Color(0.0f, 0.0f, 0.0f, 0.975f);
            backgroundStrata.MaxDimColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
            backgroundStrata.MinSpotlightRadius = 768;
            backgroundStrata.MaxSpotlightRadius = 256; // dark is very, very dark
            backgroundStrata.IsDay = (false);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_MUSHROOM_CAVES);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_MUSHROOM_CAVES);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_MUSHROOM_CAVES);
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(
                new System.Collections.Generic.Dictionary<int, int>{
                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 60},
                    { AudioCueTypes.MUSIC_SUNKENCITY, 30},
                    { AudioCueTypes.MUSIC_PILLARSOFTHEUNDERGROUND, 10}
                });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_GLOWINGCAVE
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // lava caves - day
            backgroundStrata = new();
            // The lava bands use bg_lava_caves.png on all three layers at 0.00025, the same layer
            // layout as the cave bands with different art.
            backgroundStrata.Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            // MaxY is float.MaxValue, so the lava band has no far limit and covers every y at or
            // beyond TOP_OF_LAVA, including values past the 6144-cell height.
            backgroundStrata.MinY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (float.MaxValue);
            // Red * 0.875f gives (0.875, 0, 0, 0.875) and Red * 0.5f gives (0.5, 0, 0, 0.5).
            // Unlike the bands above, the MinY colour is the stronger one, with alpha falling from
            // 0.875 to 0.5 across the band. The spotlight widens back to 1600 at both ends.
            backgroundStrata.MinDimColor = Godot.Colors.Red * 0.875f;
            backgroundStrata.MaxDimColor = Godot.Colors.Red * 0.5f;
            backgroundStrata.MinSpotlightRadius = 1600;
            backgroundStrata.MaxSpotlightRadius = 1600;
            backgroundStrata.IsDay = (true);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES);
            // Heatwave 60, GlowingCave 30 and SunkenCity 10 total 100. Only TRACKNAME_HEATWAVE is
            // listed as unlockable in this band.
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(
                new System.Collections.Generic.Dictionary<int, int>{
                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_HEATWAVE
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // lava caves - night
            backgroundStrata = new();
            // Night copy of the lava band, identical except for IsDay being false. Once it is
            // added, Primora's BackgroundStrata holds twelve bands, six day and night pairs.
            backgroundStrata.Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                };
            backgroundStrata.MinY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION);
            backgroundStrata.MaxY = (float.MaxValue);
            backgroundStrata.MinDimColor = Godot.Colors.Red * 0.875f;
            backgroundStrata.MaxDimColor = Godot.Colors.Red * 0.5f;
            backgroundStrata.MinSpotlightRadius = 1600;
            backgroundStrata.MaxSpotlightRadius = 1600;
            backgroundStrata.IsDay = (false);
            backgroundStrata.Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES);
            backgroundStrata.Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES);
            backgroundStrata.Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES);
            backgroundStrata.MusicDropTable = new GenericDropTable<int>(
                new System.Collections.Generic.Dictionary<int, int>
                {
                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                });
            backgroundStrata.UnlockableMusicTracks = new System.Collections.Generic.List<String>
            {
                AudioCueTypes.TRACKNAME_HEATWAVE
            };
            planetType.BackgroundStrata.Add(backgroundStrata);

            // End of Primora's BackgroundStrata

            Add(planetType); // end of primora

            /* ************************* */
            /* Cryalune */
            planetType = new PlanetType();
            // Cryalune is added second, so its id is 1, and its BaseName "cryalune" is the string
            // the name lookups match.
            planetType.LocIdPlanetName = "PLANET_PROFILE_NAME_CRYALUNE";
            planetType.LocIdPlanetDescription = "PLANET_DESCRIPTION_CRYALUNE";
            planetType.SpaceshipScreenTexture = ResourceLoader.Load("res://Art/planet_blue.png") as Texture2D;
            planetType.SpaceshipScreenText = "Cryalune";
            planetType.SpaceshipScreenDescription = "A frozen planet, its surface is covered in ice and snow.";
            planetType.InterplanetaryTravelDescription = "Planet Cryalune";
            // Both flags are true, as on Wacky and Ignis.
            planetType.IsDemoBlocked = true;
            planetType.IsComingSoon = true;
            planetType.BaseName = "cryalune";
            // Same 6144 by 6144 size as Primora, and the temperature keys below end at the same
            // 6144.
            planetType.WidthInCells = 6144;
            planetType.HeightInCells = 6144;
            // Same seven keys as Primora, from 1728 to 6144. The value is 0 at 1728 and 274 at
            // every key from 2304 onward, so unlike Primora this table has no deep rise.
            planetType.TemperatureKeys = new()
            {
                {1728, 0}, // atmosphere begins to darken outside the planet
                {2304, 274}, // reaches this temperature by the time you reach the surface
                {2496, 274}, // building caves darker
                {3264, 274}, // caves begin to look darker
                {3840, 274}, // dark caves start to lighten
                {4416, 274}, // dark caves have their most light
                {6144, 274} // above max
            };
            // Night differs from day only at 2304, holding 264 instead of 274, the same 10-point
            // drop at the surface key that Primora's night table has.
            planetType.TemperatureKeysNight = new()
            {
                {1728, 0}, // atmosphere begins to darken outside the planet
                {2304, 264}, // reaches this temperature by the time you reach the surface
                {2496, 274}, // building caves darker
                {3264, 274}, // caves begin to look darker
                {3840, 274}, // dark caves start to lighten
                {4416, 274}, // dark caves have their most light
                {6144, 274} // above max
            };
            // An empty collection rather than an unset field, so iterating AmbientSpawnRules
            // yields nothing instead of hitting null; Cryalune declares no ambient spawns.
            planetType.AmbientSpawnRules = new();

            // Cryalune's BackgroundStrata - start
            planetType.BackgroundStrata = new()
            {
                // atmosphere - day
                new()
                {
                    // All of Cryalune's strata are built in one collection initializer:
                    // atmosphere, surface, caves, city, dark and lava, each as day then night,
                    // twelve in total. The atmosphere pair omits SupportWeather, leaving the
                    // default, where Primora sets it to false. Below the surface, every band uses
                    // the underwater art, the lava-caves ambience for clear, rain and snow, and
                    // the Heatwave-led 60/30/10 music table.
                    Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.0f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f }
                    },
                    MinY = (0),
                    MaxY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                    MinDimColor = (Consts.TRANSPARENT_BLACK),
                    MaxDimColor = (Consts.TRANSPARENT_BLACK),
                    MinSpotlightRadius = (2048),
                    MaxSpotlightRadius = (2048),
                    IsDay = (true),
                    MusicDropTable = new GenericDropTable<int>(
                        new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_STARVALLEY, 75},
                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                    { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                        }),
                    UnlockableMusicTracks = new System.Collections.Generic.List<String>{
                                    AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                    AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                    AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                    AudioCueTypes.TRACKNAME_STARVALLEY
                                }
                    },

                    // atmosphere - night
                    new()
                    {
                        Layers = new BackgroundLayer[]{
                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000000f, AmbientScrollRate = 0.0f },
                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f }
                        },
                        MinY = (0),
                        MaxY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                        MinDimColor = (Godot.Colors.Black * 0.5f),
                        MaxDimColor = (Godot.Colors.Black * 0.95f),
                        MinSpotlightRadius = (2048),
                        MaxSpotlightRadius = (2048),
                        IsDay = (false),
                        MusicDropTable = new GenericDropTable<int>(
                            new System.Collections.Generic.Dictionary<int, int>{
                                        { AudioCueTypes.MUSIC_STARVALLEY, 75},
                                        { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                        { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                        { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                            }),
                        UnlockableMusicTracks = new System.Collections.Generic.List<String>{
                                        AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                        AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                        AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                        AudioCueTypes.TRACKNAME_STARVALLEY
                                    }
                        },

                        // surface - day
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_grassy_back.png") as Texture2D, ScrollRate = 0.00000f, AmbientScrollRate = 0.005f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_surface_ocean.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_surface_ocean.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                                        },
                            MinY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION),
                            MinDimColor = (Consts.TRANSPARENT_BLACK),
                            MaxDimColor = (Consts.TRANSPARENT_BLACK),
                            MinSpotlightRadius = 2048,
                            MaxSpotlightRadius = 2048,
                            IsDay = (true),
                            SupportWeather = (true),
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_DAY),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_RAIN),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_SNOW),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
									{AudioCueTypes.MUSIC_SNAPPYDUST, 25},
									{AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
									{AudioCueTypes.MUSIC_FROSTYSUMMER, 25},
									{AudioCueTypes.MUSIC_STARVALLEY, 25}
										}),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                AudioCueTypes.TRACKNAME_STARVALLEY
                            }
                        },

                        // surface - night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_blue_cropped.png") as Texture2D, ScrollRate = 0.0f, AmbientScrollRate = 0.0f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_surface_ocean_night.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_surface_ocean_night.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                                        },
                            MinY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION),
                            MinDimColor = (Godot.Colors.Black * 0.5f),
                            MaxDimColor = (Godot.Colors.Black * 0.95f),
                            MinSpotlightRadius = 1600,
                            MaxSpotlightRadius = 1600,
                            IsDay = (false),
                            SupportWeather = (true),
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_NIGHT),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_RAIN),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_SNOW),
                            MusicDropTable = new GenericDropTable<int>(
                                new System.Collections.Generic.Dictionary<int, int>{
                                                    { AudioCueTypes.MUSIC_FACINGTHEDARK, 75},
                                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                                    { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                                }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                AudioCueTypes.TRACKNAME_STARVALLEY
                            }
                        },

                        // caves
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION,
                            MaxY = ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION,
                            MinDimColor = (Godot.Colors.Black * 0.5f),
                            MaxDimColor = (Godot.Colors.Black * 0.75f),
                            MinSpotlightRadius = 1024,
                            MaxSpotlightRadius = 1024,
                            IsDay = true,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // caves night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION,
                            MaxY = ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION,
                            MinDimColor = (Godot.Colors.Black * 0.5f),
                            MaxDimColor = (Godot.Colors.Black * 0.75f),
                            MinSpotlightRadius = 1024,
                            MaxSpotlightRadius = 1024,
                            IsDay = false,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // city
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = (ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION),
                            MinDimColor = (Godot.Colors.Black * 0.85f),
                            MaxDimColor = (Godot.Colors.Black * 0.975f),
                            MinSpotlightRadius = 768, // city is very dark
                            MaxSpotlightRadius = 768,
                            IsDay = true,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // city night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = (ProcGen.TOP_OF_CITY_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION),
                            MinDimColor = (Godot.Colors.Black * 0.85f),
                            MaxDimColor = (Godot.Colors.Black * 0.975f),
                            MinSpotlightRadius = 768, // city is very dark
                            MaxSpotlightRadius = 768,
                            IsDay = false,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // dark
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION),
                            MinDimColor = (Godot.Colors.Black * 0.975f),
                            MaxDimColor = (Godot.Colors.Black * 1.0f),
                            MinSpotlightRadius = 768,
                            MaxSpotlightRadius = 256, // dark is very, very dark
                            IsDay = true,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE,  60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // dark night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = (ProcGen.TOP_OF_DARK_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION),
                            MinDimColor = (Godot.Colors.Black * 0.975f),
                            MaxDimColor = (Godot.Colors.Black * 1.0f),
                            MinSpotlightRadius = 768,
                            MaxSpotlightRadius = 256, // dark is very, very dark
                            IsDay = false,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // lava day
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION),
                            MaxY = (float.MaxValue),
                            MinDimColor = (Godot.Colors.Red * 0.875f),
                            MaxDimColor = (Godot.Colors.Red * 0.5f),
                            MinSpotlightRadius = 1600,
                            MaxSpotlightRadius = 1600,
                            IsDay = true,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // lava night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_bg.png") as Texture2D, ScrollRate = 0.000025f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_cryalune_underwater_fg.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                            },
                            MinY = (ProcGen.TOP_OF_LAVA_IN_GLOBALPOSITION),
                            MaxY = (float.MaxValue),
                            MinDimColor = (Godot.Colors.Red * 0.875f),
                            MaxDimColor = (Godot.Colors.Red * 0.5f),
                            MinSpotlightRadius = 1600,
                            MaxSpotlightRadius = 1600,
                            IsDay = false,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                            }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },
                    }; // end of Cryalune's BackgroundStrata

            // Registers Cryalune at index 1. Its cave bands use spotlight 1024 and dim alpha 0.5
            // to 0.75, lighter than Primora's 768 and 0.75 to 0.85. Its city, dark and lava bands
            // repeat Primora's dim colours and spotlight radii, including the 768-to-256 spotlight
            // in the dark band.
            Add(planetType); // end of cryalune

            /* ********************** */
            /* Wacky World */

            planetType = new PlanetType();
            // Wacky is added third, so its id is 2, and "wacky" below is its lookup name.
            planetType.LocIdPlanetName = "PLANET_PROFILE_NAME_WACKY";
            planetType.LocIdPlanetDescription = "PLANET_DESCRIPTION_WACKY";
            planetType.SpaceshipScreenTexture = ResourceLoader.Load("res://Art/planet_wacky.png") as Texture2D;
            planetType.SpaceshipScreenText = "Wacky";
            planetType.SpaceshipScreenDescription = "A whimsical planet, full of strange landscapes and bizarre creatures.";
            planetType.InterplanetaryTravelDescription = "Wacky World";
            planetType.IsDemoBlocked = true;
            planetType.IsComingSoon = true;
            planetType.BaseName = "wacky";
            planetType.WidthInCells = 6144;
            planetType.HeightInCells = 6144;
            // Five keys, from 0 to 640, where the other planets have seven. The day values rise at
            // every key: 274, 295, 873, 1223 and 1400.
            planetType.TemperatureKeys = new()
            {
                {0, 274}, // starting the journey - world is boring, just needs niceness
                {320, 295}, // heading towards caves, cooler down to keep tree tension high
                {480, 873}, // approaching magical planet down, pretty hot again to keep tension on hot at first
                {600, 1223}, // magical planet, quite a high tension but also magical planet has heaps of omampi
                {640, 1400} // flatline out, planet looks like it's going no where so you might as well go back
            };
            // Night differs from day only at 320, holding 285 instead of 295; every other key
            // matches.
            planetType.TemperatureKeysNight = new()
            {
                {0, 274}, // starting the journey - world is boring, just needs niceness
                {320, 285}, // heading towards caves, cooler down to keep tree tension high
                {480, 873}, // approaching magical planet down, pretty hot again to keep tension on hot at first
                {600, 1223}, // magical planet, quite a high tension but also magical planet has heaps of omampi
                {640, 1400} // flatline out, planet looks like it's going no where so you might as well go back
            };
            // Empty collection, so Wacky declares no ambient spawns but the field is not null.
            planetType.AmbientSpawnRules = new();

            // Wacky World's BackgroundStrata - start
            planetType.BackgroundStrata = new System.Collections.Generic.List<BackgroundStrata>()
            {
                // atmosphere - day
                new()
                {
                    // A single band from 0 to 600. Its layers set only Texture2D and ScrollRate,
                    // with three different images at 0, 0.000125 and 0.00025, so AmbientScrollRate
                    // stays at its default. Every stratum field not listed, such as IsDay, the dim
                    // colours, the spotlight radii, the ambience streams and the music tables,
                    // also keeps BackgroundLayer's or BackgroundStrata's default.
                    Layers = new BackgroundLayer[]{
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_arboros_clouds.png") as Texture2D, ScrollRate = 0.0f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_arboros_mid.png") as Texture2D, ScrollRate = 0.000125f },
                                new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_arboros_fg.png") as Texture2D, ScrollRate = 0.00025f }
                            },
                    MinY = (0),
                    MaxY = (600)
                },
            };
            // End of Wacky World's BackgroundStrata

            Add(planetType); // end of wacky world

            /* ********************* */
            /* Ignis */
            planetType = new PlanetType();
            // Ignis is added fourth and last, so its id is 3.
            planetType.LocIdPlanetName = "PLANET_PROFILE_NAME_IGNIS";
            planetType.LocIdPlanetDescription = "PLANET_DESCRIPTION_IGNIS";
            planetType.SpaceshipScreenTexture = ResourceLoader.Load("res://Art/planet_red.png") as Texture2D;
            planetType.SpaceshipScreenText = "Ignis";
            planetType.SpaceshipScreenDescription = "A fiery planet, its surface is covered in molten lava and ash.";
            planetType.InterplanetaryTravelDescription = "Planet Ignis";
            planetType.IsDemoBlocked = true;
            planetType.IsComingSoon = true;
            planetType.BaseName = "ignis";
            planetType.WidthInCells = 6144;
            planetType.HeightInCells = 6144;
            // The day values rise at every key, from 275 at 1728 to 1223 at 6144, so unlike
            // Primora and Cryalune there is no flat stretch between the surface and the depths.
            planetType.TemperatureKeys = new()
            {
                {1728, 275}, // starts just outside of the planet, just above normal surface
                {2304, 573}, // reaches this temperature by the time you reach the surface (up past the tension range)
                {2496, 673}, // building caves darker
                {3264, 773}, // caves begin to look darker
                {3840, 873}, // dark caves start to lighten
                {4416, 973}, // dark caves start to lighten
                {6144, 1223} // dark caves have their most light (up past the tension range)
            };
            // Night starts colder, at 253 for both 1728 and 2304, and stays below the day table
            // until 4416. There both tables reach 973, and they end together at 1223.
            planetType.TemperatureKeysNight = new()
            {
                {1728, 253}, // starts just outside of the planet
                {2304, 253}, // reaches this temperature by the time you reach the surface
                {2496, 273}, // building caves darker
                {3264, 573}, // caves begin to look darker
                {3840, 773}, // dark caves start to lighten
                {4416, 973}, // dark caves start to lighten
                {6144, 1223} // dark caves have their most light (up past the tension range)
            };
            // Empty collection, so Ignis declares no ambient spawns.
            planetType.AmbientSpawnRules = new();

            // Ignis's BackgroundStrata - start
            planetType.BackgroundStrata = new()
            {
                // atmosphere - day
                new()
                {
                    // Six strata. The atmosphere pair matches Cryalune's. The surface pair uses
                    // bg_ignis.png by day and bg_fuschia.png by night. The cave pair uses
                    // bg_lava_caves.png and runs from TOP_OF_CAVES to float.MaxValue, covering the
                    // range that the city, dark and lava bands split up on Primora and Cryalune.
                    // Every underground position therefore gets the red dimming, the 1600
                    // spotlight and the Heatwave table. The trailing comma in the surface-day
                    // unlock list is accepted by C# collection initializers.
                    Layers = new BackgroundLayer[]{
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.0f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                        new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f }
                    },
                    MinY = (0),
                    MaxY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                    MinDimColor = (Consts.TRANSPARENT_BLACK),
                    MaxDimColor = (Consts.TRANSPARENT_BLACK),
                    MinSpotlightRadius = (2048),
                    MaxSpotlightRadius = (2048),
                    IsDay = (true),
                    MusicDropTable = new GenericDropTable<int>(
                        new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_STARVALLEY, 75},
                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                    { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                        }),
                    UnlockableMusicTracks = new System.Collections.Generic.List<String>{
                                    AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                    AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                    AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                    AudioCueTypes.TRACKNAME_STARVALLEY
                                }
                    },

                    // atmosphere - night
                    new()
                    {
                        Layers = new BackgroundLayer[]{
                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000000f, AmbientScrollRate = 0.0f },
                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_primora.png") as Texture2D, ScrollRate = 0.000125f, AmbientScrollRate = 0.0f }
                        },
                        MinY = (0),
                        MaxY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                        MinDimColor = (Godot.Colors.Black * 0.5f),
                        MaxDimColor = (Godot.Colors.Black * 0.95f),
                        MinSpotlightRadius = (2048),
                        MaxSpotlightRadius = (2048),
                        IsDay = (false),
                        MusicDropTable = new GenericDropTable<int>(
                            new System.Collections.Generic.Dictionary<int, int>{
                                        { AudioCueTypes.MUSIC_STARVALLEY, 75},
                                        { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                        { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                        { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                            }),
                        UnlockableMusicTracks = new System.Collections.Generic.List<String>{
                                        AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                        AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                        AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                        AudioCueTypes.TRACKNAME_STARVALLEY
                                    }
                        },

                        // surface - day
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_ignis.png") as Texture2D, ScrollRate = 0.00000f, AmbientScrollRate = 0.005f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_ignis.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_ignis.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                                        },
                            MinY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION),
                            MinDimColor = (Consts.TRANSPARENT_BLACK),
                            MaxDimColor = (Consts.TRANSPARENT_BLACK),
                            MinSpotlightRadius = 2048,
                            MaxSpotlightRadius = 2048,
                            IsDay = (true),
                            SupportWeather = (true),
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_DAY),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_RAIN),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_SNOW),
                            MusicDropTable = new GenericDropTable<int>(new System.Collections.Generic.Dictionary<int, int>{
									{AudioCueTypes.MUSIC_SNAPPYDUST, 25},
									{AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
									{AudioCueTypes.MUSIC_FROSTYSUMMER, 25},
									{AudioCueTypes.MUSIC_STARVALLEY, 25}
										}),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                AudioCueTypes.TRACKNAME_STARVALLEY,
                            }
                        },

                        // surface - night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_fuschia.png") as Texture2D, ScrollRate = 0.0f, AmbientScrollRate = 0.0f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_fuschia.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f },
                                            new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_fuschia.png") as Texture2D, ScrollRate = 0.000065f, AmbientScrollRate = 0.0f }
                                        },
                            MinY = (ProcGen.TOP_OF_ATMOSPHERE_IN_GLOBALPOSITION),
                            MaxY = (ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION),
                            MinDimColor = (Godot.Colors.Black * 0.5f),
                            MaxDimColor = (Godot.Colors.Black * 0.95f),
                            MinSpotlightRadius = 1600,
                            MaxSpotlightRadius = 1600,
                            IsDay = (false),
                            SupportWeather = (true),
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_NIGHT),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_RAIN),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_SNOW),
                            MusicDropTable = new GenericDropTable<int>(
                                new System.Collections.Generic.Dictionary<int, int>{
                                                    { AudioCueTypes.MUSIC_FACINGTHEDARK, 75},
                                                    { AudioCueTypes.MUSIC_SNAPPYDUST, 25},
                                                    { AudioCueTypes.MUSIC_STARTINGADVENTURES, 25},
                                                    { AudioCueTypes.MUSIC_FROSTYSUMMER, 25}
                                }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_FROSTYSUMMER,
                                AudioCueTypes.TRACKNAME_SNAPPYDUST,
                                AudioCueTypes.TRACKNAME_STARTINGADVENTURES,
                                AudioCueTypes.TRACKNAME_STARVALLEY
                            }
                        },

                        // caves
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                                },
                            MinY = ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION,
                            MaxY = float.MaxValue,
                            MinDimColor = (Godot.Colors.Red * 0.875f),
                            MaxDimColor = (Godot.Colors.Red * 0.5f),
                            MinSpotlightRadius = 1600,
                            MaxSpotlightRadius = 1600,
                            IsDay = true,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(
                                new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                                }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },

                        // caves night
                        new()
                        {
                            Layers = new BackgroundLayer[]{
                                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f },
                                  new() { Texture2D = ResourceLoader.Load("res://Art/Backgrounds/bg_lava_caves.png") as Texture2D, ScrollRate = 0.00025f, AmbientScrollRate = 0.0f }
                                },
                            MinY = ProcGen.TOP_OF_CAVES_IN_GLOBALPOSITION,
                            MaxY = float.MaxValue,
                            MinDimColor = (Godot.Colors.Red * 0.875f),
                            MaxDimColor = (Godot.Colors.Red * 0.5f),
                            MinSpotlightRadius = 1600,
                            MaxSpotlightRadius = 1600,
                            IsDay = false,
                            Ambience_Clear = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Rain = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            Ambience_Snow = AudioCueTypes.GetAudioStreamForCueType(AudioCueTypes.AMBIENCE_LAVA_CAVES),
                            MusicDropTable = new GenericDropTable<int>(
                                new System.Collections.Generic.Dictionary<int, int>{
                                    { AudioCueTypes.MUSIC_HEATWAVE, 60},
                                    { AudioCueTypes.MUSIC_GLOWINGCAVE, 30},
                                    { AudioCueTypes.MUSIC_SUNKENCITY, 10}
                                }),
                            UnlockableMusicTracks = new System.Collections.Generic.List<String>
                            {
                                AudioCueTypes.TRACKNAME_HEATWAVE
                            }
                        },
                    }; // end of Ignis's BackgroundStrata

            // Registers Ignis at index 3, after which List holds four planets.
            Add(planetType); // end of ignis

            // now iterate through all planet types and sort stuff out
            foreach (PlanetType thisPlanetType in List)
            {
                // Runs after the last Add, so it reaches every planet in List, and each planet's
                // fields, both temperature key tables included, are already assigned when the call
                // is made. A planet added after this loop would not have the method called for it.
                thisPlanetType.InitAmbientTemperatureTable();
            }
        } // end Init
    } // end class PlanetTypes
} // end namespace Atomcraft
