/*
 * Reveals a string in the label one character at a time, after StartReadingInCrawlText sets it,
 * while an outside caller feeds frame time to Process. A read-out audio cue plays during the
 * crawl. The cue stops when EndTextCrawl shows the full text, which can also happen early on
 * UI_ACCEPT if skipping is allowed.
 */
using Godot;
using System;

namespace Atomcraft;

public partial class TextCrawl : Godot.Label
{
	private string CrawlText;
	private int CrawlTextIndex;
	private float CrawlTextCharacterTimeRemaining = 0.05f;
	private float CrawlTextSpeed;
	private bool AllowSkip;
	private AudioStreamPlayer2D ReadOutLineAudioPlayer;

	public bool IsTextFinished { get; private set; }
	private Action OnFinished;

	public TextCrawl Init()
	{
		ReadOutLineAudioPlayer = GetNode<AudioStreamPlayer2D>("ReadOutLineAudioPlayer");

		ResetAudioPlayer();
		return this;
	}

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
			// Time left below zero is dropped on reset, so at most one character appears per call;
			// with speed 0.05 and 0.016s frames, one character appears every fourth frame.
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
		// This guard makes the audio stop and the callback run only once per crawl, even if a skip
		// and the natural end both reach here.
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
