using Godot;
using Godot.Collections;
using System;

namespace Atomcraft;

/// <summary>
/// A rich text label that shows localized text and shrinks it to fit.
/// </summary>
public partial class LocalizedRichTextLabel : RichTextLabel
{
	/// <summary>
	/// Dictionary of locale codes to desired font sizes. You MUST localize this to avoid errors.
	/// Special case: If pixel fonts are enabled, the font size should be under the key "pixel"
	/// </summary>
	[Export] public Dictionary<string, int> FontSizes { get; set; } = new();

	/// <summary>
	/// The absolute smallest font size that can be used when shrinking to fit.
	/// </summary>
	[Export] public int MinFontSize { get; set; } = 8;

	/// <summary>
	/// Pixel font theme. Must be operated independently from FontSizes.
	/// Do not rely on the game's GlobalTheme for this.
	/// </summary>
	[Export] public Theme PixelFontTheme;

	/// <summary>
	/// The localization key for the text. It must be manually initialized by the parent.
	/// This is because Node._Ready() is not guaranteed to run before the parent's _Ready().
	/// You MUST call Init() in the parents's _Ready() method.
	/// </summary>
	string LocId;

	int CurrentFontSize = 0;

	public LocalizedRichTextLabel Init(string locId = null)
	{
		LocId = locId;
		this.OnLocalizationChanged();

		return this;
	}

	public void OnLocalizationChanged(params string[] replacements)
	{
		if (LocId != "" && LocId != null)
		{
			var defaultText = Tr(LocId);
			for (var i = 0; i < replacements.Length; i++)
			{
				// Placeholders are numbered from %1, so replacements[0] fills %1. With ten or
				// more, %1 is replaced before %10, so %10 becomes the first value followed by "0".
				defaultText = defaultText.Replace($"%{i+1}", replacements[i]);
			}

			this.Text = defaultText;
		}

		// A null Theme falls back to the inherited theme, so turning pixel fonts off restores the
		// normal font.
		this.Theme = Game.DeviceSettings.PixelFonts ? PixelFontTheme : null;
		UpdateFontSize();
		// Deferred so Size and the new font are current when fitting runs, rather than the values
		// from before this frame's changes.
		this.CallDeferred(MethodName.ShrinkToFit);
	}

	private void UpdateFontSize()
	{
		if (Game.DeviceSettings.PixelFonts && FontSizes.ContainsKey("pixel"))
		{
			CurrentFontSize = FontSizes["pixel"];
			AddThemeFontSizeOverride("font_size", CurrentFontSize);
			return;
		}

		var locale = TranslationServer.GetLocale();
		// en_US and any locale without an entry share the "en" size, so the "en" key acts as the
		// default.
		if (locale == "en_US" || !FontSizes.ContainsKey(locale))
		{
			locale = "en";
		}

		if (FontSizes.ContainsKey(locale))
		{
			CurrentFontSize = FontSizes[locale];
			AddThemeFontSizeOverride("font_size", CurrentFontSize);
		}
		else
		{
			Godot.GD.Print("LocalizedLabel: No font size specified for locale '" + locale + "' in FontSizes dictionary.");
		}
	}

	/// <summary>
	/// Shinks the localized text to fit inside the control's boundaries, allowing for larger localized fonts
	/// The largest font size that fits is used, but never below MinFontSize
	/// </summary>
	void ShrinkToFit()
	{
		var font = GetThemeFont("font") ?? ThemeDB.FallbackFont;
		var size = Size;

		if (font == null || size.X <= 0)
		{
			return;
		}

		int fontSize = CurrentFontSize;
		// Steps down one point at a time from CurrentFontSize. If nothing fits, the loop stops at
		// MinFontSize and that size is used even though the text overflows. For example, with a
		// start of 24 and a minimum of 8, at most 16 sizes are measured.
		for (; fontSize > MinFontSize; fontSize--)
		{
			// Measures at the label's width with wrapping, so only the height decides whether the
			// text fits.
			Vector2 textSize = font.GetMultilineStringSize(Text, HorizontalAlignment.Left, size.X, fontSize);
			if (textSize.Y <= size.Y)
			{
				break;
			}
		}

		AddThemeFontSizeOverride("font_size", fontSize);
	}
}
