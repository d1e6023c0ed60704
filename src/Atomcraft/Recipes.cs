/*
 * Keeps a static registry of crafting recipes keyed by name, and picks a recipe from a list of
 * material type ids. Init must run before GetMatch or GetRecipe, because RecipeTypes stays null
 * until Init assigns it. Init also needs the material name lookup and Data.ToolTypes ready, since
 * every entry turns material names into ids and its own name into an equipment id. Each RecipeType
 * pairs display data with a cost map from material id to amount. GetMaxCraftableAmount divides a
 * player snapshot's holdings by those amounts to find how many crafts fit and which material runs
 * out first.
 */
using Godot;
using System;
using System.Collections.Generic;
using static Atomcraft.Materials;

namespace Atomcraft
{
	public static class Recipes
	{
		// An extension method can't be called by its simple name through `using static`.
		private static short ToMaterialTypeId(string name) => Materials.ToMaterialTypeId(name);

		/// <summary>
		/// Each constant is used as the Wad key, the Name value and the Data.ToolTypes lookup, so
		/// editing one changes all three. Constants also passed to ToMaterialTypeId, such as NUTS,
		/// BEER or CAKE, must match a material name too.
		/// </summary>
		public const string TRAIL_MIX = "Trail Mix";
		public const string BERRIES = "Berries";
		public const string NUTS = "Nuts";
		public const string SLIME_SHAKE = "Slime Shake";
		
		public const string BEER = "Beer";
		public const string WINE = "Wine";

		public const string BOWL_OF_COAL = "Bowl of Coal";
		public const string HAMBURGER = "Hamburger";
		public const string SLIME_CAKE = "Slime Cake";
		public const string ICE_CREAM = "Ice Cream";
		public const string BISCUIT = "Biscuit";
		public const string CAKE = "Cake";
		public const string NUT_CAKE = "Nut Cake";
		public const string PANCAKES = "Pancakes";
		public const string FRIED_CHICKEN = "Fried Chicken";
		public const string CHICKEN_SANDWICH = "Chicken Sandwich";
		public const string CHEESE = "Cheese";
		public const string CHEESEBURGER = "Cheeseburger";
		public const string CHEESE_SANDWICH = "Grilled Cheese Sandwich";
		public const string HAMBURGER_STEAK = "Hamburger Steak";
		public const string CHICKEN_STEAK = "Chicken Steak";
		public const string SCRAMBLED_EGGS = "Scrambled Eggs";

		/// <summary>
		/// The parentheses are part of the key, so lookups by name must include them exactly.
		/// </summary>
		public const string RAIN_SEED = "Cloud Seed (Rain)";
		public const string SNOW_SEED = "Cloud Seed (Snow)";

		/// <summary>
		/// Only Init assigns this, with a fresh Wad each time, so a second Init call replaces every
		/// earlier entry.
		/// </summary>
		public static Wad<RecipeType> RecipeTypes { get; private set; }

