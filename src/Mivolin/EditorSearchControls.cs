/*
 * Holds the palette's filter state in static fields, which are four category toggles and a search
 * box set up by Init and read through static members by other editor code. GetSearchTerms copies
 * their current values into an EditorSearchTerms object, and typing in the box makes the palette
 * refresh. Init must run before LineEditFocused or GetSearchTerms, since both read the fields it
 * sets.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class EditorSearchControls : Control {
	private static List<EditorMaterialCategoryToggle> CategoryToggles;
	private static LineEdit SearchLineEdit;

	public static bool LineEditFocused {
		get { return SearchLineEdit.HasFocus(); }
	}

	public EditorSearchControls Init() {
		// {0} takes the category name, so "solid" gives editor_button_solid_on.png and
		// editor_button_solid_off.png.
		const string toggleOnPath = "res://Art/UI/editor_button_{0}_on.png";
		const string toggleOffPath = "res://Art/UI/editor_button_{0}_off.png";

		// List order matters, because GetSearchTerms reads the toggles by index as solid, liquid,
		// gas and static.
		CategoryToggles = new() {
			GetNode<EditorMaterialCategoryToggle>("ButtonSolid")
				.Init(
					ResourceLoader.Load<Texture2D>(string.Format(toggleOnPath, "solid")),
					ResourceLoader.Load<Texture2D>(string.Format(toggleOffPath, "solid"))),
			GetNode<EditorMaterialCategoryToggle>("ButtonLiquid")
				.Init(
					ResourceLoader.Load<Texture2D>(string.Format(toggleOnPath, "liquid")),
					ResourceLoader.Load<Texture2D>(string.Format(toggleOffPath, "liquid"))),
			GetNode<EditorMaterialCategoryToggle>("ButtonGas")
				.Init(
					ResourceLoader.Load<Texture2D>(string.Format(toggleOnPath, "gas")),
					ResourceLoader.Load<Texture2D>(string.Format(toggleOffPath, "gas"))),
			GetNode<EditorMaterialCategoryToggle>("ButtonStatic")
				.Init(
					ResourceLoader.Load<Texture2D>(string.Format(toggleOnPath, "static")),
					ResourceLoader.Load<Texture2D>(string.Format(toggleOffPath, "static"))),
		};

		SearchLineEdit = GetNode<LineEdit>("SearchLineEdit");
		SearchLineEdit.TextChanged += OnSearchTextChanged;
		return this;
	}

	public static EditorSearchTerms GetSearchTerms() {
		return new EditorSearchTerms {
			Solids = CategoryToggles[0].IsEnabled,
			Liquids = CategoryToggles[1].IsEnabled,
			Gases = CategoryToggles[2].IsEnabled,
			Static = CategoryToggles[3].IsEnabled,
			SearchText = SearchLineEdit.Text,
		};
	}

	private void OnSearchTextChanged(string newText) {
		// newText is unused, since GetSearchTerms reads the box's Text directly.
		EditorMaterialPalette.RefreshMaterials();
	}
}

/// <summary>
/// A snapshot of the filters, which later toggling or typing doesn't change.
/// </summary>
public class EditorSearchTerms {
	public bool Solids;
	public bool Liquids;
	public bool Gases;
	public bool Static;
	public string SearchText;
}
