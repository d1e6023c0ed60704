/*
 * Fills two shared static tables of game content in one pass: the repairable spaceship systems and
 * the trading NPC types. Each spaceship system pairs localization keys with a full-game gate and a
 * list of material costs. Each NPC type pairs actor, spaceship and hat names with shop items,
 * avatar colors, a dialogue graph and fixed trade offers. Materials are named either by Materials
 * constants or through Materials.ToMaterialTypeId, and shop items through ToolTypes.Get, so both
 * lookups must be usable when PostInit runs. Each table is replaced as a whole, not merged with
 * what was there before.
 */
using System.Collections.Generic;

namespace Atomcraft;

public static partial class Data
{
    /// <summary>
    /// Each call builds new instances and assigns them to SpaceshipSystems and NPCTypes; nothing is
    /// cleared or merged. After a second call, any reference taken from the first call still points
    /// at the old objects while Data exposes the new ones. ToolTypes.Get results are captured into
    /// Buyables and Sellables at this moment. Hat, actor, spaceship and deal tool names stay plain
    /// strings, and nothing here checks that they name existing types. If a lookup throws while
    /// NPCTypes is being built, SpaceshipSystems has already been replaced and NPCTypes has not.
    /// </summary>
    public static void PostInit()
    {
        // Keys are the system names; this collection initializer calls Dictionary.Add, so a
        // repeated key throws ArgumentException here. All five entries share one LocIdInFullGame
        // key and hold exactly five MaterialCost entries each. CostsRequired ranges from 2 to 5:
        // Cockpit 4, Crafting 3, Engines 5, Navigation 3, Storage 2. The three full-game-only
        // entries use Materials constants at amount 1. Crafting and Storage resolve names through
        // ToMaterialTypeId at 100 and 500 each, so Storage's list totals 2500 units across five
        // metals.
        SpaceshipSystems = new Dictionary<string, SpaceshipSystemData>()
        {
			{ "Cockpit", new()
			{
				LocIdTitle = "SPACESHIP_SYSTEM_COCKPIT_TITLE",
				LocIdFixed = "SPACESHIP_SYSTEM_COCKPIT_FIXED",
                LocIdInFullGame = "SPACESHIP_SYSTEM_IN_FULL_GAME",         
				OnlyAllowedInFullGame = true,
				CostsRequired = 4,
				CostMaterialTypeIds = new List<MaterialCost>()
                {
                    new MaterialCost(Materials.IRON, 1),
                    new MaterialCost(Materials.COPPER, 1),
                    new MaterialCost(Materials.SILICON, 1),
                    new MaterialCost(Materials.WATER, 1),
                    new MaterialCost(Materials.WOOD, 1),
                },
			} },
			{ "Crafting", new()
			{
				LocIdTitle = "SPACESHIP_SYSTEM_CRAFTING_TITLE",
				LocIdFixed = "SPACESHIP_SYSTEM_CRAFTING_FIXED",
                LocIdInFullGame = "SPACESHIP_SYSTEM_IN_FULL_GAME",  
				OnlyAllowedInFullGame = false,
				CostsRequired = 3,
				CostMaterialTypeIds = new List<MaterialCost>()
                {
                    new MaterialCost(Materials.ToMaterialTypeId("Silicon"), 100),
                    new MaterialCost(Materials.ToMaterialTypeId("Copper"), 100),
                    new MaterialCost(Materials.ToMaterialTypeId("Gold"), 100),
                    new MaterialCost(Materials.ToMaterialTypeId("Silver"), 100),
                    new MaterialCost(Materials.ToMaterialTypeId("Sulfuric Acid"), 100),

                },
			} },
			{ "Engines", new()
			{
				LocIdTitle = "SPACESHIP_SYSTEM_ENGINES_TITLE",
				LocIdFixed = "SPACESHIP_SYSTEM_ENGINES_FIXED",
                LocIdInFullGame = "SPACESHIP_SYSTEM_IN_FULL_GAME",  
				OnlyAllowedInFullGame = true,
				CostsRequired = 5,
				CostMaterialTypeIds = new List<MaterialCost>()
                {
                    new MaterialCost(Materials.IRON, 1),
                    new MaterialCost(Materials.COPPER, 1),
                    new MaterialCost(Materials.SILICON, 1),
                    new MaterialCost(Materials.WATER, 1),
                    new MaterialCost(Materials.WOOD, 1),
                },
			} },
			{ "Navigation", new()
			{
				LocIdTitle = "SPACESHIP_SYSTEM_NAVIGATION_TITLE",
				LocIdFixed = "SPACESHIP_SYSTEM_NAVIGATION_FIXED",
                LocIdInFullGame = "SPACESHIP_SYSTEM_IN_FULL_GAME",  
				OnlyAllowedInFullGame = true,
				CostsRequired = 3,
				CostMaterialTypeIds = new List<MaterialCost>()
                {
                    new MaterialCost(Materials.IRON, 1),
                    new MaterialCost(Materials.COPPER, 1),
                    new MaterialCost(Materials.SILICON, 1),
                    new MaterialCost(Materials.WATER, 1),
                    new MaterialCost(Materials.WOOD, 1),
                },
			} },
			{ "Storage", new()
			{
				LocIdTitle = "SPACESHIP_SYSTEM_STORAGE_TITLE",
				LocIdFixed = "SPACESHIP_SYSTEM_STORAGE_FIXED",
                LocIdInFullGame = "SPACESHIP_SYSTEM_IN_FULL_GAME",  
				OnlyAllowedInFullGame = false,
				CostsRequired = 2,
				CostMaterialTypeIds = new List<MaterialCost>()
                {
                    new MaterialCost(Materials.ToMaterialTypeId("Iron"), 500),
                    new MaterialCost(Materials.ToMaterialTypeId("Steel"), 500),
                    new MaterialCost(Materials.ToMaterialTypeId("Aluminum"), 500),
                    new MaterialCost(Materials.ToMaterialTypeId("Cobalt"), 500),
                    new MaterialCost(Materials.ToMaterialTypeId("Bronze"), 500),

                },
			} }
		};

        // Nine entries keyed by CharacterTypeIndex: Human, Slug, Robot, Fire, Mushroom, Snowman,
        // Dog, Bee, Reaper. In each entry the key, NPCType.CharacterTypeIndex and
        // AvatarSettings.CharacterTypeIndex carry the same value, so a new entry needs all three
        // kept in step. Human sets no DialogueTree and leaves Deal1 to Deal4 and SuperDeal as
        // empty new() objects. Each of the other eight has a five-node graph where Start offers
        // three branches plus a goodbye whose NextNode is null. Every other node leads back to
        // Start, directly or through Option_1_1, and every NextNode string must match a key in the
        // same Nodes collection.
        NPCTypes = new()
        {
            {
                CharacterTypeIndex.Human,
                new NPCType()
                {
                    NPCActorTypeName = "Human NPC",
                    NPCSpaceshipTypeName = "Spaceship_1",
                    HatToolTypeName = "Crown",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Sun/Moon Disc") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Fried Chicken") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Human,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.White,
                        SpacesuitColor = Godot.Colors.Red,
                        CharacterTypeIndex = CharacterTypeIndex.Human
                    },

                    Deal1 = new(),
                    Deal2 = new(),
                    Deal3 = new(),
                    Deal4 = new(),
                    SuperDeal = new(),
                }
            },
            {
                CharacterTypeIndex.Slug,
                new NPCType()
                {
                    NPCActorTypeName = "Slug NPC",
                    NPCSpaceshipTypeName = "Spaceship_2",
                    HatToolTypeName = "Sunglasses",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Peace Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Pancakes") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Slug,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.White,
                        SpacesuitColor = Godot.Colors.Magenta,
                        CharacterTypeIndex = CharacterTypeIndex.Slug
                    },

                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_SLUG_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_SLUG_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_SLUG_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_SLUG_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_SLUG_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_SLUG_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_SLUG_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_SLUG_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_SLUG_1",
									
									Options = new()
									{
										new() { LocId = "NPC_SLUG_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_SLUG_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_SLUG_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_SLUG_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_SLUG_2",
									
									Options = new()
									{
										new() { LocId = "NPC_SLUG_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_SLUG_3",
									
									Options = new()
									{
										new() { LocId = "NPC_SLUG_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Deal1 is a collection initialized with one NPCDealSettings. In every
                            // deal in this file, only the input field matching InputType is set,
                            // and likewise for the output pair: a Tool input fills
                            // InputToolTypeName and leaves InputMaterialCost unset. Here a
                            // "Chicken Steak" tool trades for 100 solid iodine. The Dog's Deal2
                            // asks for the same tool name, so renaming that tool means updating
                            // both string literals.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Chicken Steak",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.SOLID_IODINE, 100)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Material for material: 100 iron in, 100 barium out, one to one. The
                            // 500 iron on the Storage repair list is five times this input. That
                            // list reaches iron through ToMaterialTypeId("Iron") while this deal
                            // uses Materials.IRON, so they name the same material only if that
                            // lookup returns the constant's id.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.IRON, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.BARIUM, 100)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Tool for tool: "Hamburger" in, "Slime Shake" out. Both sides are
                            // names rather than looked-up objects, unlike Buyables and Sellables
                            // above, so a misspelling goes unnoticed in this method. The Slime
                            // Shake made here is the input of the Robot's Deal1, the Snowman's
                            // Deal3 and the Bee's Deal3. Hamburger is also the Dog's Deal3 input.
                            InputType = NPCDealInputType.Tool,  
                            InputToolTypeName = "Hamburger",
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Slime Shake",
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Material to tool: 100 cobalt buys a "Slime Cake". The SuperDeal
                            // below has a different shape: it has no InputType or OutputType and
                            // takes a list of three MaterialCost entries. Here those are 100 each
                            // of sulfuric, hydrochloric and hydrofluoric acid, 300 units in total.
                            // Its one named output tool, "Peace Ring", is also the Slug's single
                            // Buyables entry.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.COBALT, 100),
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Slime Cake",
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.SULFURIC_ACID, 100),
                            new MaterialCost(Materials.HYDROCHLORIC_ACID, 100),
                            new MaterialCost(Materials.HYDROFLUORIC_ACID, 100),
                        },

                        OutputToolTypeName = "Peace Ring",
                     }
                }
            },
            {
                CharacterTypeIndex.Robot,
                new NPCType()
                {
                    NPCActorTypeName = "Robot NPC",
                    NPCSpaceshipTypeName = "Spaceship_3",
                    HatToolTypeName = "Cowboy Hat",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Sun/Moon Disc") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Cake") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Robot,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.Gray,
                        SkinColor = Godot.Colors.Gray,
                        HelmetColor = Godot.Colors.Gray,
                        SpacesuitColor = Godot.Colors.Gray,
                        CharacterTypeIndex = CharacterTypeIndex.Robot
                    },
                    
                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_ROBOT_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_ROBOT_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_ROBOT_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_ROBOT_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_ROBOT_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_ROBOT_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_ROBOT_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_ROBOT_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_ROBOT_1",
									
									Options = new()
									{
										new() { LocId = "NPC_ROBOT_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_ROBOT_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_ROBOT_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_ROBOT_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_ROBOT_2",
									
									Options = new()
									{
										new() { LocId = "NPC_ROBOT_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_ROBOT_3",
									
									Options = new()
									{
										new() { LocId = "NPC_ROBOT_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Takes the "Slime Shake" that the Slug's Deal3 hands out and returns
                            // 100 tantalum. The two deals form a chain from Hamburger through
                            // Slime Shake to tantalum across two NPCs, linked only by equal string
                            // literals. Changing the spelling in one place breaks the link without
                            // any error in this method.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Slime Shake",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.TANTALUM, 100)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 molybdenum for 100 niobium. Niobium is also the Dog's Deal4
                            // output at 50 and one of the Dog's SuperDeal inputs at 100. This
                            // single trade therefore matches the Dog's SuperDeal niobium amount,
                            // while the Dog's own deal yields half of it.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.MOLYBDENUM, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.NIOBIUM, 100)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 sulfuric acid for 100 selenium. Sulfuric acid appears three
                            // times in this file, always at 100. It is named as
                            // Materials.SULFURIC_ACID here and in the Slug's SuperDeal, and as
                            // ToMaterialTypeId("Sulfuric Acid") in the Crafting repair cost.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.SULFURIC_ACID, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.SELENIUM, 100)
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 aluminum for 100 chromium; Storage lists aluminum at 500, five
                            // times this input. The SuperDeal that follows wants 100 each of
                            // arsenic, gallium and germanium and gives a "Musicbox". The Robot's
                            // Buyables holds "Sun/Moon Disc"; the two fields are independent
                            // values.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.ALUMINUM, 100),
                            OutputType = NPCDealOutputType.Material,  
                            OutputMaterialCost = new MaterialCost(Materials.CHROMIUM, 100),
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.ARSENIC, 100),
                            new MaterialCost(Materials.GALLIUM, 100),
                            new MaterialCost(Materials.GERMANIUM, 100),
                        },

                        OutputToolTypeName = "Musicbox",
                     }
                }
            },
            {
                CharacterTypeIndex.Fire,
                new NPCType()
                {
                    NPCActorTypeName = "Fire NPC",
                    NPCSpaceshipTypeName = "Spaceship_4",
                    HatToolTypeName = "Jester Cap",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Heat Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Fried Chicken") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Fire,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.Yellow,
                        SpacesuitColor = Godot.Colors.Magenta,
                        CharacterTypeIndex = CharacterTypeIndex.Fire
                    },

                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_FIRE_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_FIRE_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_FIRE_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_FIRE_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_FIRE_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_FIRE_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_FIRE_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_FIRE_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_FIRE_1",
									
									Options = new()
									{
										new() { LocId = "NPC_FIRE_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_FIRE_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_FIRE_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_FIRE_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_FIRE_2",
									
									Options = new()
									{
										new() { LocId = "NPC_FIRE_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_FIRE_3",
									
									Options = new()
									{
										new() { LocId = "NPC_FIRE_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Takes "Fried Chicken", the tool in this NPC's own Sellables list and
                            // in the Human's, and gives 30 firefly eggs, the only amount of 30 in
                            // the file. Sellables stores a ToolTypes.Get result while this deal
                            // stores the bare name. The two refer to the same tool only while
                            // Get("Fried Chicken") and this string agree.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Fried Chicken",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.FIREFLY_EGG, 30)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // The first uneven material ratio: 200 coal in, 50 silicon out, four
                            // to one. At that rate, the 100 silicon on the Crafting repair list
                            // corresponds to 400 coal. Coal is also one of the three 100-unit
                            // inputs of the Fire SuperDeal below.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.COAL, 200),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.SILICON, 50)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Chicken Sandwich" for 50 bits of heating element. The Dog's Deal4
                            // accepts the same tool name for 50 niobium, so one input maps to
                            // different outputs depending on the NPC.
                            InputType = NPCDealInputType.Tool,  
                            InputToolTypeName = "Chicken Sandwich",
                            OutputType = NPCDealOutputType.Material,  
                            OutputMaterialCost = new MaterialCost(Materials.BITS_OF_HEATING_ELEMENT, 50)
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Tool for tool: "Bowl of Coal" for "Cheeseburger". The SuperDeal
                            // after it takes 100 each of charcoal, coal and crude oil and outputs
                            // "Heat Ring". That matches the Fire Buyables entry looked up through
                            // ToolTypes.Get("Heat Ring"). The Mushroom also lists Heat Ring as
                            // buyable, but its SuperDeal gives a different ring.
                            InputType = NPCDealInputType.Tool,  
                            InputToolTypeName = "Bowl of Coal",
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Cheeseburger",
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.CHARCOAL, 100),
                            new MaterialCost(Materials.COAL, 100),
                            new MaterialCost(Materials.CRUDE_OIL, 100),
                        },

                        OutputToolTypeName = "Heat Ring",
                     }
                    
                }
            },
            {
                CharacterTypeIndex.Mushroom,
                new NPCType()
                {
                    NPCActorTypeName = "Mushroom NPC",
                    NPCSpaceshipTypeName = "Spaceship_5",
                    HatToolTypeName = "Miner Hat",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Heat Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Ice Cream") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Mushroom,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.Red,
                        SpacesuitColor = Godot.Colors.Yellow,
                        CharacterTypeIndex = CharacterTypeIndex.Mushroom
                    },

                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_MUSHROOM_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_MUSHROOM_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_MUSHROOM_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_MUSHROOM_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_MUSHROOM_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_MUSHROOM_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_MUSHROOM_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_MUSHROOM_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_MUSHROOM_1",
									
									Options = new()
									{
										new() { LocId = "NPC_MUSHROOM_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_MUSHROOM_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_MUSHROOM_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_MUSHROOM_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_MUSHROOM_2",
									
									Options = new()
									{
										new() { LocId = "NPC_MUSHROOM_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_MUSHROOM_3",
									
									Options = new()
									{
										new() { LocId = "NPC_MUSHROOM_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // Tool for tool, both named: "Pancakes", which the Slug sells, for
                            // "Cloud Seed (Rain)". The parentheses are part of the name string, so
                            // anything matching this name against tool types has to see exactly
                            // this text.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Pancakes",
                            OutputType = NPCDealOutputType.Tool,
                            OutputToolTypeName = "Cloud Seed (Rain)",
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 titanium for 100 Materials.BLENDER. Every material-for-material
                            // deal in this file is 100 for 100 except three: the Fire's Deal2 (200
                            // to 50), the Bee's Deal2 (200 to 100) and the Reaper's Deal2 (100 to
                            // 10).
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.TITANIUM, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.BLENDER, 100)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 marigold petals for a "Beer" tool. The Reaper's Deal1 takes
                            // "Beer" for 100 nitroglycerin, so the two string literals link these
                            // NPCs.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.MARIGOLD_PETAL, 100),
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Beer",  
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 cornflower petals for "Wine", which the Reaper's Deal3 turns
                            // into a "Rocket". The SuperDeal below asks for three more petal
                            // materials, rose, sunflower and violet at 100 each, and yields
                            // "Anti-Slow Ring". The Mushroom's Buyables lists Heat Ring.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.CORNFLOWER_PETAL, 100),
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Wine",
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.ROSE_PETAL, 100),
                            new MaterialCost(Materials.SUNFLOWER_PETAL, 100),
                            new MaterialCost(Materials.VIOLET_PETAL, 100),
                        },

                        OutputToolTypeName = "Anti-Slow Ring",
                     }
                }
            },
            {
                CharacterTypeIndex.Snowman,
                new NPCType()
                {
                    NPCActorTypeName = "Snowman NPC",
                    NPCSpaceshipTypeName = "Spaceship_6",
                    HatToolTypeName = "Santa Hat",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Cold Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Ice Cream") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Snowman,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.White,
                        SpacesuitColor = Godot.Colors.White,
                        CharacterTypeIndex = CharacterTypeIndex.Snowman
                    },

                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_SNOWMAN_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_SNOWMAN_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_SNOWMAN_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_SNOWMAN_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_SNOWMAN_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_SNOWMAN_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_SNOWMAN_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_SNOWMAN_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_SNOWMAN_1",
									
									Options = new()
									{
										new() { LocId = "NPC_SNOWMAN_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_SNOWMAN_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_SNOWMAN_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_SNOWMAN_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_SNOWMAN_2",
									
									Options = new()
									{
										new() { LocId = "NPC_SNOWMAN_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_SNOWMAN_3",
									
									Options = new()
									{
										new() { LocId = "NPC_SNOWMAN_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Ice Cream" for 100 liquid helium. Ice Cream is also the Snowman's
                            // Sellables item and the output of its own Deal4. The deals chain
                            // within this one NPC: 100 liquid nitrogen goes through Deal4 to Ice
                            // Cream, which goes through Deal1 to 100 liquid helium.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Ice Cream",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.LIQUID_HELIUM, 100)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 strontium for 100 bismuth, a one-to-one swap. Neither material
                            // appears anywhere else in this file.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.STRONTIUM, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.BISMUTH, 100)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Slime Shake" for "Cloud Seed (Snow)". The output differs from the
                            // Mushroom's "Cloud Seed (Rain)" only inside the parentheses, so each
                            // copy of either name has to carry its own parenthetical exactly.
                            InputType = NPCDealInputType.Tool,  
                            InputToolTypeName = "Slime Shake",
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Cloud Seed (Snow)",
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 liquid nitrogen for "Ice Cream". The SuperDeal takes 100 each of
                            // snow, dry ice and silver iodide and gives "Cold Ring", the same name
                            // as the Snowman's Buyables entry. The Dog, Bee and Reaper also list
                            // Cold Ring as buyable, but their SuperDeals give other tools.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.LIQUID_NITROGEN, 100),
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Ice Cream",
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.SNOW, 100),
                            new MaterialCost(Materials.DRY_ICE, 100),
                            new MaterialCost(Materials.SILVER_IODIDE, 100),
                        },

                        OutputToolTypeName = "Cold Ring",
                     }
                }
            },
            {
                CharacterTypeIndex.Dog,
                new NPCType()
                {
                    NPCActorTypeName = "Dog NPC",
                    NPCSpaceshipTypeName = "Spaceship_7",
                    HatToolTypeName = "Top Hat",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Cold Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Ice Cream") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Dog,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.White,
                        SpacesuitColor = Godot.Colors.White,
                        CharacterTypeIndex = CharacterTypeIndex.Dog
                    },
                    
                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_DOG_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_DOG_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_DOG_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_DOG_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_DOG_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_DOG_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_DOG_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_DOG_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_DOG_1",
									
									Options = new()
									{
										new() { LocId = "NPC_DOG_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_DOG_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_DOG_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_DOG_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_DOG_2",
									
									Options = new()
									{
										new() { LocId = "NPC_DOG_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_DOG_3",
									
									Options = new()
									{
										new() { LocId = "NPC_DOG_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // All four Dog deals take a tool and pay 50 of a material: Hamburger
                            // Steak for vanadium, Chicken Steak for rubidium, Hamburger for
                            // scandium, Chicken Sandwich for niobium. Vanadium, rubidium and
                            // niobium reappear as SuperDeal inputs at 100 each, twice what one of
                            // these deals yields; scandium does not.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Hamburger Steak",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.VANADIUM, 50)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Chicken Steak" for 50 rubidium. The Slug's Deal1 accepts the same
                            // tool name for 100 solid iodine, so the literal appears in two
                            // entries and both must change together.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Chicken Steak",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.RUBIDIUM, 50)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Hamburger" for 50 scandium; the Slug's Deal3 takes the same tool
                            // for a Slime Shake. Scandium is the one Dog output missing from the
                            // SuperDeal list below and appears nowhere else in this file.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Hamburger",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.SCANDIUM, 50)
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Chicken Sandwich" for 50 niobium, the same tool the Fire's Deal3
                            // takes for heating element bits. The SuperDeal after it lists
                            // vanadium, rubidium and niobium as 100-unit inputs and outputs "Light
                            // Ring"; Buyables lists "Cold Ring".
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Chicken Sandwich",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.NIOBIUM, 50)
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.VANADIUM, 100),
                            new MaterialCost(Materials.RUBIDIUM, 100),
                            new MaterialCost(Materials.NIOBIUM, 100),
                        },

                        OutputToolTypeName = "Light Ring",
                     }
                    
                }
            },
            {
                CharacterTypeIndex.Bee,
                new NPCType()
                {
                    NPCActorTypeName = "Bee NPC",
                    NPCSpaceshipTypeName = "Spaceship_8",
                    HatToolTypeName = "Wizard Hat",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Cold Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Ice Cream") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Bee,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.White,
                        SpacesuitColor = Godot.Colors.White,
                        CharacterTypeIndex = CharacterTypeIndex.Bee
                    },
                    
                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_BEE_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_BEE_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_BEE_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_BEE_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_BEE_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_BEE_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_BEE_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_BEE_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_BEE_1",
									
									Options = new()
									{
										new() { LocId = "NPC_BEE_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_BEE_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_BEE_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_BEE_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_BEE_2",
									
									Options = new()
									{
										new() { LocId = "NPC_BEE_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_BEE_3",
									
									Options = new()
									{
										new() { LocId = "NPC_BEE_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Hamburger Steak" for 100 nuts. The Dog's Deal1 takes the same tool
                            // for 50 vanadium, so an identical input carries a different output
                            // and amount per NPC.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Hamburger Steak",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.NUTS, 100)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 200 loam for 100 wheat grain, two to one. Compare the Fire's four to
                            // one (200 coal for 50 silicon) and the Reaper's ten to one (100
                            // ethanol for 10 gold).
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.LOAM, 200),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.WHEAT_GRAIN, 100)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Slime Shake" for 100 sugar cane. With the Robot's Deal1 and the
                            // Snowman's Deal3, this is the third deal that takes the tool produced
                            // by the Slug's Deal3.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Slime Shake",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.SUGAR_CANE, 100)
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 steel for 100 Materials.MITE_HUNGRY; Storage lists steel at 500.
                            // The SuperDeal wants 100 each of iron, copper and silicon, three of
                            // the five materials the full-game repair costs list at amount 1. It
                            // outputs "Sun/Moon Disc", which the Human and Robot list as buyable.
                            // The Bee's own Buyables entry is Cold Ring.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.STEEL, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.MITE_HUNGRY, 100)
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.IRON, 100),
                            new MaterialCost(Materials.COPPER, 100),
                            new MaterialCost(Materials.SILICON, 100),
                        },

                        OutputToolTypeName = "Sun/Moon Disc",
                     }
                }
            },
            {
                CharacterTypeIndex.Reaper,
                new NPCType()
                {
                    NPCActorTypeName = "Reaper NPC",
                    NPCSpaceshipTypeName = "Spaceship_9",
                    HatToolTypeName = "Crown",

                    Buyables = new()
                    {
                        new NPCBuyable() { ToolType = ToolTypes.Get("Cold Ring") },
                    },

                    Sellables = new()
                    {
                        new NPCSellable() { ToolType = ToolTypes.Get("Ice Cream") },
                    },

                    CharacterTypeIndex = CharacterTypeIndex.Reaper,

                    AvatarSettings = new()
                    {
                        HairColor = Godot.Colors.White,
                        SkinColor = Godot.Colors.White,
                        HelmetColor = Godot.Colors.White,
                        SpacesuitColor = Godot.Colors.White,
                        CharacterTypeIndex = CharacterTypeIndex.Reaper
                    },
                    
                    DialogueTree = new()
                    {
                        LocIdTradeTabGreeting = "NPC_REAPER_TRADE_TAB_GREETING",
						LocIdTradeTabBought = "NPC_REAPER_TRADE_TAB_BOUGHT",
						LocIdSpaceshipRepairTabGreeting = "NPC_REAPER_SPACESHIP_REPAIR_TAB_GREETING",
						LocIdSpaceshipRepairTabCompleteGreeting = "NPC_REAPER_SPACESHIP_REPAIR_TAB_COMPLETE_GREETING",

                        Nodes = new()
						{
							// Root node.
							{ 
								"Start", 
								new DialogueNode()
								{
									LocId = "NPC_REAPER_GREETING",

									Options = new()
									{
										new() { LocId = "NPC_REAPER_OPTION_1", NextNode = "Option_1" },
										new() { LocId = "NPC_REAPER_OPTION_2", NextNode = "Option_2" },
										new() { LocId = "NPC_REAPER_OPTION_3", NextNode = "Option_3" },
                                        new() { LocId = "NPC_DIALOGUE_GOODBYE", NextNode = null },
									}
								}
							},

							// Option_1 branch.
							{ 
								"Option_1", 
								new DialogueNode()
								{
									LocId = "NPC_REAPER_1",
									
									Options = new()
									{
										new() { LocId = "NPC_REAPER_1_OPTION_1", NextNode = "Option_1_1" },
										new() { LocId = "NPC_REAPER_1_OPTION_2", NextNode = "Start" },
									}
								}
							},
							{ 
								"Option_1_1", 
								new DialogueNode()
								{
									LocId = "NPC_REAPER_1_1",
									
									Options = new()
									{
										new() { LocId = "NPC_REAPER_1_1_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_2 branch.
							{ 
								"Option_2", 
								new DialogueNode()
								{
									LocId = "NPC_REAPER_2",
									
									Options = new()
									{
										new() { LocId = "NPC_REAPER_2_OPTION_1", NextNode = "Start" },
									}
								}
							},
							
							// Option_3 branch.
							{ 
								"Option_3", 
								new DialogueNode()
								{
									LocId = "NPC_REAPER_3",
									
									Options = new()
									{
										new() { LocId = "NPC_REAPER_3_OPTION_1", NextNode = "Start" },
									}
								}
							},
						}
                     },

                     Deal1 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Beer" from the Mushroom's Deal3 for 100 nitroglycerin. The Reaper's
                            // Deal1 and Deal3 both take tools the Mushroom hands out, so renaming
                            // either Beer or Wine means editing two entries.
                            InputType = NPCDealInputType.Tool, 
                            InputToolTypeName = "Beer",
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.NITROGLYCERIN, 100)
                        },
                     },

                     Deal2 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // The steepest material ratio in the file: 100 ethanol for 10 gold,
                            // ten to one. At that rate the 100 gold on the Crafting repair list
                            // equals 1000 ethanol. That list names gold through
                            // ToMaterialTypeId("Gold") while this deal uses Materials.GOLD, so
                            // they match only if the lookup returns that constant.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.ETHANOL, 100),
                            OutputType = NPCDealOutputType.Material,
                            OutputMaterialCost = new MaterialCost(Materials.GOLD, 10)
                        },
                     },

                     Deal3 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // "Wine", produced by the Mushroom's Deal4, for a "Rocket" tool. This
                            // is the Reaper's only tool-for-tool deal.
                            InputType = NPCDealInputType.Tool,  
                            InputToolTypeName = "Wine",
                            OutputType = NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Rocket",
                        },
                     },

                     Deal4 = new()
                     {
                        new NPCDealSettings() 
                        { 
                            // 100 vinegar for "Nut Cake". The SuperDeal takes 100 each of red,
                            // yellow and blue slime, 300 units in total, and outputs "Monster
                            // Ring". The Reaper's Buyables entry is Cold Ring, and its
                            // HatToolTypeName "Crown" is the same as the Human's.
                            InputType = NPCDealInputType.Material,
                            InputMaterialCost = new MaterialCost(Materials.VINEGAR, 100),
                            OutputType =  NPCDealOutputType.Tool,  
                            OutputToolTypeName = "Nut Cake",
                        },
                     },

                     SuperDeal = new()
                     {
                        InputMaterialCosts = new()
                        {
                            new MaterialCost(Materials.SLIME_RED, 100),
                            new MaterialCost(Materials.SLIME_YELLOW, 100),
                            new MaterialCost(Materials.SLIME_BLUE, 100),
                        },

                        OutputToolTypeName = "Monster Ring",
                     }
                }
            },
        };
    }
}