		/// <summary>
		/// A recipe is a candidate when every key of its Costs appears in the list; amounts are
		/// ignored here and checked by GetMaxCraftableAmount. The first candidate in index order is
		/// kept. A later candidate replaces it only when its cost count equals the list's length,
		/// so among several exact-size candidates the last one wins. Duplicate ids in the list
		/// raise its length, so an exact-size candidate may never appear, and then the first
		/// candidate stands. Returns null when nothing matches; because every recipe here has at
		/// least one cost, that includes an empty list.
		/// </summary>
		public static RecipeType GetMatch(List<short> materialTypeIds)
		{
			RecipeType match = null;
			for (int i = 0; i < RecipeTypes.Count; i++)
			{
				RecipeType recipe = RecipeTypes.Get(i);
				bool hasAllMaterials = true;
				foreach (short t in recipe.Costs.Keys)
				{
					// List.Contains is a linear scan, so each recipe costs one pass per ingredient
					// over the list.
					if (!materialTypeIds.Contains(t))
					{
						hasAllMaterials = false;
						break;
					}
				}
				if (!hasAllMaterials) continue;

				// The first recipe whose ingredients are all present stays as the fallback result.
				if (match == null) match = recipe;
				else
				{
					//Generic way to find best match.
					if (recipe.Costs.Count == materialTypeIds.Count)
					{
						match = recipe;
					}
				}
			}
			return match;
		}
		public static void Init()
		{
			// Each Costs collection initializer calls Dictionary.Add, which throws
			// ArgumentException if two names resolve to the same material id. CacheMode.Reuse
			// makes repeated Init calls reuse already-loaded icon textures.
			RecipeTypes = new Wad<RecipeType>();

			// Cost keys mix constants and string literals, and both must equal a material name
			// exactly.
			RecipeTypes.Add(TRAIL_MIX, new RecipeType()
			{
				Name = TRAIL_MIX,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_trailmix.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_TRAIL_MIX",
				LocIdDescription = "RECIPE_DESCRIPTION_TRAIL_MIX",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Berry"), 1 },
					{ ToMaterialTypeId(NUTS), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(TRAIL_MIX)
			});
			// Example for GetMatch with a list of the Berry and Nuts ids: Trail Mix, Berries and
			// Nuts all qualify, but only Trail Mix has 2 costs for a 2-item list. So Trail Mix is
			// returned whichever index the others hold.
			RecipeTypes.Add(BERRIES, new RecipeType()
			{
				Name = BERRIES,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_berries.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_BERRIES",
				LocIdDescription = "RECIPE_DESCRIPTION_BERRIES",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Berry"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(BERRIES)
			});
			RecipeTypes.Add(NUTS, new RecipeType()
			{
				Name = NUTS,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_nuts.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_NUTS",
				LocIdDescription = "RECIPE_DESCRIPTION_NUTS",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(NUTS), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(NUTS)
			});
			RecipeTypes.Add(SLIME_SHAKE, new RecipeType()
			{
				Name = SLIME_SHAKE,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_slimeshake.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_SLIME_SHAKE",
				LocIdDescription = "RECIPE_DESCRIPTION_SLIME_SHAKE",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Green Slime"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(SLIME_SHAKE)
			});
			RecipeTypes.Add(BEER, new RecipeType()
			{
				Name = BEER,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_beer.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_BEER",
				LocIdDescription = "RECIPE_DESCRIPTION_BEER",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(BEER), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(BEER)
			});
			RecipeTypes.Add(WINE, new RecipeType()
			{
				Name = WINE,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_wine.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_WINE",
				LocIdDescription = "RECIPE_DESCRIPTION_WINE",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(WINE), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(WINE)
			});
			RecipeTypes.Add(BOWL_OF_COAL, new RecipeType()
			{
				Name = BOWL_OF_COAL,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_coal.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_BOWL_OF_COAL",
				LocIdDescription = "RECIPE_DESCRIPTION_BOWL_OF_COAL",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Coal"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(BOWL_OF_COAL)
			});
			// Hamburger Steak below also needs the Hamburger material, so a one-item list of it
			// matches only that recipe by size.
			RecipeTypes.Add(HAMBURGER, new RecipeType()
			{
				Name = HAMBURGER,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_hamburger.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_HAMBURGER",
				LocIdDescription = "RECIPE_DESCRIPTION_HAMBURGER",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Bread"), 1 },
					{ ToMaterialTypeId(HAMBURGER), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(HAMBURGER)
			});

			// The literal equals the CAKE constant's value, so this consumes the same material
			// that Cake and Nut Cake cost 64 of.
			RecipeTypes.Add(SLIME_CAKE, new RecipeType()
			{
				Name = SLIME_CAKE,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_slime_cake.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_SLIME_CAKE",
				LocIdDescription = "RECIPE_DESCRIPTION_SLIME_CAKE",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Ultimate Slime"), 1 },
					{ ToMaterialTypeId("Cake"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(SLIME_CAKE)
			});
			RecipeTypes.Add(ICE_CREAM, new RecipeType()
			{
				Name = ICE_CREAM,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_ice_cream.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_ICE_CREAM",
				LocIdDescription = "RECIPE_DESCRIPTION_ICE_CREAM",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(ICE_CREAM), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(ICE_CREAM)
			});

			RecipeTypes.Add(FRIED_CHICKEN, new RecipeType()
			{
				Name = FRIED_CHICKEN,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_fried_chicken.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_FRIED_CHICKEN",
				LocIdDescription = "RECIPE_DESCRIPTION_FRIED_CHICKEN",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(FRIED_CHICKEN), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(FRIED_CHICKEN)
			});
			RecipeTypes.Add(CHICKEN_SANDWICH, new RecipeType()
			{
				Name = CHICKEN_SANDWICH,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_chicken_sandwich.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_CHICKEN_SANDWICH",
				LocIdDescription = "RECIPE_DESCRIPTION_CHICKEN_SANDWICH",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Chicken (Cooked)"), 1 },
					{ ToMaterialTypeId("Bread"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(CHICKEN_SANDWICH)
			});
			RecipeTypes.Add(CHEESE, new RecipeType()
			{
				Name = CHEESE,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_cheese.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_CHEESE",
				LocIdDescription = "RECIPE_DESCRIPTION_CHEESE",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(CHEESE), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(CHEESE)
			});
			// With a list of Cheese, Bread and Hamburger, five recipes qualify, including Cheese,
			// Hamburger, Cheese Sandwich and Hamburger Steak. Only this one has 3 costs, so it is
			// chosen.
			RecipeTypes.Add(CHEESEBURGER, new RecipeType()
			{
				Name = CHEESEBURGER,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_cheeseburger.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_CHEESEBURGER",
				LocIdDescription = "RECIPE_DESCRIPTION_CHEESEBURGER",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(CHEESE), 1 },
					{ ToMaterialTypeId("Bread"), 1 },
					{ ToMaterialTypeId(HAMBURGER), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(CHEESEBURGER)
			});
			RecipeTypes.Add(CHEESE_SANDWICH, new RecipeType()
			{
				Name = CHEESE_SANDWICH,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_cheesesandwich.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_CHEESE_SANDWICH",
				LocIdDescription = "RECIPE_DESCRIPTION_CHEESE_SANDWICH",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(CHEESE), 1 },
					{ ToMaterialTypeId("Bread"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(CHEESE_SANDWICH)
			});
			RecipeTypes.Add(HAMBURGER_STEAK, new RecipeType()
			{
				Name = HAMBURGER_STEAK,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_hamburger_steak.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_HAMBURGER_STEAK",
				LocIdDescription = "RECIPE_DESCRIPTION_HAMBURGER_STEAK",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(HAMBURGER), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(HAMBURGER_STEAK)
			});
			RecipeTypes.Add(CHICKEN_STEAK, new RecipeType()
			{
				Name = CHICKEN_STEAK,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_chicken_steak.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_CHICKEN_STEAK",
				LocIdDescription = "RECIPE_DESCRIPTION_CHICKEN_STEAK",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Chicken (Cooked)"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(CHICKEN_STEAK)
			});
			RecipeTypes.Add(SCRAMBLED_EGGS, new RecipeType()
			{
				Name = SCRAMBLED_EGGS,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_scrambled_eggs.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_SCRAMBLED_EGGS",
				LocIdDescription = "RECIPE_DESCRIPTION_SCRAMBLED_EGGS",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Egg Yolk"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(SCRAMBLED_EGGS)
			});


			// GetMatch ignores the 64. A list holding the Biscuit id once still selects this
			// recipe, while GetMaxCraftableAmount gives 0 for fewer than 64 units.
			RecipeTypes.Add(BISCUIT, new RecipeType()
			{
				Name = BISCUIT,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_biscuit.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_BISCUIT",
				LocIdDescription = "RECIPE_DESCRIPTION_BISCUIT",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(BISCUIT), 64 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(BISCUIT)
			});
			RecipeTypes.Add(PANCAKES, new RecipeType()
			{
				Name = PANCAKES,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_pancakes.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_PANCAKES",
				LocIdDescription = "RECIPE_DESCRIPTION_PANCAKES",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Pancake"), 64 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(PANCAKES)
			});
			// Cake and Nut Cake differ only in the third ingredient. If a list holds Cake,
			// Frosting, Berry and Nuts, neither has 4 costs. The first candidate in index order is
			// then returned, which may be a one-ingredient recipe such as Berries.
			RecipeTypes.Add(CAKE, new RecipeType()
			{
				Name = CAKE,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_cake.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_CAKE",
				LocIdDescription = "RECIPE_DESCRIPTION_CAKE",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(CAKE), 64 },
					{ ToMaterialTypeId("Frosting"), 32 },
					{ ToMaterialTypeId("Berry"), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(CAKE)
			});
			RecipeTypes.Add(NUT_CAKE, new RecipeType()
			{
				Name = NUT_CAKE,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/Food/food_icon_cake_nut.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_NUT_CAKE",
				LocIdDescription = "RECIPE_DESCRIPTION_NUT_CAKE",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId(CAKE), 64 },
					{ ToMaterialTypeId("Frosting"), 32 },
					{ ToMaterialTypeId(NUTS), 1 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(NUT_CAKE)
			});

			// Both cloud seeds share Silver Iodide and need 100 of each ingredient, so they
			// compete for the same stock.
			RecipeTypes.Add(RAIN_SEED, new RecipeType()
			{
				Name = RAIN_SEED,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/item_rain_seed.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_RAIN_SEED",
				LocIdDescription = "RECIPE_DESCRIPTION_RAIN_SEED",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Silver Iodide"), 100 },
					{ ToMaterialTypeId("Potassium Chloride"), 100 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(RAIN_SEED)
			});
			RecipeTypes.Add(SNOW_SEED, new RecipeType()
			{
				Name = SNOW_SEED,
				Icon = ResourceLoader.Load<Texture2D>("res://Art/item_snow_seed.png", null, ResourceLoader.CacheMode.Reuse),
				TooltipLocId = "RECIPE_TOOLTIP_SNOW_SEED",
				LocIdDescription = "RECIPE_DESCRIPTION_SNOW_SEED",
				Costs = new Dictionary<short, int>()
				{
					{ ToMaterialTypeId("Silver Iodide"), 100 },
					{ ToMaterialTypeId("Dry Ice"), 100 },
				},
				EquipmentTypeId = Data.ToolTypes.GetIDFromName(SNOW_SEED)
			});
		}
		/// <summary>
		/// The name must be one of the constants above exactly as written, including case and
		/// parentheses.
		/// </summary>
		public static RecipeType GetRecipe(string recipeName)
		{
			return RecipeTypes.Get(recipeName);
		}
	} 
    /// <summary>
    /// Plain data holder whose public fields are filled by the object initializers in Recipes.Init.
    /// </summary>
    public class RecipeType
    {
		public string Name;
		public string TooltipLocId;
		public string LocIdDescription;
		public Texture2D Icon;

		/// <summary>
		/// Maps material type id to units consumed per craft. Values must be nonzero, because
		/// GetMaxCraftableAmount divides by them.
		/// </summary>
		public Dictionary<short, int> Costs;

		/// <summary>
		/// Tool type id looked up from the recipe's own name when Init runs.
		/// </summary>
		public int EquipmentTypeId;

		/// <summary>
		/// Translates TooltipLocId, not LocIdDescription, through the Game singleton. Godot's Tr
		/// returns the key unchanged when no translation exists.
		/// </summary>
		public string GetLocalizedName()
		{
			return Atomcraft.Game.Instance.Tr(TooltipLocId);
		}
		/// <summary>
		/// Produces one line per cost in dictionary enumeration order, using the display name from
		/// Utils.ToMaterial. The trailing newline is trimmed, and empty Costs yields an empty
		/// string. Example: Rain Seed gives two lines of the form name x100.
		/// </summary>
		public string GetCostStringForTooltip()
		{
			string text = "";
			foreach (KeyValuePair<short, int> cost in Costs)
			{
				BaseMaterial material = Utils.ToMaterial(cost.Key);
				int amount = cost.Value;
				text += $"{material.Name} x{amount}\n";
			}
			return text.TrimEnd('\n');
		}

		/// <summary>
		/// Integer-divides the snapshot's amount of each material by its cost and keeps the
		/// smallest quotient with its material id. Example for Cake with 130 Cake, 40 Frosting and
		/// 5 Berry: 130/64=2, 40/32=1, 5/1=5, so it returns (1, Frosting id). With empty Costs the
		/// loop never runs and (int.MaxValue, -1) comes back.
		/// </summary>
		public (int, short) GetMaxCraftableAmount(SimPlayerSnapshot playerSnapshot)
		{
			int maxAmount = int.MaxValue;
			short limitingMaterial = -1;

			foreach (KeyValuePair<short, int> cost in Costs)
			{
				int craftableWithThisMaterial = playerSnapshot.GetAmountOfMaterialType(cost.Key) / cost.Value;

				// The strict comparison means that when two materials allow the same count, the
				// one enumerated first stays reported as limiting.
				if (craftableWithThisMaterial < maxAmount)
				{
					maxAmount = craftableWithThisMaterial;
					limitingMaterial = cost.Key;
				}
			}

			return (maxAmount, limitingMaterial);
		}

	}
}
