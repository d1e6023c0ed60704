/*
 * An OptionButton that applies the same translation, pixel-font theme and per-locale font-size
 * rules as the number entry. Init runs one refresh and returns the button for chaining. The
 * button's text is replaced only when LocId holds a key.
 */
using System;
using Godot;

namespace Atomcraft;

public partial class LocalizedOptionButton : OptionButton
{
	[Export] public Godot.Collections.Dictionary<string, int> FontSizes { get; set; } = new();
	[Export] public int MinFontSize { get; set; } = 8;
	[Export] public Theme PixelFontTheme;

	private string LocId;
	private int CurrentFontSize;

	public LocalizedOptionButton Init()
	{
		OnLocalizationChanged();
		return this;
	}

	public void OnLocalizationChanged(params string[] replacements)
	{
		if (!string.IsNullOrEmpty(LocId))
		{
			string baseText = Tr(LocId);
			for (int i = 0; i < replacements.Length; i++)
			{
				baseText = baseText.Replace($"%{i + 1}", replacements[i]);
			}
			Text = baseText;
		}

		Theme = Game.DeviceSettings.PixelFonts ? PixelFontTheme : null;

		UpdateFontSize();
	}

	/// <summary>
	/// Lookup order is "pixel" when pixel fonts are on, then the locale, then "en" for en_US or
	/// unknown locales. With no match, a message is printed.
	/// </summary>
	private void UpdateFontSize()
	{
		if (Game.DeviceSettings.PixelFonts)
		{
			if (FontSizes.ContainsKey("pixel"))
			{
				CurrentFontSize = FontSizes["pixel"];
				AddThemeFontSizeOverride("font_size", CurrentFontSize);
				return;
			}
		}

		string locale = TranslationServer.GetLocale();
		
		if (locale == "en_US" || !FontSizes.ContainsKey(locale))
			locale = "en"; // Default to English
			
		if (FontSizes.ContainsKey(locale))
		{
			CurrentFontSize = FontSizes[locale];
			AddThemeFontSizeOverride("font_size", CurrentFontSize);
			return;
		}
		
		GD.Print($"LocalizedLabel: No font size specified for locale '{locale}' in FontSizes dictionary.");
	}
}
