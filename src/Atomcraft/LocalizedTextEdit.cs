using Godot;
using System.Collections.Generic;

namespace Atomcraft;

/// <summary>
/// Add this script to any TextEdit to make it provide the proper localized placeholder text and make it update visually with pixel font settings.
/// </summary>
public partial class LocalizedTextEdit : TextEdit {
	/// <summary>
	/// Keys are locale codes such as "en", plus the special key "pixel", which takes priority
	/// whenever pixel fonts are enabled.
	/// </summary>
	[Export] public Godot.Collections.Dictionary<string, int> FontSizes { get; set; } = new();
	[Export] public int MinFontSize { get; set; } = 8;
	[Export] public Theme PixelFontTheme;
	
	// Empty string means no localization
	private string LocId;
	private int CurrentFontSize;

	private readonly HashSet<char> _allowedChars = new (
		"abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 _-"
	);

	/// <summary>
	/// Characters in this set are swallowed at key input and never reach the base TextEdit.
	/// </summary>
	private readonly HashSet<char> _disallowedChars = new (
	"<>:\"/\\|?*'`$%&;()[]{}#~!^"
	);

	public static LocalizedTextEdit CurrentlyFocused { get; private set; }
	/// <summary>
	/// IsInstanceValid also returns false for null, so this covers both "nothing focused" and
	/// "focused node was freed".
	/// </summary>
	public static bool IsAnyFocused => GodotObject.IsInstanceValid(CurrentlyFocused);

	public override void _Ready() {
		FocusEntered += OnFocusEntered;
		FocusExited  += OnFocusExited;
	}

	private void OnFocusEntered() {
		CurrentlyFocused = this;
	}

	private void OnFocusExited() {
		// Clear only if this box still owns the static, so a box that has already taken focus is
		// not overwritten.
		if (CurrentlyFocused == this) {
			CurrentlyFocused = null;
		}
	}

	public override void _GuiInput(InputEvent @event) {
		// Keys with Unicode 0 (non-printing keys) pass through unfiltered.
		if (@event is InputEventKey key && key.Unicode > 0) {
			char typedChar = (char)key.Unicode;

			if (_disallowedChars.Contains(typedChar)) {
				// Marks the event handled so the base class never inserts the character.
				AcceptEvent();
				return;
			}
		}

		base._GuiInput(@event);
	}

	public LocalizedTextEdit Init(string locId = null) {
		LocId = locId;
		OnLocalizationChanged();
		return this;
	}

	/// <summary>
	/// "%1" is replaced by replacements[0], "%2" by replacements[1], and so on. The placeholder is
	/// left untouched when LocId is null or empty.
	/// </summary>
	public void OnLocalizationChanged(params string[] replacements) {
		if (LocId != "" && LocId != null) {

			string localizedText = Tr(LocId);

			for (int i = 0; i < replacements.Length; i++) {
				localizedText = localizedText.Replace("%" + (i + 1), replacements[i]);
			}

			PlaceholderText = localizedText;
		}

		// Clears the theme when pixel fonts are off, so the default theme applies again.
		Theme = Game.DeviceSettings.PixelFonts ? PixelFontTheme : null;
		UpdateFontSize();
	}

	private void UpdateFontSize() {
		if (Game.DeviceSettings.PixelFonts && FontSizes.ContainsKey("pixel")) {
			CurrentFontSize = FontSizes["pixel"];
			AddThemeFontSizeOverride("font_size", CurrentFontSize);
			return;
		}

		var locale = TranslationServer.GetLocale();

		// An unlisted locale, for example "fr" with no "fr" key, falls back to the "en" entry.
		if (locale == "en_US" || !FontSizes.ContainsKey(locale)) {
			locale = "en"; // Fallback to English if the locale is not found or is en_US (which is not specified in the FontSizes dictionary)
		}

		if (FontSizes.ContainsKey(locale)) {
			CurrentFontSize = FontSizes[locale];
			AddThemeFontSizeOverride("font_size", CurrentFontSize);
			return;
		}

		// With no usable key, the font size is left as it was and CurrentFontSize keeps its
		// previous value.
		GD.Print("LocalizedLabel: No font size specified for locale '" + locale + "' in FontSizes dictionary.");
	}
}
