using Godot;
using Godot.Collections;
using System;

namespace Atomcraft;

/// <summary>
/// A localized text crawl, character by character.
/// </summary>
public partial class LocalizedTextCrawl : Label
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

	int CurrentFontSize = 0;
	string CrawlText;
	int CrawlTextIndex;
	/// <summary>
	/// The first character is timed by the speed passed to StartReadingInCrawlText, which
	/// overwrites this starting value.
	/// </summary>
	float CrawlTextCharacterTimeRemaining = 0.05f;
	float CrawlTextSpeed;
	bool AllowSkip;

	/// <summary>
	/// A checker to check if text crawling has finished
	/// </summary>
	public bool IsTextFinished { get; private set; }

	AudioStreamPlayer2D ReadOutLineAudioPlayer;

	/// <summary>
	/// Event Handler that is invoked when onScreenText stops crawling
	/// </summary>
	Action OnFinished;

	public LocalizedTextCrawl Init()
	{
		// Requires a child node named ReadOutLineAudioPlayer, and GetNode fails if it is absent.
		ReadOutLineAudioPlayer = GetNode<AudioStreamPlayer2D>("ReadOutLineAudioPlayer");
		ResetAudioPlayer();

		return this;
	}

	public void OnLocalizationChanged(params string[] replacements)
	{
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

		var locale = TranslationServer.GetLocale();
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
	/// Starts crawling in characters one at a time at a speed of speed.
	/// </summary>
	/// <param name="text"> The text that will be read in. Use tr(Id) to get the localized text </param>
	/// <param name="speed"> The speed that each character is read </param>
	public void StartReadingInCrawlText(string text, float speed, Action onFinished, bool allowSkip)
	{
		CrawlText = text;
		Text = "";
		IsTextFinished = false;
		CrawlTextIndex = 0;
		CrawlTextCharacterTimeRemaining = speed;
		CrawlTextSpeed = speed;
		OnFinished = onFinished;
		AllowSkip = allowSkip;

		ResetAudioPlayer();
		// The returned player replaces the one stopped above, so only one read-out sound plays per
		// crawl.
		ReadOutLineAudioPlayer = Audio.Play(AudioCueTypes.READ_OUT_LINE);
	}

	void ResetAudioPlayer()
	{
		if (ReadOutLineAudioPlayer != null)
		{
			ReadOutLineAudioPlayer.Stop();
			ReadOutLineAudioPlayer = null;
		}
	}

	public void Process(float delta)
	{
		// Nothing happens until StartReadingInCrawlText has supplied text.
		if (CrawlText == null)
		{
			return;
		}

		// A skip shows the full text at once and also fires OnFinished.
		if (AllowSkip && Input.IsActionJustPressed("UI_ACCEPT"))
		{
			EndTextCrawl();
			return;
		}

		if (!IsTextFinished)
		{
			CrawlTextCharacterTimeRemaining = CrawlTextCharacterTimeRemaining - delta;
			if (CrawlTextCharacterTimeRemaining <= 0)
			{
				// At most one character is added per call, so a frame longer than the speed does
				// not catch up on missed characters.
				CrawlTextCharacterTimeRemaining = CrawlTextSpeed;
				ReadNextCharacter();
			}
		}
	}

	/// <summary>
	/// Immediately ends text crawling by filling all text
	/// </summary>
	public void EndTextCrawl()
	{
		// The guard makes OnFinished fire only once per crawl, whether the crawl ends by skipping
		// or by running out of text.
		if (!IsTextFinished)
		{
			Text = CrawlText;
			IsTextFinished = true;
			ResetAudioPlayer();
			OnFinished?.Invoke();
		}
	}

	/// <summary>
	/// Reads the next character in crawlText and adds it to the components existing text.
	/// </summary>
	private void ReadNextCharacter()
	{
		if (CrawlTextIndex < CrawlText.Length)
		{
			Text += CrawlText[CrawlTextIndex];
			CrawlTextIndex++;
		}
		else
		{
			// Finishing is detected one tick after the last character appears, so OnFinished comes
			// one interval after the text is complete.
			EndTextCrawl();
		}
	}
}
