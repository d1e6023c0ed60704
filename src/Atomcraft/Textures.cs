using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public static class Textures
{
	public static Texture2D UIStatusCheckmarkTexture;

	public static Texture2D UIStatusXTexture;

	public static Texture2D UIStatusExclamationMarkTexture;

	public static Texture2D UISearchByNameTexture;

	public static Texture2D UISearchByFormulaTexture;

	public static Texture2D UISearchByNameAndFormulaTexture;

	/// <summary>
	/// Starts empty, so GetPeriodicTableDiscoveredBorder throws an ArgumentOutOfRangeException
	/// until Init replaces this list.
	/// </summary>
	private static List<Texture2D> PeriodicTableDiscoveredBorderTextures = new List<Texture2D>();

	private static List<Texture2D> PeriodicTableBGCompletelyFilledTextures = new List<Texture2D>();

	public static Texture2D ToolSlot;

	public static Texture2D ToolSlotHighlighted;

	public static Texture2D ToolSlotHovered;

	public static Texture2D HeldStateOn;

	public static Texture2D HeldStateOff;

	public static Texture2D LockStateOn;

	public static Texture2D LockStateOff;

	public static Texture2D TextureEyeOff;

	public static Texture2D TextureEyeOn;

	public static Texture2D HammerStyleSolid;

	public static Texture2D HammerStyleDotted;

	public static Texture2D HammerShapeLine;

	public static Texture2D HammerShapeSquare;

	public static Texture2D HammerShapeCircleFilled;

	public static Texture2D HammerShapeCircleUnfilled;

	public static Texture2D HammerFilled;

	public static Texture2D HammerUnfilled;

	/// <summary>
	/// Loads every texture in one pass. Call it once before any UI reads these fields, because the
	/// fields stay null until then.
	/// </summary>
	public static void Init()
	{
		UIStatusCheckmarkTexture = GD.Load<Texture2D>("res://Art/UI/ui_status_checkmark.png");
		UIStatusXTexture = GD.Load<Texture2D>("res://Art/UI/ui_status_x.png");
		UIStatusExclamationMarkTexture = GD.Load<Texture2D>("res://Art/UI/ui_status_exclamation_mark.png");
		UISearchByNameTexture = GD.Load<Texture2D>("res://Art/UI/ui_search_by_name.png");
		UISearchByFormulaTexture = GD.Load<Texture2D>("res://Art/UI/ui_search_by_formula.png");
		UISearchByNameAndFormulaTexture = GD.Load<Texture2D>("res://Art/UI/ui_dotdotdot.png");
		// The position of each entry is the lookup key, because GetPeriodicTableDiscoveredBorder
		// indexes this list with (int)series. The series whose int value is 0 gets the red border,
		// and the one whose value is 9 gets the white border. Reordering these lines, or adding a
		// series without adding a texture, changes or breaks the mapping.
		PeriodicTableDiscoveredBorderTextures = new List<Texture2D>
		{
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_red.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_orange.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_yellow.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_teal.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_green.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_blue.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_purple.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_tan.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_pink.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_border_discovered_white.png")
		};
		// Kept in the same colour order as the border list above, so one int index selects a
		// matching border and fill pair for the same series.
		PeriodicTableBGCompletelyFilledTextures = new List<Texture2D>
		{
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_red.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_orange.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_yellow.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_teal.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_green.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_blue.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_purple.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_tan.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_pink.png"),
			GD.Load<Texture2D>("res://Art/PeriodicTable/element_filled_white.png")
		};
		ToolSlot = GD.Load<Texture2D>("res://Art/tool_slot.png");
		ToolSlotHighlighted = GD.Load<Texture2D>("res://Art/tool_slot_highlight.png");
		ToolSlotHovered = GD.Load<Texture2D>("res://Art/tool_slot_active.png");
		LockStateOn = GD.Load<Texture2D>("res://Art/UI/ui_slot_lock.png");
		LockStateOff = GD.Load<Texture2D>("res://Art/UI/ui_slot_unlock.png");
		TextureEyeOff = GD.Load<Texture2D>("res://Art/icon_eye_off.png");
		TextureEyeOn = GD.Load<Texture2D>("res://Art/icon_eye_on.png");
		HeldStateOn = GD.Load<Texture2D>("res://Art/spaceship_inventory_status_held.png");
		HeldStateOff = GD.Load<Texture2D>("res://Art/spaceship_inventory_status_not_held.png");
		HammerStyleSolid = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_solid.png");
		HammerStyleDotted = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_dotted.png");
		HammerShapeLine = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_line.png");
		HammerShapeSquare = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_rectangle.png");
		HammerShapeCircleFilled = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_circle_filled.png");
		HammerShapeCircleUnfilled = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_circle.png");
		HammerFilled = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_filled.png");
		HammerUnfilled = GD.Load<Texture2D>("res://Art/ui_build_tool_setting_rectangle.png");
	}

	/// <summary>
	/// Extension method that returns the border texture whose list position equals the series' int
	/// value. A value outside 0 to 9 throws, instead of falling back to a default the way the
	/// colour helpers do.
	/// </summary>
	public static Texture2D GetPeriodicTableDiscoveredBorder(this PeriodicTableSeries series)
	{
		return PeriodicTableDiscoveredBorderTextures[(int)series];
	}

	/// <summary>
	/// Same index rule as the border lookup, applied to the filled-background list.
	/// </summary>
	public static Texture2D GetPeriodicTableBGCompletelyFilled(this PeriodicTableSeries series)
	{
		return PeriodicTableBGCompletelyFilledTextures[(int)series];
	}

	/// <summary>
	/// Each colour is the fill colour from GetPeriodicTableFillColor multiplied by 0.5. Godot's
	/// Color-by-float operator scales all four channels, alpha included. For TransitionMetals,
	/// (0.8, 0.5, 0.5, 1) becomes (0.4, 0.25, 0.25, 0.5), a darker and half-transparent tint. Any
	/// value not listed falls through to opaque magenta.
	/// </summary>
	public static Color GetPeriodicTableBackgroundColor(this PeriodicTableSeries series)
	{
		return series switch
		{
			PeriodicTableSeries.TransitionMetals => new Color(0.8f, 0.5f, 0.5f, 1f) * 0.5f, 
			PeriodicTableSeries.AlkaliMetals => new Color(0.8f, 0.6f, 0.5f, 1f) * 0.5f, 
			PeriodicTableSeries.AlkalineEarthMetals => new Color(0.8f, 0.8f, 0.5f, 1f) * 0.5f, 
			PeriodicTableSeries.Metalloids => new Color(0.5f, 0.8f, 0.8f, 1f) * 0.5f, 
			PeriodicTableSeries.ReactiveNonmetals => new Color(0.5f, 0.8f, 0.5f, 1f) * 0.5f, 
			PeriodicTableSeries.PostTransitionMetals => new Color(0.5f, 0.5f, 0.8f, 1f) * 0.5f, 
			PeriodicTableSeries.NobleGases => new Color(0.8f, 0.5f, 0.8f, 1f) * 0.5f, 
			PeriodicTableSeries.Lanthanides => new Color(0.8f, 0.7f, 0.5f, 1f) * 0.5f, 
			PeriodicTableSeries.Actinides => new Color(1f, 0.5f, 1f, 1f) * 0.5f, 
			PeriodicTableSeries.Unknown => new Color(1f, 1f, 1f, 1f) * 0.5f, 
			_ => Colors.Magenta, 
		};
	}

	/// <summary>
	/// Full-strength colours for each series, with magenta for any value not listed.
	/// </summary>
	public static Color GetPeriodicTableFillColor(this PeriodicTableSeries series)
	{
		return series switch
		{
			PeriodicTableSeries.TransitionMetals => new Color(0.8f, 0.5f, 0.5f, 1f), 
			PeriodicTableSeries.AlkaliMetals => new Color(0.8f, 0.6f, 0.5f, 1f), 
			PeriodicTableSeries.AlkalineEarthMetals => new Color(0.8f, 0.8f, 0.5f, 1f), 
			PeriodicTableSeries.Metalloids => new Color(0.5f, 0.8f, 0.8f, 1f), 
			PeriodicTableSeries.ReactiveNonmetals => new Color(0.5f, 0.8f, 0.5f, 1f), 
			PeriodicTableSeries.PostTransitionMetals => new Color(0.5f, 0.5f, 0.8f, 1f), 
			PeriodicTableSeries.NobleGases => new Color(0.8f, 0.5f, 0.8f, 1f), 
			PeriodicTableSeries.Lanthanides => new Color(0.8f, 0.7f, 0.5f, 1f), 
			PeriodicTableSeries.Actinides => new Color(1f, 0.5f, 1f, 1f), 
			PeriodicTableSeries.Unknown => new Color(1f, 1f, 1f, 1f), 
			_ => Colors.Magenta, 
		};
	}
}
