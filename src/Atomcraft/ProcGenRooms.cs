/*
 * Holds a name-keyed table of procedural-generation room definitions in one shared static
 * dictionary. Init points Data at a new, empty dictionary and then calls two FileManager loaders,
 * resources first and the user directory second. A private method can also add a fixed set of
 * built-in rooms by name. In that set, each room's side expansion settings pick neighbours either
 * by exact room key or by required tags. Because the dictionary is shared static state, Init must
 * run before Data is read, and each later Init call replaces the whole table.
 */
using System.Collections.Generic;

namespace Atomcraft 
{
    /// <summary>
    ///     Houses the data for procgen rooms in the game list pulled from resource and user directory.
    /// </summary>
    public static class ProcGenRooms
    {
        /// <summary>
        /// The null-forgiving initializer leaves this null until Init runs, so a read before then
        /// returns null despite the non-nullable type. The private setter means only this class can
        /// swap in a new dictionary, but callers can still add to or remove from the one returned.
        /// </summary>
        public static Dictionary<string, ProcGenRoom> Data { get; private set; } = null!;
        
        /// <summary>
        /// The two loader calls always run in this order, resources before the user directory. Any
        /// handling of rooms with the same name across the two sources lives in FileManager, not
        /// here.
        /// </summary>
        public static void Init()
        {
            // A fresh dictionary is assigned on every call, so rooms from an earlier Init are no
            // longer reachable through Data and are not merged into the new table.
            Data = new Dictionary<string, ProcGenRoom>();
            
            // Load procgen rooms from the resources and packages.
            FileManager.LoadProcGenRoomsFromResources();
            
            // Load procgen rooms from the user folders.
            FileManager.LoadProcGenRoomsFromUserDirectory(false);
        }
        
