/*
 * Plays the frontend music: an intro track first, then, after a fixed timer, a looping track that
 * fades in from silence. Init must run first, because the static methods use the players it
 * fetches and the node it stores as Instance, which hosts the timer. Process must be called every
 * frame to drive the fade.
 */
using Godot;

namespace Atomcraft;

public partial class FrontendMusicPlayer : Node2D
{
	public static FrontendMusicPlayer				Instance;

	static AudioStreamPlayer2D						MusicPlayerIntro;
	static AudioStreamPlayer2D						MusicPlayerLoop;
	static AudioCueType								Intro;
	static AudioCueType								Loop;
	const	float									MIN_VOLUME_DB = -80;

	static Timer									LoopTimer;
	const	float									LOOP_FADE_IN_DURATION = 5;
	static float									LoopFadeInTimeRemaining;

	// PUBLIC METHODS ========================================================

	public FrontendMusicPlayer Init()
	{
		Instance = this;
		MusicPlayerIntro = GetNode<AudioStreamPlayer2D>("MusicPlayerIntro");
		MusicPlayerLoop = GetNode<AudioStreamPlayer2D>("MusicPlayerLoop");

		return this;
	}

	public static void UpdateMusicVolume(float newMusicVolume)
	{
		MusicPlayerIntro.VolumeDb = newMusicVolume;
		MusicPlayerLoop.VolumeDb = newMusicVolume;
	}

	public static void OnEnterFrontend()
	{
		Intro = AudioCueTypes.GetAudioCueType(AudioCueTypes.MUSIC_ATOMCRAFT_INTRO);
		Loop = AudioCueTypes.GetAudioCueType(AudioCueTypes.MUSIC_ATOMCRAFT_LOOP);
		UpdateMusicVolume(Audio.MusicVolumeDb);

		MusicPlayerIntro.VolumeDb = Mathf.Clamp(MusicPlayerIntro.VolumeDb, MIN_VOLUME_DB, 0);
		MusicPlayerIntro.Stream = Intro.Stream;
		MusicPlayerIntro.Play();

		LoopTimer = new Timer();
		// Seconds of intro before the loop starts; the timer only ticks once it is added to the
		// tree through Instance.
		LoopTimer.WaitTime = 84;
		LoopTimer.OneShot = true;
		LoopTimer.Connect(Timer.SignalName.Timeout, Callable.From(() =>
		{
			// If a game session has begun by then, the loop is not started.
			if (Game.InSession)
			{
				return;
			}

			// The loop starts at the floor volume, and setting the fade time lets Process raise it
			// gradually.
			MusicPlayerLoop.VolumeDb = MIN_VOLUME_DB;
			MusicPlayerLoop.Stream = Loop.Stream;
			MusicPlayerLoop.Play();
			LoopFadeInTimeRemaining = LOOP_FADE_IN_DURATION;
		}));
		Instance.AddChild(LoopTimer);
		LoopTimer.Start();
	}

	public static void SetSuppressed(bool suppressed)
	{
		// Passing false leaves playback unchanged.
		if (suppressed)
		{
			MusicPlayerIntro.Stop();
			MusicPlayerLoop.Stop();
		}
	}

	public static void StopMusic()
	{
		MusicPlayerIntro.Stop();
		MusicPlayerLoop.Stop();

		// Because of the null check, this can run before any timer exists or twice in a row.
		if (LoopTimer != null)
		{
			LoopTimer.Stop();
			LoopTimer.QueueFree();
			LoopTimer = null;
		}
	}

	public static void Process(float delta)
	{
		if (LoopFadeInTimeRemaining > 0)
		{
			LoopFadeInTimeRemaining -= delta;
			if (LoopFadeInTimeRemaining < 0)
			{
				LoopFadeInTimeRemaining = 0;
			}

			// The fade is linear in decibels: with 2.5 of 5 seconds left, percent is 0.5, so a
			// music volume of -10 dB gives -45 dB.
			float percent = 1 - (LoopFadeInTimeRemaining / LOOP_FADE_IN_DURATION);
			MusicPlayerLoop.VolumeDb = Mathf.Lerp(MIN_VOLUME_DB, Audio.MusicVolumeDb, percent);
		}
	}
}
