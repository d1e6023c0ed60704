/*
 * Sets a label's text from a translation key, filling numbered placeholders, then picks a theme
 * and font size from the pixel-font setting and the current locale. Init stores the key and
 * applies it at once. OnLocalizationChanged can be called again to refresh the text, theme and
 * size. UpdateFontSize records the chosen size in CurrentFontSize, which is the size that
 * ShrinkToFit starts from.
 */
using Godot;
using Godot.Collections;

namespace Atomcraft;

public partial class LocalizedLabel : global::Godot.Label
{

    [Export] public Dictionary<string, int> FontSizes { get; set; } = new Godot.Collections.Dictionary<string, int>();

    [Export] public int MinFontSize { get; set; } = 8;

    [Export] public Theme PixelFontTheme;


	// Localization ID for this label
	private string LocId;

    private int CurrentFontSize;

    public LocalizedLabel Init(string locId = null)
	{
		LocId = locId;

        OnLocalizationChanged();

        return this;
	}

    public void OnLocalizationChanged(params string[] replacements)
	{
        // An empty or null key leaves Text as it is, but the theme and font size are still
        // refreshed.
        if (LocId is not "" and not null)
        {
            string prospectiveTranslation = Tr(LocId);
            for (int i = 0; i < replacements.Length; i++)
            {
                // Placeholders are one-based. For example, with replacements {"Ana", "3"}, "%1"
                // becomes Ana and "%2" becomes 3.
                prospectiveTranslation = prospectiveTranslation.Replace($"%{i + 1}", replacements[i]);
            }
            Text = prospectiveTranslation;
        }
		Theme = Game.DeviceSettings.PixelFonts ? PixelFontTheme : Prefabs.DefaultTheme;
        UpdateFontSize();
    }

    private void UpdateFontSize()
    {
        // When pixel fonts are on, a "pixel" entry takes priority over any locale entry.
        if (Game.DeviceSettings.PixelFonts && FontSizes.ContainsKey("pixel"))
        {
            CurrentFontSize = FontSizes["pixel"];
            AddThemeFontSizeOverride("font_size", CurrentFontSize);
            return;
        }
        string locale = TranslationServer.GetLocale();
        // "en_US", and any locale with no entry of its own, fall back to "en". If "en" is missing
        // too, no override is added and CurrentFontSize keeps its previous value.
        if (locale == "en_US" || !FontSizes.ContainsKey(locale))
            locale = "en";
        if (FontSizes.ContainsKey(locale))
        {
            CurrentFontSize = FontSizes[locale];
            AddThemeFontSizeOverride("font_size", CurrentFontSize);
        }
    }

    private void ShrinkToFit()
    {
        Font font = GetThemeFont("font") ?? ThemeDB.FallbackFont;
        if (font == null || Size.X <= 0)
            return;
        
        int size = CurrentFontSize;
        // Steps down one point at a time until the wrapped text fits the label's height. For
        // example, starting at 16 and fitting first at 13 gives 13. If nothing fits, the loop
        // stops at MinFontSize.
        for (; size > MinFontSize; size--)
        {
            var m_Size = font.GetMultilineStringSize(
                text: Text,
                alignment: HorizontalAlignment.Left,
                width: Size.X,
                fontSize: size
            );
            if (m_Size.Y <= Size.Y)
            {
                break;
            }
        }
        AddThemeFontSizeOverride("font_size", size);
    }
}
