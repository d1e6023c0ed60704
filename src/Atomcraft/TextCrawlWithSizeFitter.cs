/*
 * Types out a string character by character in a label, after picking a font size from an exported
 * per-locale table. StartReadingInCrawlText resets the crawl state and starts a read-out audio
 * cue. An outside caller then feeds frame time to Process, which adds one character per elapsed
 * interval. At the end, EndTextCrawl shows the full text, stops the audio and invokes the callback
 * once. When skipping is allowed, UI_ACCEPT jumps straight to that end.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class TextCrawlWithSizeFitter : Godot.Label
{
	/// <summary>
	/// Keys must match the string returned by TranslationServer.GetLocale() exactly.
	/// </summary>
	[Export] public Godot.Collections.Dictionary<string, int> FontSizes { get; set; } = new Godot.Collections.Dictionary<string, int>();

	private string CrawlText;
	private int CrawlTextIndex;
	private float CrawlTextCharacterTimeRemaining = 0.05f;
	private float CrawlTextSpeed;
	private bool AllowSkip;
	private AudioStreamPlayer2D ReadOutLineAudioPlayer;

	public bool IsTextFinished { get; private set; }
	private Action OnFinished;

	public TextCrawlWithSizeFitter Init()
	{
		ReadOutLineAudioPlayer = GetNode<AudioStreamPlayer2D>("ReadOutLineAudioPlayer");

		ResetAudioPlayer();
		UpdateFontSize();
		return this;
	}

	public void UpdateFontSize()
	{
		string locale = TranslationServer.GetLocale();
		if (FontSizes.ContainsKey(locale))
		{
			// With no matching key, any earlier override stays in place instead of reverting.
			AddThemeFontSizeOverride("font_size", FontSizes[locale]);
		}
	}

	public void StartReadingInCrawlText(string text, float speed = 0.04f, Action onFinished = null, bool allowSkip = true)
	{
		// Checking again here picks up a locale change made since Init.
		UpdateFontSize();

		CrawlText = text;
		Text = "";
		IsTextFinished = false;
		CrawlTextIndex = 0;
		CrawlTextCharacterTimeRemaining = speed;
		CrawlTextSpeed = speed;
		OnFinished = onFinished;
		AllowSkip = allowSkip;

		ResetAudioPlayer();
		ReadOutLineAudioPlayer = Audio.Play(AudioCueTypes.READ_OUT_LINE);
	}

	private void ResetAudioPlayer()
	{
		if (ReadOutLineAudioPlayer != null)
		{
			ReadOutLineAudioPlayer.Stop();
			ReadOutLineAudioPlayer = null;
		}
	}

	public void Process(float delta)
	{
		if (CrawlText == null) return;

		if (AllowSkip && Input.IsActionJustPressed("UI_ACCEPT"))
		{
			EndTextCrawl();
			return;
		}

		if (!IsTextFinished)
		{
			// Time left below zero is dropped on reset, so at most one character appears per call.
			CrawlTextCharacterTimeRemaining -= delta;
			if (CrawlTextCharacterTimeRemaining <= 0)
			{
				CrawlTextCharacterTimeRemaining = CrawlTextSpeed;

				ReadNextCharacter();
			}
		}
	}

	public void EndTextCrawl()
	{
		// This guard makes the audio stop and the callback run only once per crawl.
		if(!IsTextFinished)
		{
			Text = CrawlText;
			IsTextFinished = true;

			ResetAudioPlayer();
			OnFinished?.Invoke();
		}
	}

	private void ReadNextCharacter()
	{
		if (CrawlTextIndex < CrawlText.Length){
			Text += CrawlText[CrawlTextIndex];
			CrawlTextIndex++;
		}
		else
		{
			// The crawl ends on the tick after the last character, so empty text ends on the first
			// interval.
			EndTextCrawl();
		}
	}
}
