using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Godot;

namespace Atomcraft;

/// <summary>
/// Shared helpers: text, UI, random choices, colours and small lookups. The world helpers
/// (materials, positions, directions, physics, upgrades, temperatures) are in Utils.World.cs.
/// </summary>
public static partial class Utils
{
	#region Strings

	/// <summary>
	/// Turns every digit into its Unicode subscript, so "H2O" reads "H₂O". Other characters are
	/// kept, so running it twice changes nothing. A material without a formula (null) stays so, as
	/// its callers test the result with string.IsNullOrEmpty.
	/// </summary>
	public static string ReplaceDigitsWithSubscript(this string self)
	{
		if (self == null) return null;
		var stringBuilder = new StringBuilder(self.Length);
		foreach (char c in self)
		{
			// '₀' (U+2080) to '₉' (U+2089) follow the same order as '0' to '9'.
			stringBuilder.Append(c >= '0' && c <= '9' ? (char)('\u2080' + (c - '0')) : c);
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Short amount text for the small labels, the same as the HUD hotbar's: integer division, so
	/// amounts round down. 999 shows "999", 1,050 "1K", 1,250 "1.2K", 15,999 "15K" and 1,999,999 "1M".
	/// </summary>
	public static string GetMaterialAmountString(this int self)
	{
		if (self >= 1000000)
		{
			return (self / 1000000).ToString() + "M";
		}
		else if (self >= 10000)
		{
			return (self / 1000).ToString() + "K";
		}
		else if (self >= 1100)
		{
			return (self / 1000).ToString() + "." + (self % 1000 / 100).ToString() + "K";
		}
		else if (self >= 1000)
		{
			return "1K";
		}

		return self.ToString();
	}

	/// <summary>
	/// The death banner's text: "CAUSE_OF_DEATH_" plus the cause in capitals (e.g.
	/// CAUSE_OF_DEATH_RANOUTOFAIR), translated, with "%1" replaced by the material's name when the
	/// id names one.
	/// </summary>
	public static string GetCauseOfDeath(CauseOfHealthChange cause, short materialTypeId)
	{
		string text = TranslationServer.Translate("CAUSE_OF_DEATH_" + cause.ToString().ToUpper());
		BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
		if (material != null)
		{
			text = text.Replace("%1", material.GetLocalizedNameWithBackup());
		}
		return text;
	}

	/// <summary>
	/// The character's part of its loc ids, e.g. Dog gives "DOG" for "NPC_GREETING_DOG".
	/// </summary>
	public static string GetCharacterString(CharacterTypeIndex characterTypeIndex)
	{
		return characterTypeIndex.ToString().ToUpper();
	}

	/// <summary>
	/// Translates "NPC_&lt;CHARACTER&gt;_SPACESHIP_NAME", e.g. NPC_DOG_SPACESHIP_NAME; Human names the
	/// player's own ship.
	/// </summary>
	public static string GetNPCSpaceshipLocalizedName(CharacterTypeIndex characterTypeIndex)
	{
		return TranslationServer.Translate("NPC_" + GetCharacterString(characterTypeIndex) + "_SPACESHIP_NAME");
	}

	/// <summary>
	/// The console's answer to adding a material to the inventory.
	/// </summary>
	public static string ToString(InventorySlotAddResultType result, short materialTypeId)
	{
		BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
		string name = material != null ? material.Name : materialTypeId.ToString();
		switch (result)
		{
			case InventorySlotAddResultType.Success:
				return name + " added to inventory";
			case InventorySlotAddResultType.Failed_InventorySlotFull:
				return "Could not add " + name + ": the inventory slot is full";
			case InventorySlotAddResultType.Failed_InventorySlotContainsDifferentMaterial:
				return "Could not add " + name + ": the inventory slot holds a different material";
		}
		return result.ToString();
	}

	/// <summary>
	/// Log prefix for a network side: "CL" or "SV".
	/// </summary>
	public static string GetAbbrev(NetworkSide side)
	{
		return side == NetworkSide.Client ? "CL" : "SV";
	}

	#endregion

	#region UI

	/// <summary>
	/// True while the control is visible in the tree and the mouse is inside its global rect.
	/// </summary>
	public static bool IsHovered(this Control control)
	{
		return control.IsVisibleInTree() && control.GetGlobalRect().HasPoint(control.GetGlobalMousePosition());
	}

	/// <summary>
	/// True when the item lies wholly inside the container's global rect, i.e. no part of it is
	/// clipped by a scroll container, so nothing hidden can catch the mouse.
	/// </summary>
	public static bool VisiblyContains(Control container, Control item)
	{
		Rect2 visibleRect = container.GetGlobalRect();
		Rect2 itemRect = item.GetGlobalRect();
		return itemRect.Position.X >= visibleRect.Position.X && itemRect.Position.Y >= visibleRect.Position.Y
			&& itemRect.End.X <= visibleRect.End.X && itemRect.End.Y <= visibleRect.End.Y;
	}

	/// <summary>
	/// World position to screen position through the follow camera, which keeps its position at
	/// the centre of the viewport.
	/// </summary>
	public static Vector2 ToScreenPosition(Vector2 globalPosition)
	{
		return (globalPosition - Client.FollowCam.GlobalPosition) * Client.FollowCam.Zoom + Game.CanvasLayer.GetViewport().GetVisibleRect().Size * .5f;
	}

	/// <summary>
	/// The inverse of ToScreenPosition: screen position to world position.
	/// </summary>
	public static Vector2 ScreenPositionToWorldPosition(Vector2 screenPosition)
	{
		return (screenPosition - Game.CanvasLayer.GetViewport().GetVisibleRect().Size * .5f) / Client.FollowCam.Zoom + Client.FollowCam.GlobalPosition;
	}

	/// <summary>
	/// Icon of the search-mode button: name, formula, or the dots for both.
	/// </summary>
	public static Texture2D GetIconForSearchMode(ReactionSearchMode searchMode)
	{
		switch (searchMode)
		{
			case ReactionSearchMode.FormulaOnly:
				return Textures.UISearchByFormulaTexture;
			case ReactionSearchMode.MaterialOnly:
				return Textures.UISearchByNameTexture;
			default:
				return Textures.UISearchByNameAndFormulaTexture;
		}
	}

	/// <summary>
	/// The guide's search: an empty query lists nothing; otherwise the mode picks which match
	/// counts.
	/// </summary>
	public static bool GetMatchesSearch(ReactionSearchMode searchMode, bool searchTextIsEmpty, bool nameMatch, bool formulaMatch)
	{
		if (searchTextIsEmpty) return false;

		switch (searchMode)
		{
			case ReactionSearchMode.FormulaOnly:
				return formulaMatch;
			case ReactionSearchMode.MaterialOnly:
				return nameMatch;
			default:
				return nameMatch || formulaMatch;
		}
	}

	/// <summary>
	/// The map search: the (trimmed, lowercased) text is found in the material's localized name or
	/// its formula.
	/// </summary>
	public static bool FilterMaterialTypeId(short materialTypeId, string searchText)
	{
		return FilterMaterialTypeId(ReactionSearchMode.MaterialOrFormula, materialTypeId, false, false, false, false, false, searchText);
	}

	/// <summary>
	/// The material lists' filter. With no category toggle on, every category passes; with some on,
	/// the material must be in at least one of them (solid, liquid, gas, mechanical, food). Then the
	/// (trimmed, lowercased) text must match the name and/or formula as the mode says; an empty
	/// text matches everything.
	/// </summary>
	public static bool FilterMaterialTypeId(ReactionSearchMode searchMode, short materialTypeId, bool showSolids, bool showLiquids, bool showGases, bool showMechanical, bool showFood, string searchText)
	{
		BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
		if (material == null) return false;

		if (showSolids || showLiquids || showGases || showMechanical || showFood)
		{
			bool inCategory = (showSolids && material.State == MaterialState.Solid)
				|| (showLiquids && material.State == MaterialState.Liquid)
				|| (showGases && material.State == MaterialState.Gas)
				|| (showMechanical && material.IsMechanical)
				|| (showFood && material.IsFoodIngredient);
			if (!inCategory) return false;
		}

		if (string.IsNullOrEmpty(searchText)) return true;

		bool nameMatch = material.GetLocalizedNameWithBackup().ToLower().Contains(searchText);
		bool formulaMatch = material.Formula != null && material.Formula.ToLower().Contains(searchText);
		return GetMatchesSearch(searchMode, false, nameMatch, formulaMatch);
	}

	/// <summary>
	/// Returns a new sorted list: alphabetical by localized name, or by the amount held or the
	/// stack's weight (amount times the material's weight), with the amounts taken from the local
	/// player, the ship, or both added together as the target says. Ties keep their order.
	/// </summary>
	public static List<short> SortMaterialTypeIds(List<short> materialTypeIds, InventorySortStyle sortStyle, ShipInventorySortTarget sortTarget)
	{
		long getAmount(short materialTypeId)
		{
			switch (sortTarget)
			{
				case ShipInventorySortTarget.Player:
					return Game.LocalPlayerSnapshot.GetAmountOfMaterial(materialTypeId);
				case ShipInventorySortTarget.Ship:
					return Game.LocalSpaceship.GetAmountOfMaterial(materialTypeId);
				default:
					return (long)Game.LocalPlayerSnapshot.GetAmountOfMaterial(materialTypeId) + Game.LocalSpaceship.GetAmountOfMaterial(materialTypeId);
			}
		}

		long getWeight(short materialTypeId)
		{
			BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
			return material != null ? material.Weight * getAmount(materialTypeId) : 0;
		}

		switch (sortStyle)
		{
			case InventorySortStyle.SizeAscending:
				return materialTypeIds.OrderBy(getAmount).ToList();
			case InventorySortStyle.SizeDescending:
				return materialTypeIds.OrderByDescending(getAmount).ToList();
			case InventorySortStyle.WeightAscending:
				return materialTypeIds.OrderBy(getWeight).ToList();
			case InventorySortStyle.WeightDescending:
				return materialTypeIds.OrderByDescending(getWeight).ToList();
			default:
				return materialTypeIds.OrderBy(id => Materials.TryGetBaseMaterial(id)?.GetLocalizedNameWithBackup() ?? "", StringComparer.CurrentCultureIgnoreCase).ToList();
		}
	}

	/// <summary>
	/// Plays the animation named after the direction, as the avatar sprites name them: "default"
	/// for None, then "right", "down right", "down", "down left", "left", "up left", "up",
	/// "up right".
	/// </summary>
	public static void PlayEightWayAnim(AnimatedSprite2D sprite, EightWayDirection direction)
	{
		switch (direction)
		{
			case EightWayDirection.None:
				sprite.Play("default");
				break;
			case EightWayDirection.Up:
				sprite.Play("up");
				break;
			case EightWayDirection.Down:
				sprite.Play("down");
				break;
			case EightWayDirection.Left:
				sprite.Play("left");
				break;
			case EightWayDirection.Right:
				sprite.Play("right");
				break;
			case EightWayDirection.UpLeft:
				sprite.Play("up left");
				break;
			case EightWayDirection.UpRight:
				sprite.Play("up right");
				break;
			case EightWayDirection.DownLeft:
				sprite.Play("down left");
				break;
			case EightWayDirection.DownRight:
				sprite.Play("down right");
				break;
		}
	}

	/// <summary>
	/// A hat's sprite frames hold one still frame per direction, in EightWayDirection order, the
	/// same order as HatType.SpriteOffsets; the frame for the direction is shown, not played.
	/// </summary>
	public static void PlayHatAnim(AnimatedSprite2D hat, EightWayDirection direction)
	{
		hat.Stop();
		hat.Frame = (int)direction;
	}

	/// <summary>
	/// Sets the player's volume held between -80 and 0 dB, as the music player's is: the +10 dB
	/// offsets of the effect volumes can push a full setting above 0 dB.
	/// </summary>
	public static void SetSafely(AudioStreamPlayer2D audioStreamPlayer, float volumeDb)
	{
		audioStreamPlayer.VolumeDb = Mathf.Clamp(volumeDb, -80f, 0f);
	}

	#endregion

	#region Random

	/// <summary>
	/// A random element, drawn from the global GD random state like the rest of world generation;
	/// the default value (null for rooms and names) when the list is empty.
	/// </summary>
	public static T Random<T>(IList<T> items)
	{
		if (items.Count == 0) return default;
		return items[GD.RandRange(0, items.Count - 1)];
	}

	/// <summary>
	/// Shuffles the list in place (Fisher-Yates) from the global GD random state.
	/// </summary>
	public static void Scramble<T>(IList<T> items)
	{
		for (int i = items.Count - 1; i > 0; i--)
		{
			int j = GD.RandRange(0, i);
			(items[i], items[j]) = (items[j], items[i]);
		}
	}

	/// <summary>
	/// Shuffles the span in place (Fisher-Yates) from the deterministic RNG tables, so the same
	/// seed (the simulation tick) gives the same order on every peer.
	/// </summary>
	public static void Shuffle<T>(Span<T> items, int seed)
	{
		for (int i = items.Length - 1; i > 0; i--)
		{
			int j = RNG.RollIntWithinRange(seed + i, 0, i);
			(items[i], items[j]) = (items[j], items[i]);
		}
	}

	/// <summary>
	/// Inclusive at both ends, like GD.RandRange.
	/// </summary>
	public static int RandiRange(int from, int to)
	{
		return GD.RandRange(from, to);
	}

	/// <summary>
	/// Picks the candidate at roll modulo the count; the roll must not be negative and the
	/// candidates not empty.
	/// </summary>
	public static int Roll(IEnumerable<int> candidates, int roll)
	{
		return candidates.ElementAt(roll % candidates.Count());
	}

	/// <summary>
	/// The indices 0 to count - 1, each once, in random order.
	/// </summary>
	public static List<int> GetRandomOrdering(int count)
	{
		var ordering = new List<int>(count);
		for (int i = 0; i < count; i++)
		{
			ordering.Add(i);
		}
		Scramble(ordering);
		return ordering;
	}

	/// <summary>
	/// uniqueCount indices into a list of length entries: runs of all the indices, each run shuffled,
	/// so no index repeats until every index has been used. Seeded, so the same seed always gives
	/// the same walk; empty when length is 0.
	/// </summary>
	public static int[] GenerateRandomWalk(int length, int uniqueCount, int seed)
	{
		var random = new System.Random(seed);
		var walk = new List<int>(uniqueCount);
		var run = new int[length];
		while (length > 0 && walk.Count < uniqueCount)
		{
			for (int i = 0; i < length; i++)
			{
				run[i] = i;
			}
			random.Shuffle(run);
			for (int i = 0; i < length && walk.Count < uniqueCount; i++)
			{
				walk.Add(run[i]);
			}
		}
		return walk.ToArray();
	}

	/// <summary>
	/// A world name's seed: a fixed hash of its characters (h = h * 31 + c), so a name gives the
	/// same seed in every process and run, unlike string.GetHashCode.
	/// </summary>
	public static int StringToSeed(string text)
	{
		int seed = 0;
		foreach (char c in text)
		{
			seed = unchecked(seed * 31 + c);
		}
		return seed;
	}

	#endregion

	#region Colours

	/// <summary>
	/// Raises the brightest channel to at least minimumBrightness, scaling all three so the hue
	/// stays; black becomes grey at that brightness. Alpha is kept.
	/// </summary>
	public static Color EnsureMinimumBrightness(Color color, float minimumBrightness)
	{
		float brightness = Mathf.Max(color.R, Mathf.Max(color.G, color.B));
		if (brightness >= minimumBrightness) return color;
		if (brightness <= 0f) return new Color(minimumBrightness, minimumBrightness, minimumBrightness, color.A);

		float scale = minimumBrightness / brightness;
		return new Color(color.R * scale, color.G * scale, color.B * scale, color.A);
	}

	public static Color GetInterpolatedColor(Color from, Color to, float weight)
	{
		return from.Lerp(to, weight);
	}

	/// <summary>
	/// True when the colour's luminance (0.2126 R + 0.7152 G + 0.0722 B) is below 0.25.
	/// </summary>
	public static bool IsDark(Color color)
	{
		return 0.2126f * color.R + 0.7152f * color.G + 0.0722f * color.B < 0.25f;
	}

	/// <summary>
	/// Moves each channel the given fraction of the way to white; alpha is kept.
	/// </summary>
	public static Color Lighten(Color color, float amount)
	{
		return new Color(color.R + (1f - color.R) * amount, color.G + (1f - color.G) * amount, color.B + (1f - color.B) * amount, color.A);
	}

	/// <summary>
	/// The swatch colour of a laser colour setting (0 to LASER_COLOR_COUNT - 1); the beam is drawn
	/// with Laser.GetColor(setting + 1).
	/// </summary>
	public static Color GetLaserColorTexture(int laserColor)
	{
		return Laser.GetColor(laserColor + 1);
	}

	#endregion

	#region Misc

	/// <summary>
	/// Eases from start at t = 0 to end at t = 1 along half a cosine wave.
	/// </summary>
	public static float CosineInterpolate(float start, float end, float t)
	{
		float ft = t * Mathf.Pi;
		float a = (1 - Mathf.Cos(ft)) / 2;
		return start * (1 - a) + end * a;
	}

	/// <summary>
	/// Builds the runtime reaction. The Input arrays list every input with its full amount: the
	/// reacting cell is one unit of the primary input and is matched among the 3x3 cells around
	/// it like the others, and InputCellCount counts every input unit. OutputsAsArray holds one
	/// entry per output cell. Unknown names give id -1.
	/// </summary>
	public static Reaction ToReaction(ReactionType reactionType)
	{
		var inputTypes = new List<short>();
		var inputAmounts = new List<int>();
		int inputCellCount = 0;
		foreach (var kvp in reactionType.Inputs)
		{
			inputCellCount += kvp.Value;
			inputTypes.Add(Materials.ToMaterialTypeId(kvp.Key));
			inputAmounts.Add(kvp.Value);
		}

		var outputsAsArray = new List<short>();
		foreach (var kvp in reactionType.Outputs)
		{
			short outputType = Materials.ToMaterialTypeId(kvp.Key);
			for (int i = 0; i < kvp.Value; i++)
			{
				outputsAsArray.Add(outputType);
			}
		}

		return new Reaction
		{
			Name = reactionType.Name,
			PrimaryInput = reactionType.PrimaryInput,
			InputTypes = inputTypes.ToArray(),
			InputAmounts = inputAmounts.ToArray(),
			InputTypeCount = inputTypes.Count,
			InputCellCount = inputCellCount,
			OutputTypes = reactionType.Outputs.Keys.Select(name => Materials.ToMaterialTypeId(name)).ToArray(),
			OutputAmounts = reactionType.Outputs.Values.ToArray(),
			OutputTypeCount = reactionType.Outputs.Count,
			OutputCellCount = outputsAsArray.Count,
			OutputsAsArray = outputsAsArray.ToArray(),
			CatalystTypes = reactionType.Catalysts.Keys.Select(name => Materials.ToMaterialTypeId(name)).ToArray(),
			CatalystAmounts = reactionType.Catalysts.Values.ToArray(),
			CatalystTypeCount = reactionType.Catalysts.Count,
			CatalystCellCount = reactionType.Catalysts.Values.Sum(),
			Electrolysis = reactionType.Electrolysis,
			Temperature = reactionType.Temperature,
			MaxTemperature = reactionType.MaxTemperature,
			Probability = reactionType.Probability,
			ChangeInTemperature = reactionType.ChangeInTemperature,
		};
	}

	/// <summary>
	/// A failed grab flashes the hotbar only when the inventory was the reason.
	/// </summary>
	public static bool ShouldFlash(this PlayerGrabResultType type)
	{
		return type == PlayerGrabResultType.Failed_InventorySlotFull
			|| type == PlayerGrabResultType.Failed_InventorySlotContainsDifferentMaterial;
	}

	/// <summary>
	/// Discoveries are kept by material name in the world's save data.
	/// </summary>
	public static bool IsDiscoveredInThisWorld(short materialTypeId)
	{
		BaseMaterial material = Materials.TryGetBaseMaterial(materialTypeId);
		return material != null && Game.SaveData_World.DiscoveredMaterials.Contains(material.Name);
	}

	/// <summary>
	/// Human is the player's own ship, repaired once enough elements are restored to launch it; any
	/// other character's ship is repaired when its NPC state says so.
	/// </summary>
	public static bool IsSpaceshipRepaired(CharacterTypeIndex characterTypeIndex)
	{
		if (characterTypeIndex == CharacterTypeIndex.Human)
		{
			return Game.SaveData_World.CanTriggerEnding();
		}

		string npcTypeName = Data.NPCTypes[characterTypeIndex].NPCActorTypeName;
		return Game.SaveData_World.GetNPCState(npcTypeName)?.IsShipRepaired == true;
	}

	#endregion
}