        /// <summary>
        /// Adds each built-in room with Data.Add, which throws ArgumentException when a key is
        /// already present. So Data must exist first, and the call fails on the first name already
        /// loaded or added earlier. Every dictionary key repeats the room's Name, and SpecificRooms
        /// lists refer to rooms by these same keys, so a rename must change the key, the Name and
        /// every reference. Every room gets Probability 100, an empty lookup table and its own
        /// zero-filled 192 by 192 short array of 36,864 cells.
        /// </summary>
        private static void BootstrapRooms()
        {
            // Seven default rooms follow, one each for Crust, Subsurface, Caves1 to Caves4 and
            // Magma. Each also carries the Default tag and differs from the others only in name,
            // second tag and map color. None of them sets Up, Down, Left or Right.
            Data.Add("Crust Default", new ProcGenRoom
                {
                    Name = "Crust Default",
                    Tags = ["Default", "Crust"],
                    MapColor = new ColorSerializable(0.5f, 0.3f, 0.1f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            Data.Add("Subsurface Default", new ProcGenRoom
                {
                    Name = "Subsurface Default",
                    Tags = ["Default", "Subsurface"],
                    MapColor = new ColorSerializable(0.4f, 0.2f, 0.1f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            // Shares the Caves1 tag with the limestone cave pieces further down but carries no
            // Connects tag, so it never meets their side requirements.
            Data.Add("Caves1 Default", new ProcGenRoom
                {
                    Name = "Caves1 Default",
                    Tags = ["Default", "Caves1"],
                    MapColor = new ColorSerializable(0.3f, 0.2f, 0.2f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            Data.Add("Caves2 Default", new ProcGenRoom
                {
                    Name = "Caves2 Default",
                    Tags = ["Default", "Caves2"],
                    MapColor = new ColorSerializable(0.2f, 0.2f, 0.3f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            Data.Add("Caves3 Default", new ProcGenRoom
                {
                    Name = "Caves3 Default",
                    Tags = ["Default", "Caves3"],
                    MapColor = new ColorSerializable(0.1f, 0.2f, 0.4f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            Data.Add("Caves4 Default", new ProcGenRoom
                {
                    Name = "Caves4 Default",
                    Tags = ["Default", "Caves4"],
                    MapColor = new ColorSerializable(0.1f, 0.1f, 0.4f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            Data.Add("Magma Default", new ProcGenRoom
                {
                    Name = "Magma Default",
                    Tags = ["Default", "Magma"],
                    MapColor = new ColorSerializable(0.5f, 0.1f, 0.1f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            // Carries the same two tags as Skyscraper Left Ground, Macguffin and Surface, but sets
            // no expansion settings and no position bounds.
            Data.Add("Starting Room", new ProcGenRoom
                {
                    Name = "Starting Room",
                    Tags = ["Macguffin", "Surface"],
                    MapColor = new ColorSerializable(0.8f, 0.8f, 0.0f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            // Corner of a two-by-two skyscraper block: Up names Skyscraper Left F2 and Right names
            // Skyscraper Right Ground, and both of those name Skyscraper Right F2. So all four
            // rooms are linked from here by exact key. MinX 0 and MaxX 30 are the only X bounds
            // set anywhere in this method.
            Data.Add("Skyscraper Left Ground", new ProcGenRoom
                {
                    Name = "Skyscraper Left Ground",
                    Tags = new List<string> { "Macguffin", "Surface" },
                    MapColor = new ColorSerializable(0.8f, 0.8f, 0.8f, 1),
                    MinX = 0,
                    MaxX = 30,
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { SpecificRooms = new List<string> { "Skyscraper Left F2" } },
                    Right = new ProcGenExpansionSettings { SpecificRooms = new List<string> { "Skyscraper Right Ground" } }
                }
            );
            // Sets no Tags, so unlike Left Ground it carries neither Macguffin nor Surface. Its
            // only onward link is Up to Skyscraper Right F2.
            Data.Add("Skyscraper Right Ground", new ProcGenRoom
                {
                    Name = "Skyscraper Right Ground",
                    MapColor = new ColorSerializable(0.8f, 0.8f, 0.8f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { SpecificRooms = new List<string> { "Skyscraper Right F2" } },
                }
            );
            // Named by Left Ground's Up side. Its Right side names the same top-right room that
            // Right Ground names going up, which closes the block.
            Data.Add("Skyscraper Left F2", new ProcGenRoom
                {
                    Name = "Skyscraper Left F2",
                    MapColor = new ColorSerializable(0.8f, 0.8f, 0.8f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Right = new ProcGenExpansionSettings { SpecificRooms = new List<string> { "Skyscraper Right F2" } },
                 }
            );
            // Top-right room of the block, named by two other rooms. It sets no expansion settings
            // of its own, so it names no further rooms.
            Data.Add("Skyscraper Right F2", new ProcGenRoom
                {
                    Name = "Skyscraper Right F2",
                    MapColor = new ColorSerializable(0.8f, 0.8f, 0.8f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            // Second Macguffin room outside the skyscraper, tagged Caves4 instead of Surface and
            // so sharing that tag with Caves4 Default.
            Data.Add("Underground Castle", new ProcGenRoom
                {
                    Name = "Underground Castle",
                    Tags = ["Macguffin", "Caves4"],
                    MapColor = new ColorSerializable(0.8f, 0.0f, 0.0f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                }
            );
            // Each side requires only the facing Connects tag and, unlike the cave pieces below,
            // does not require Caves1. Traced through this method's data, seven rooms carry
            // ConnectsDown, which the Up side asks for: Up-Down, Down-Left, Down-Right,
            // Down-Left-Right, Left-Up-Down, Right-Up-Down and Down. The Nexus itself carries no
            // Connects tag, so no side in this method asks for it by tag.
            Data.Add("Limestone Cave Nexus", new ProcGenRoom
                {
                    Name = "Limestone Cave Nexus",
                    Tags = ["Cave Seed", "Caves1"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "ConnectsDown" } },
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "ConnectsUp" } },
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "ConnectsRight" } },
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "ConnectsLeft" } }
                }
            );
            // Every cave piece from here on follows one rule: its Tags hold Caves1 plus one
            // Connects tag per open side. Each open side then requires Caves1 plus the tag of the
            // facing side, so Up asks for ConnectsDown and Left asks for ConnectsRight. For this
            // piece, Down's requirement of Caves1 and ConnectsUp matches the seven rooms whose
            // Tags hold ConnectsUp: Up-Down, Up-Left, Up-Right, Up-Left-Right, Left-Up-Down,
            // Right-Up-Down and Up. MinY 15 and MaxY 18 are the same on every piece.
            Data.Add("Limestone Cave Up-Down", new ProcGenRoom
                {
                    Name = "Limestone Cave Up-Down",
                    Tags = ["Caves1", "ConnectsUp", "ConnectsDown"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } },
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } }
                }
            );
            Data.Add("Limestone Cave Up-Left", new ProcGenRoom
                {
                    Name = "Limestone Cave Up-Left",
                    Tags = ["Caves1", "ConnectsUp", "ConnectsLeft"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } },
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "Caves1", "ConnectsRight" } }
                }
            );
            Data.Add("Limestone Cave Up-Right", new ProcGenRoom
                {
                    Name = "Limestone Cave Up-Right",
                    Tags = ["Caves1", "ConnectsUp", "ConnectsRight"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } },
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } }
                }
            );
            // Three-way pieces list three Connects tags and set three matching sides. Changing one
            // side means changing both its Tags entry and its expansion settings together, or the
            // two stop agreeing.
            Data.Add("Limestone Cave Up-Left-Right", new ProcGenRoom
                {
                    Name = "Limestone Cave Up-Left-Right",
                    Tags = ["Caves1", "ConnectsUp", "ConnectsLeft", "ConnectsRight"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } },
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "Caves1", "ConnectsRight" } },
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } }
                }
            );
            Data.Add("Limestone Cave Down-Left", new ProcGenRoom
                {
                    Name = "Limestone Cave Down-Left",
                    Tags = ["Caves1", "ConnectsDown", "ConnectsLeft"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } },
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "Caves1", "ConnectsRight" } }
                }
            );
            Data.Add("Limestone Cave Down-Right", new ProcGenRoom
                {
                    Name = "Limestone Cave Down-Right",
                    Tags = ["Caves1", "ConnectsDown", "ConnectsRight"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } },
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } }
                }
            );
            Data.Add("Limestone Cave Down-Left-Right", new ProcGenRoom
                {
                    Name = "Limestone Cave Down-Left-Right",
                    Tags = ["Caves1", "ConnectsDown", "ConnectsLeft", "ConnectsRight"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } },
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "Caves1", "ConnectsRight" } },
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } }
                }
            );
            // Its Left side asks for ConnectsRight, which in this method's data appears on seven
            // rooms: Up-Right, Up-Left-Right, Down-Right, Down-Left-Right, this room itself,
            // Right-Up-Down and Right.
            Data.Add("Limestone Cave Left-Right", new ProcGenRoom
                {
                    Name = "Limestone Cave Left-Right",
                    Tags = ["Caves1", "ConnectsLeft", "ConnectsRight"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "Caves1", "ConnectsRight" } },
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } }
                }
            );
            Data.Add("Limestone Cave Left-Up-Down", new ProcGenRoom
                {
                    Name = "Limestone Cave Left-Up-Down",
                    Tags = ["Caves1", "ConnectsLeft", "ConnectsUp", "ConnectsDown"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Left = new ProcGenExpansionSettings {RequiredTags = new List<string> { "Caves1", "ConnectsRight" } },
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } },
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } }
                }
            );
            Data.Add("Limestone Cave Right-Up-Down", new ProcGenRoom
                {
                    Name = "Limestone Cave Right-Up-Down",
                    Tags = ["Caves1", "ConnectsRight", "ConnectsUp", "ConnectsDown"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } },
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } },
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } }
                }
            );
            // Each of the four single-opening pieces opens one side only, so one required-tag
            // match is the only link it defines. Up here asks for ConnectsDown exactly as on the
            // multi-way pieces.
            Data.Add("Limestone Cave Up", new ProcGenRoom
                {
                    Name = "Limestone Cave Up",
                    Tags = ["Caves1", "ConnectsUp"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Up = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsDown" } }
                }
            );
            Data.Add("Limestone Cave Down", new ProcGenRoom
                {
                    Name = "Limestone Cave Down",
                    Tags = ["Caves1", "ConnectsDown"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Down = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsUp" } }
                }
            );
            Data.Add("Limestone Cave Left", new ProcGenRoom
                {
                    Name = "Limestone Cave Left",
                    Tags = ["Caves1", "ConnectsLeft"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Left = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsRight" } }
                }
            );
            // Last built-in room. Its Right side asks for ConnectsLeft, which in this method's
            // data appears on seven rooms: Up-Left, Up-Left-Right, Down-Left, Down-Left-Right,
            // Left-Right, Left-Up-Down and Left.
            Data.Add("Limestone Cave Right", new ProcGenRoom
                {
                    Name = "Limestone Cave Right",
                    Tags = ["Caves1", "ConnectsRight"],
                    MapColor = new ColorSerializable(0f, 0f, 0f, 1),
                    Probability = 100,
                    MinY = 15,
                    MaxY = 18,
                    MaterialNameLookUpTable = [],
                    MaterialTypeIds = new short[192, 192],
                    Right = new ProcGenExpansionSettings { RequiredTags = new List<string> { "Caves1", "ConnectsLeft" } }
                }
            );
        } 
    }
}
