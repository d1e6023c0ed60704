/*
 * A TextEdit that accepts only digits: key events are filtered in _GuiInput, and pasted clipboard
 * text is stripped to digits before insertion at the caret. Focus signals keep a static record of
 * which instance is focused, so other code can check it through CurrentlyFocused and IsAnyFocused.
 * Init stores a translation key, and OnLocalizationChanged turns it into placeholder text and
 * picks the theme and font size from the pixel-font setting and the current locale.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Atomcraft;

public partial class LocalizedNumberEntry : TextEdit
{
	[Export] public Godot.Collections.Dictionary<string, int> FontSizes { get; set; } = new();
	[Export] public int MinFontSize { get; set; } = 8;
	[Export] public Theme PixelFontTheme;

	private string LocId;
	private int CurrentFontSize;

	// Define allowed characters for number entry
	private readonly HashSet<char> _allowedChars = new HashSet<char>("0123456789");

	/// <summary>
	/// Shared by every instance. IsInstanceValid makes a freed node count as not focused.
	/// </summary>
	public static LocalizedNumberEntry CurrentlyFocused { get; private set; }
	public static bool IsAnyFocused => GodotObject.IsInstanceValid(CurrentlyFocused);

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
		// Only the holder clears it, so a late exit from an older entry can't wipe a newer entry's
		// focus.
		if (CurrentlyFocused == this) {
			CurrentlyFocused = null;
		}
	}

	/// <summary>
	/// The checks run in order: paste, then Enter, then navigation keys pass straight through, then
	/// character filtering. For example, "a" (Unicode 97) is consumed, while "7" reaches the
	/// TextEdit.
	/// </summary>
	public override void _GuiInput(InputEvent @event)
	{
		// Handle paste separately
		if (@event.IsActionPressed("ui_paste"))
		{
			AcceptEvent();
			GetViewport().SetInputAsHandled();
			
			// Get clipboard text and sanitize it
			string clipboardText = DisplayServer.ClipboardGet();
			string sanitized = SanitizeDigitsOnly(clipboardText);
			
			if (!string.IsNullOrEmpty(sanitized))
			{
				InsertTextAtCaret(sanitized);
			}
			return;
		}

		// Block problematic keys that TextEdit handles internally
		if (@event is InputEventKey keyEvent)
		{
			// Explicitly block Enter keys
			if (keyEvent.Keycode == Key.Enter || keyEvent.Keycode == Key.KpEnter)
			{
				AcceptEvent();
				GetViewport().SetInputAsHandled();
				return;
			}
			
			// Allow specific navigation keys
			if (IsControlKey(keyEvent.Keycode))
			{
				base._GuiInput(@event);
				return;
			}
			
			// Block any character input that isn't a digit
			if (keyEvent.Unicode != 0 && !Char.IsDigit((char)keyEvent.Unicode))
			{
				AcceptEvent();
				GetViewport().SetInputAsHandled();
				return;
			}
			
			// Only allow specific characters
			if (keyEvent.Unicode > 0)
			{
				char inputChar = (char)keyEvent.Unicode;
				if (!_allowedChars.Contains(inputChar))
				{
					AcceptEvent();
					return;
				}
			}
		}

		// Let TextEdit handle other events (navigation, editing, etc.)
		base._GuiInput(@event);
	}
	
	private bool IsControlKey(Key keycode)
	{
		// Allow essential editing and navigation keys
		return keycode == Key.Left || 
			   keycode == Key.Right ||
			   keycode == Key.Up ||
			   keycode == Key.Down ||
			   keycode == Key.Backspace ||
			   keycode == Key.Delete ||
			   keycode == Key.Home ||
			   keycode == Key.End ||
			   keycode == Key.Tab ||
			   Input.IsKeyPressed(Key.Ctrl) ||  // Allow Ctrl combinations
			   (Input.IsKeyPressed(Key.Shift) && keycode >= Key.Special);   // Allow Shift combinations
	}
	
	/// <summary>
	/// Example: "1,234 kg" becomes "1234".
	/// </summary>
	private string SanitizeDigitsOnly(string input)
	{
		// Remove all non-digit characters
		return Regex.Replace(input, @"[^\d]", "");
	}

	/// <summary>
	/// Returns this, so creation can be chained.
	/// </summary>
	public LocalizedNumberEntry Init(string locId)
	{
		LocId = locId;
		OnLocalizationChanged();
		return this;
	}

	/// <summary>
	/// Replacements fill %1, %2 and so on in order. For example, "Max %1" with "99" gives "Max 99".
	/// </summary>
	public void OnLocalizationChanged(params string[] replacements)
	{
		if (!string.IsNullOrEmpty(LocId))
		{
			string baseText = Tr(LocId);
			for (int i = 0; i < replacements.Length; i++)
			{
				baseText = baseText.Replace($"%{i + 1}", replacements[i]);
			}
			PlaceholderText = baseText;
		}

		Theme = Game.DeviceSettings.PixelFonts ? PixelFontTheme : null;

		UpdateFontSize();
	}

	/// <summary>
	/// The "pixel" size wins when pixel fonts are on. Otherwise, en_US and any locale without an
	/// entry fall back to "en". If "en" is missing too, the size is left as it was.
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
