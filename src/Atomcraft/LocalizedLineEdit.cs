/*
 * A line edit whose placeholder comes from a translation key with numbered substitutions, and
 * whose theme and font size follow the pixel-font setting and the locale. A static property shared
 * by all instances records which one holds keyboard focus. Focus tracking depends on the handlers
 * that _Ready subscribes. Typed characters found in a fixed blocklist are consumed before the base
 * LineEdit can insert them.
 */
using System;
using System.Collections.Generic;
using Godot;
using Godot.Collections;

namespace Atomcraft;

public partial class LocalizedLineEdit : global::Godot.LineEdit
{

    [Export] public Godot.Collections.Dictionary<string, int> FontSizes { get; set; } = new Godot.Collections.Dictionary<string, int>();

    [Export] public int MinFontSize { get; set; } = 8;

    [Export] public Theme PixelFontTheme;

    // Localization ID for this line edit's placeholder
    private string LocId;

    private int CurrentFontSize;

    /// <summary>
    /// Set when an instance gains focus and cleared only by that same instance, so the order of
    /// focus events never clears a newer owner.
    /// </summary>
    public static LocalizedLineEdit CurrentlyFocused { get; private set; }
    /// <summary>
    /// False when nothing is focused or the focused node has been freed.
    /// </summary>
    public static bool IsAnyFocused => GodotObject.IsInstanceValid(CurrentlyFocused);
    private readonly HashSet<char> _allowedChars = new HashSet<char>(
        "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789 _-"
    );
    private readonly HashSet<char> _disallowedChars = new HashSet<char>(
        "<>:\"/\\|?*'`$%&;()[]{}#~!^"
    );
    public override void _Ready()
    {
        FocusEntered += OnFocusEntered;
        FocusExited += OnFocusExited;
    }
    
    private void OnFocusEntered()
    {
        CurrentlyFocused = this;
    }
    
    private void OnFocusExited()
    {
        if (CurrentlyFocused == this)
        {
            CurrentlyFocused = null;
        }
    }

    public override void _GuiInput(InputEvent @event)
    {
        if (@event is InputEventKey keyEvent)
        {
            // Keys that produce no character, such as arrows and modifiers, have Unicode 0 and
            // pass straight to the base class.
            if (keyEvent.Unicode > 0)
            {
                char c = (char)keyEvent.Unicode;
                if (_disallowedChars.Contains(c))
                {
                    // Marking the event handled keeps the blocked character out of the text.
                    AcceptEvent();
                    return;
                }
            }
        }
        
        base._GuiInput(@event);
    }
    
    public LocalizedLineEdit Init(string locId = null)
    {
        LocId = locId;

        OnLocalizationChanged();

        return this;
    }

    public void OnLocalizationChanged(params string[] replacements)
    {
        if (LocId is not "" and not null)
        {
            string prospectiveTranslation = Tr(LocId);
            for (int i = 0; i < replacements.Length; i++)
            {
                prospectiveTranslation = prospectiveTranslation.Replace($"%{i + 1}", replacements[i]);
            }

            // Only the placeholder is translated; text the user has typed is left unchanged.
            PlaceholderText = prospectiveTranslation;
        }

        Theme = Game.DeviceSettings.PixelFonts ? PixelFontTheme : null;
        UpdateFontSize();
    }

    private void UpdateFontSize()
    {
        if (Game.DeviceSettings.PixelFonts && FontSizes.ContainsKey("pixel"))
        {
            CurrentFontSize = FontSizes["pixel"];
            AddThemeFontSizeOverride("font_size", CurrentFontSize);
            return;
        }

        string locale = TranslationServer.GetLocale();
        // "en_US", and any locale without its own entry, fall back to "en".
        if (locale == "en_US" || !FontSizes.ContainsKey(locale))
            locale = "en";
        if (FontSizes.ContainsKey(locale))
        {
            CurrentFontSize = FontSizes[locale];
            AddThemeFontSizeOverride("font_size", CurrentFontSize);
        }
        else
        {
            // Reached only when "en" is missing too. The previous font size then stays in effect.
            GD.Print($"LocalizedLabel: No font size specified for locale '{locale}' in FontSizes dictionary.");
        }
    }
}
