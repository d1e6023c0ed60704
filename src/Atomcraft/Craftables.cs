/*
 * Builds and serves the game's crafting data: a list of recipes, each tying a produced material id
 * to the input materials and amounts it needs, and a fixed list of seven categories that group
 * recipe outputs and carry their own material costs, icon and localization keys. Init must run
 * before anything else, because both static lists stay null until it fills them. Init resolves
 * every material name to an id through Materials.ToMaterialTypeId. Add turns each name-keyed
 * recipe into a Craftable, Get finds one by id or name, and GetCategory and CategoryCount read the
 * categories by position.
 */
using System.Collections.Generic;
using System.Linq;
using Godot;

namespace Atomcraft
{
    public static class Craftables
    {
        /// <summary>
        /// Every recipe registered by Add, in call order; Get scans it front to back, so when two
        /// entries share an output id, the earlier one is the one found.
        /// </summary>
        static List<Craftable> CraftableList;
        /// <summary>
        /// The seven categories, in the order Init lists them; that order is the index space
        /// GetCategory and CategoryCount use.
        /// </summary>
        static List<CraftableCategory> CraftableCategories;

        #region Properties

        /// <summary>
        /// Reads the list's count directly, so calling it before Init throws a
        /// NullReferenceException instead of returning zero.
        /// </summary>
        public static int CategoryCount => CraftableCategories.Count;

        #endregion

        #region General Methods
        /// <summary>
        /// Fills both tables from scratch: a second call replaces the recipe list and category list
        /// with new ones, so nothing doubles up, but any Craftable or CraftableCategory references
        /// held from the earlier call belong to the old lists.
        /// </summary>
        public static void Init()
        {
            // Must be created before the Add calls below, since Add appends to this list and would
            // throw on a null field.
            CraftableList = new List<Craftable>();

            #region Load Craftables

            // Heating and cooling parts; the Minor variant takes the same Nickel and Chromium
            // inputs as the full element but has its own output and description key.
            Add("Bits of Heating Element", new Dictionary<string, int>{{ "Nickel", 1}, {"Chromium", 1 } }, "CRAFTABLE_HEATING_ELEMENT");
            // Not listed in any category below, so category-based lookups never reach it even
            // though Get can.
            Add("Bits of Heating Element Minor", new Dictionary<string, int> { { "Nickel", 1 }, { "Chromium", 1 } }, "CRAFTABLE_HEATING_ELEMENT_MINOR");
            Add("Bits of Cooling Element", new Dictionary<string, int> { { "Bismuth", 2 }, { "Tellurium", 3 } }, "CRAFTABLE_COOLING_ELEMENT");
            Add("Igniter", new Dictionary<string, int> { { "Nickel", 1 }, { "Carbon", 1 } }, "CRAFTABLE_IGNITER");
            Add("Bits of Heat Insulator", new Dictionary<string, int> { { "Carbon", 1 }, { "Boron", 1 } }, "CRAFTABLE_HEAT_INSULATOR");
            Add("Heat Resistant Glass", new Dictionary<string, int> { { "Sand", 1 }, { "Boron", 1 } }, "CRAFTABLE_HEAT_RESISTANT_GLASS");
            Add("Heat Resistant Wire", new Dictionary<string, int> { { "Copper", 1 }, { "Carbon", 1 }, { "Boron", 1 } }, "CRAFTABLE_HEAT_RESISTANT_WIRE");
            // A single-input recipe: one Bronze yields a Music Note; it too belongs to no
            // category.
            Add("Music Note", new Dictionary<string, int> { { "Bronze", 1 } }, "CRAFTABLE_MUSIC_NOTE");

            // Electronics parts. Several wire recipes below share the CRAFTABLE_WIRE description
            // key while each produces a different output material, so the key is not a unique id
            // for a recipe.
            Add("Bits of Button", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_BUTTON");
            Add("Bits of Switch", new Dictionary<string, int> { { "Copper", 1 }, { "Zinc", 1 } }, "CRAFTABLE_SWITCH");
            Add("Copper Wire", new Dictionary<string, int> { { "Copper", 1 }, { "Carbon", 1 } }, "CRAFTABLE_WIRE");
            Add("Zinc Wire", new Dictionary<string, int> { { "Zinc", 1 }, { "Carbon", 1 } }, "CRAFTABLE_WIRE");
            Add("Aluminum Wire", new Dictionary<string, int> { { "Aluminum", 1 }, { "Carbon", 1 } }, "CRAFTABLE_WIRE");
            Add("Silver Wire", new Dictionary<string, int> { { "Silver", 1 }, { "Carbon", 1 } }, "CRAFTABLE_WIRE");
            Add("Gold Wire", new Dictionary<string, int> { { "Gold", 1 }, { "Carbon", 1 } }, "CRAFTABLE_WIRE");
            Add("Bits of Door", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_DOOR");
            Add("Bits of Sensor", new Dictionary<string, int> { { "Copper", 1 }, { "Silver", 1 }, { "Gold", 1 } }, "CRAFTABLE_SENSOR");
            // Inputs may be other craftables, since names go through the same Materials lookup as
            // raw elements: this recipe consumes one Bits of Sensor and one Heat Resistant Glass,
            // both produced by recipes above.
            Add("Bits of Heat Resistant Sensor", new Dictionary<string, int> { { "Bits of Sensor", 1 }, { "Heat Resistant Glass", 1 } }, "CRAFTABLE_HEAT_RESISTANT_SENSOR");
            Add("Lightbulb (Off)", new Dictionary<string, int> { { "Tungsten", 1 }, { "Glass", 1 } }, "CRAFTABLE_LIGHTBULB");

            // Logic parts; all five share the Copper plus Iron recipe and differ only by output
            // and description key.
            Add("And Gate", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_LOGIC_AND");
            Add("Or Gate", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_LOGIC_OR");
            Add("Xor Gate", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_LOGIC_XOR");
            Add("Not Gate", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_LOGIC_NOT");
            Add("Latch", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_LOGIC_LATCH");

            // Left and right conveyors share one description key and one recipe; only the output
            // material tells them apart.
            Add("Bits of Conveyor Left", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_CONVEYOR");
            Add("Bits of Conveyor Right", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_CONVEYOR");
            Add("Reversible Conveyor", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_CONVEYOR_REVERSIBLE");
            Add("Bits of Pump", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_PUMP");
            Add("Bits of Blender", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_BLENDER");
            // Allow and block filter parts; all use Copper plus Iron except Allow Players, which
            // needs Ectoplasm in place of Copper.
            Add("Bits of Allow Gases", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_ALLOW_GASES");
            Add("Bits of Allow Liquids", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_ALLOW_LIQUIDS");
            Add("Bits of Allow Solids", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_ALLOW_SOLIDS");
            Add("Bits of Allow Players", new Dictionary<string, int> { { "Ectoplasm", 1 }, { "Iron", 1 } }, "CRAFTABLE_ALLOW_PLAYERS");
            Add("Bits of Block Gases", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_BLOCK_GASES");
            Add("Bits of Block Liquids", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_BLOCK_LIQUIDS");
            Add("Bits of Block Solids", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_BLOCK_SOLIDS");
            Add("Bits of Block Water", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_BLOCK_WATER");
            Add("Bits of Match Filter", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_MATCH_FILTER");
            Add("Bits of Nonmatch Filter", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_NON_MATCH_FILTER");
            Add("Bits of Water Filter", new Dictionary<string, int> { { "Copper", 1 }, { "Iron", 1 } }, "CRAFTABLE_ALLOW_WATER");


            // Oscillators of two to five steps all cost Sand plus Silver, one of each.
            Add("2 Step Oscillator", new Dictionary<string, int> { { "Sand", 1 }, { "Silver", 1 } }, "CRAFTABLE_OSCILLATOR_2_STEP");
            Add("3 Step Oscillator", new Dictionary<string, int> { { "Sand", 1 }, { "Silver", 1 } }, "CRAFTABLE_OSCILLATOR_3_STEP");
            Add("4 Step Oscillator", new Dictionary<string, int> { { "Sand", 1 }, { "Silver", 1 } }, "CRAFTABLE_OSCILLATOR_4_STEP");
            Add("5 Step Oscillator", new Dictionary<string, int> { { "Sand", 1 }, { "Silver", 1 } }, "CRAFTABLE_OSCILLATOR_5_STEP");


            // First of two Seed entries; because Get returns the first match, this Carbon plus
            // Water recipe is what Get("Seed") yields, not the one added further down.
            Add("Seed", new Dictionary<string, int> { { "Carbon", 1 }, { "Water", 1 } }, "CRAFTABLE_SEED");
            Add("Bits of Sim Loader", new Dictionary<string, int> { { "Iridium", 1 }, { "Ectoplasm", 1 } }, "CRAFTABLE_SIM_LOADER");
            Add("Rubber Ball Right", new Dictionary<string, int> { { "Carbon", 1 } }, "CRAFTABLE_RUBBER_BALL");
            Add("Rubber Ball Down", new Dictionary<string, int> { { "Carbon", 1 } }, "CRAFTABLE_RUBBER_BALL");
            // The ship input and output parts pass false for inDemo; every other Add call here
            // keeps the default of true.
            Add("Bits of Ship Input", new Dictionary<string, int> { { "Iridium", 1 }, { "Einsteinium", 1 } }, "CRAFTABLE_SHIP_INPUT", false);
            Add("Bits of Ship Output", new Dictionary<string, int> { { "Iridium", 1 }, { "Einsteinium", 1 } }, "CRAFTABLE_SHIP_OUTPUT", false);
            Add("Bits of Gun", new Dictionary<string, int> { { "Chromium", 1 }, { "Cobalt Steel", 1 } }, "CRAFTABLE_GUN");
            Add("Bits of Plasma Gun", new Dictionary<string, int> { { "Copper", 1 }, { "Krypton", 1 } }, "CRAFTABLE_PLASMA_GUN");

            // Entries from here to Moss pass no description key, so they take Add's default; Salt,
            // Iron, Rubber, Grass, Seed and Moss each list their own output as their only input.
            Add("Salt", new Dictionary<string, int> { { "Salt", 1 } });
            Add("Iron", new Dictionary<string, int> { { "Iron", 1 } });
            // Seawater needs one Salt and one Water.
            Add("Seawater", new Dictionary<string, int> { { "Salt", 1 }, { "Water", 1 } });
            Add("Rubber", new Dictionary<string, int> { { "Rubber", 1 } });
            Add("Grass", new Dictionary<string, int> { { "Grass", 1 } });
            Add("Seed", new Dictionary<string, int> { { "Seed", 1 } });
            Add("Moss", new Dictionary<string, int> { { "Moss", 1 } });
            // Plain Lightbulb, distinct from Lightbulb (Off) above, reuses CRAFTABLE_LIGHTBULB
            // with a Copper plus Sand recipe, and is the one the electronics category lists.
            Add("Lightbulb", new Dictionary<string, int> { { "Copper", 1 }, { "Sand", 1 } }, "CRAFTABLE_LIGHTBULB");
            Add("Bits of Turbine", new Dictionary<string, int> { { "Strontium", 1 }, { "Steel", 1 } }, "CRAFTABLE_TURBINE");
            // Three inputs of one each: Silicon, Glass and Copper.
            Add("Bits of Solar Panel", new Dictionary<string, int> { { "Silicon", 1 }, { "Glass", 1 }, { "Copper", 1 } }, "CRAFTABLE_SOLAR_PANEL");
            Add("Bits of Electrode", new Dictionary<string, int> { { "Carbon", 1 }, { "Nickel", 1 } }, "CRAFTABLE_ELECTRODE");
            // The three laser parts each pair a gem with a different metal: Ruby with Copper,
            // Beryl with Zinc, Topaz with Aluminum.
            Add("Bits of Laser Ruby", new Dictionary<string, int> { { "Ruby", 1 }, { "Copper", 1 } }, "CRAFTABLE_LASER_RUBY");
            Add("Bits of Laser Beryl", new Dictionary<string, int> { { "Beryl", 1 }, { "Zinc", 1 } }, "CRAFTABLE_LASER_BERYL");
            Add("Bits of Laser Topaz", new Dictionary<string, int> { { "Topaz", 1 }, { "Aluminum", 1 } }, "CRAFTABLE_LASER_TOPAZ");
            #endregion
            #region Load CraftableCategories

            // Categories hold material ids, looked up here by name, rather than Craftable objects.
            // A craftable may sit in several categories, as Heat Resistant Wire does in
            // temperature and electronics, or in none. Each category's icon texture is loaded
            // through ResourceLoader while Init runs, and plasma and power point at the same image
            // file. The plasma and power categories repeat the movement category's five costs
            // exactly, and their UpgradeName values are not derived from their LocId, so the two
            // keys must be kept in step by hand.
            CraftableCategories = new List<CraftableCategory>
            {
                new CraftableCategory
                {
                    // Index 0 in the list, reached through GetCategory(0). It groups the three
                    // conveyors, the blender and the pump, with CostsRequired of 2 set against
                    // five listed costs running from 64 Iron down to 8 Titanium.
                    LocId = "CRAFTABLE_CATEGORY_MOVEMENT",
                    LocIdTitle = "CRAFTABLE_CATEGORY_MOVEMENT_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_MOVEMENT_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_movement.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("Bits of Conveyor Left"),
                            Materials.ToMaterialTypeId("Bits of Conveyor Right"),
                            Materials.ToMaterialTypeId("Reversible Conveyor"),
                            Materials.ToMaterialTypeId("Bits of Blender"),
                            Materials.ToMaterialTypeId("Bits of Pump")
                        },
                    CostsRequired = 2,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Iron"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Oil"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Copper"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Lithium"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Titanium"), Amount = 8 }
                    },
                    UpgradeName = "MaterialCategoryMovement"
                },
                new CraftableCategory
                {
                    LocId = "CRAFTABLE_CATEGORY_TEMPERATURE",
                    LocIdTitle = "CRAFTABLE_CATEGORY_TEMPERATURE_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_TEMPERATURE_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_temperature.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("Bits of Heating Element"),
                            Materials.ToMaterialTypeId("Bits of Cooling Element"),
                            Materials.ToMaterialTypeId("Igniter"),
                            Materials.ToMaterialTypeId("Bits of Heat Insulator"),
                            Materials.ToMaterialTypeId("Heat Resistant Glass"),
                            Materials.ToMaterialTypeId("Heat Resistant Wire")
                        },
                    CostsRequired = 3,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Nickel"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Bismuth"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Tellurium"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Chromium"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Mercury"), Amount = 16 }
                    },
                    UpgradeName = "MaterialCategoryTemperature"
                },
                new CraftableCategory
                {
                    LocId = "CRAFTABLE_CATEGORY_FILTERS",
                    LocIdTitle = "CRAFTABLE_CATEGORY_FILTERS_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_FILTERS_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_filters.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("Bits of Allow Gases"),
                            Materials.ToMaterialTypeId("Bits of Allow Liquids"),
                            Materials.ToMaterialTypeId("Bits of Allow Solids"),
                            Materials.ToMaterialTypeId("Bits of Allow Players"),
                            Materials.ToMaterialTypeId("Bits of Block Gases"),
                            Materials.ToMaterialTypeId("Bits of Block Liquids"),
                            Materials.ToMaterialTypeId("Bits of Block Solids"),
                            Materials.ToMaterialTypeId("Bits of Block Water"),
                            Materials.ToMaterialTypeId("Bits of Match Filter"),
                            Materials.ToMaterialTypeId("Bits of Nonmatch Filter"),
                            Materials.ToMaterialTypeId("Bits of Water Filter")
                        },
                    CostsRequired = 3,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Carbon"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Oil"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Methane"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Sulfuric Acid"), Amount = 16 }
                    },
                    UpgradeName = "MaterialCategoryFilters"
                },
                new CraftableCategory
                {
                    LocId = "CRAFTABLE_CATEGORY_ELECTRONICS",
                    LocIdTitle = "CRAFTABLE_CATEGORY_ELECTRONICS_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_ELECTRONICS_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_electronics.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("Bits of Button"),
                            Materials.ToMaterialTypeId("Bits of Switch"),
                            Materials.ToMaterialTypeId("Bits of Door"),
                            Materials.ToMaterialTypeId("Bits of Sensor"),
                            Materials.ToMaterialTypeId("Bits of Heat Resistant Sensor"),
                            Materials.ToMaterialTypeId("Copper Wire"),
                            Materials.ToMaterialTypeId("Zinc Wire"),
                            Materials.ToMaterialTypeId("Aluminum Wire"),
                            Materials.ToMaterialTypeId("Silver Wire"),
                            Materials.ToMaterialTypeId("Gold Wire"),
                            Materials.ToMaterialTypeId("Heat Resistant Wire"),
                            Materials.ToMaterialTypeId("Lightbulb")
                        },
                    CostsRequired = 3,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Copper"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Zinc"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Silicon"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Glass"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Hydrochloric Acid"), Amount = 16 }
                    },
                    UpgradeName = "MaterialCategoryElectronics"
                },
                new CraftableCategory
                {
                    LocId = "CRAFTABLE_CATEGORY_COMPUTERS",
                    LocIdTitle = "CRAFTABLE_CATEGORY_COMPUTERS_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_COMPUTERS_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_computers.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("And Gate"),
                            Materials.ToMaterialTypeId("Or Gate"),
                            Materials.ToMaterialTypeId("Xor Gate"),
                            Materials.ToMaterialTypeId("Not Gate"),
                            Materials.ToMaterialTypeId("Latch"),
                            Materials.ToMaterialTypeId("2 Step Oscillator"),
                            Materials.ToMaterialTypeId("3 Step Oscillator"),
                            Materials.ToMaterialTypeId("4 Step Oscillator"),
                            Materials.ToMaterialTypeId("5 Step Oscillator")
                        },
                    CostsRequired = 3,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Silicon"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Germanium"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Arsenic"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Indium"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Gallium"), Amount = 16 }
                    },
                    UpgradeName = "MaterialCategoryComputers"
                },
                new CraftableCategory
                {
                    LocId = "CRAFTABLE_CATEGORY_PLASMA",
                    LocIdTitle = "CRAFTABLE_CATEGORY_PLASMA_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_PLASMA_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_oscillators.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("Bits of Gun"),
                            Materials.ToMaterialTypeId("Bits of Plasma Gun"),
                            Materials.ToMaterialTypeId("Bits of Solar Panel"),
                            Materials.ToMaterialTypeId("Bits of Electrode"),
                            Materials.ToMaterialTypeId("Bits of Laser Ruby"),
                            Materials.ToMaterialTypeId("Bits of Laser Beryl"),
                            Materials.ToMaterialTypeId("Bits of Laser Topaz")
                        },
                    CostsRequired = 2,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Iron"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Oil"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Copper"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Lithium"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Titanium"), Amount = 8 }
                    },
                    UpgradeName = "MaterialCategoryLasers"
                },
                new CraftableCategory
                {
                    LocId = "CRAFTABLE_CATEGORY_POWER",
                    LocIdTitle = "CRAFTABLE_CATEGORY_POWER_TITLE",
                    LocIdDescription = "CRAFTABLE_CATEGORY_POWER_DESCRIPTION",
                    Icon = ResourceLoader.Load<Texture2D>("res://Art/material_category_oscillators.png"),
                    MaterialTypeIds = new List<int>
                        {
                            Materials.ToMaterialTypeId("Bits of Sim Loader"),
                            Materials.ToMaterialTypeId("Bits of Turbine"),
                            Materials.ToMaterialTypeId("Rubber Ball Right"),
                            Materials.ToMaterialTypeId("Rubber Ball Down"),
                            Materials.ToMaterialTypeId("Bits of Ship Input"),
                            Materials.ToMaterialTypeId("Bits of Ship Output")
                        },
                    CostsRequired = 2,
                    Costs = new List<MaterialCost> {
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Iron"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Oil"), Amount = 64 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Copper"), Amount = 32 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Lithium"), Amount = 16 },
                        new MaterialCost {MaterialTypeId = Materials.ToMaterialTypeId("Titanium"), Amount = 8 }
                    },
                    UpgradeName = "MaterialCategoryExperimental"
                }
            };
            #endregion
        }

        /// <summary>
        /// Registers one recipe. The output name and every input name are turned into material ids,
        /// and each input becomes a MaterialCost with the given amount. For example,
        /// Add("Seawater", {Salt: 1, Water: 1}) stores a Craftable whose output is the Seawater id
        /// and whose RequiredMaterials hold two costs: the Salt id with amount 1 and the Water id
        /// with amount 1. No check stops a second Add for an output that is already listed; the new
        /// entry is simply appended.
        /// </summary>
        public static void Add(string materialTypeName, Dictionary<string, int> inputs, string locIdDescription = "", bool inDemo = true)
        {
            short materialType = Materials.ToMaterialTypeId(materialTypeName);

            // Keyed by id, so two different input names that resolve to the same id make
            // Dictionary.Add throw an ArgumentException and abort the whole Add call.
            Dictionary<short, int> inputMaterials = new Dictionary<short, int>();
            foreach (var pair in inputs)
            {
                short inputMaterialType = Materials.ToMaterialTypeId(pair.Key);
                inputMaterials.Add(inputMaterialType, pair.Value);
            }

            // RequiredMaterials starts empty and is filled below; a recipe with an empty inputs
            // dictionary ends up with no required materials rather than null.
            Craftable craftable = new Craftable
            {
                MaterialTypeId = materialType,
                RequiredMaterials = new List<MaterialCost>(),
                LocIdDescription = locIdDescription,
                InDemo = inDemo
            };
            // Copies the id-keyed inputs into MaterialCost entries in the dictionary's enumeration
            // order; each amount passes through unchanged, with no range check, so zero or
            // negative amounts are stored as given.
            foreach (var pair in inputMaterials)
            {
                craftable.RequiredMaterials.Add(new MaterialCost
                {
                    MaterialTypeId = pair.Key,
                    Amount = pair.Value
                });
            }

            // Appending keeps recipes in call order, which is the order Get searches.
            CraftableList.Add(craftable);
        }

        /// <summary>
        /// Linear search for the first recipe producing this id; with about seventy entries every
        /// lookup walks the list. The short stored id widens to int for the comparison, so any int
        /// is accepted.
        /// </summary>
        public static Craftable Get(int materialTypeId)
        {
            foreach (Craftable craftable in CraftableList)
            {
                if (craftable.MaterialTypeId == materialTypeId)
                {
                    return craftable;
                }
            }

            // A miss logs through Godot's error output and returns null; callers must check for
            // null rather than expect an exception.
            GD.PrintErr($"Craftable with MaterialTypeId {materialTypeId} not found.");
            return null;
        }

        /// <summary>
        /// Resolves the name to an id, then searches by id, so it behaves exactly like Get(int) for
        /// that id, including returning the first of any duplicates.
        /// </summary>
        public static Craftable Get(string materialTypeName)
        {
            return Get(Materials.ToMaterialTypeId(materialTypeName));
        }

        /// <summary>
        /// The enum value is used as a raw list index, so enum values must match the order
        /// categories are listed in Init: value 0 gets movement, value 6 gets power.
        /// </summary>
        public static CraftableCategory GetCategory(CraftableCategoryIndex categoryIndex) => GetCategory((int)categoryIndex);

        /// <summary>
        /// Position-based access into the category list built by Init.
        /// </summary>
        public static CraftableCategory GetCategory(int index)
        {
            // Rejects negative and past-the-end indexes. With seven categories, index 6 returns
            // the power category, while 7 or -1 logs an error and returns null instead of
            // throwing.
            if (index < 0 || index >= CraftableCategories.Count)
            {
                GD.PrintErr($"CraftableCategory index {index} out of bounds.");
                return null;
            }

            // Returns the shared instance stored in the list, so changes made to it through this
            // reference show up in every later GetCategory call for the same index until Init runs
            // again.
            return CraftableCategories[index];
        }
        #endregion
    }
}
