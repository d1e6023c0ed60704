/*
 * Drives game audio from static state on one node: a pool of 64 players for sound effects, a
 * dedicated music player, and separate frontend-music and ambience players. Init must run first to
 * build the pool and fetch the child nodes. After that, other code queues per-frame audio events,
 * material counts and music notes, and Process turns them each frame into new sounds, loop volume
 * changes and stops. Pool players are tracked by renaming them after the cue id they play, and
 * those name lookups drive duplicate checks, stopping and loop volume updates. Music tracks are
 * drawn from the player's unlocked set, with a random pause between tracks.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Atomcraft;

namespace Atomcraft;

public partial class Audio : Node2D
{
	/// <summary>
	/// Fixed pool filled by Init; Play treats any player whose Playing is false as free, whatever
	/// its current name.
	/// </summary>
	private static List<AudioStreamPlayer2D> AudioStreamPlayers;
	private static AudioStreamPlayer2D MusicPlayer;
	private static FrontendMusicPlayer FrontendMusicPlayer;
	private static AmbiencePlayer AmbiencePlayer;

	/// <summary>
	/// Only used by Process to log a focus change once, when the current state differs from this
	/// previous one.
	/// </summary>
	private static bool PrevIsWindowFocused = true;
	private static bool IsWindowFocused = true;
	/// <summary>
	/// Fade factor between 0 and 1 that MasterVolume moves toward 0 while muted in the background
	/// and toward 1 otherwise.
	/// </summary>
	private static float VolumeFocusModifier = 1.0f;

	private const float GLOBAL_MASTER_VOLUME_SCALAR = 1.0f;

	/// <summary>
	/// Both the big and the small loop blocks in Process use this range: 50 instances of a material
	/// in a frame start a loop, and 200 give a target factor of 1.
	/// </summary>
	private const int MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MIN = 50;
	private const int MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MAX = 200;
	private const int MATERIAL_AUDIO_TYPE_SMALL_THRESHOLD_MIN = 50;
	private const int MATERIAL_AUDIO_TYPE_SMALL_THRESHOLD_MAX = 200;

	/// <summary>
	/// Reading this property has a side effect: each read moves VolumeFocusModifier 2.5% of the way
	/// to its target, so the fade speed depends on how often the volume getters are read. While
	/// muted, each read multiplies the modifier by 0.975.
	/// </summary>
	private static float MasterVolume
	{
		get
		{
			float alpha = Game.DeviceSettings.MuteInBackground && !IsWindowFocused ? 0.0f : 1.0f;
			VolumeFocusModifier = Mathf.Lerp(VolumeFocusModifier, alpha, 0.025f);
			return Game.DeviceSettings.MasterVolume * VolumeFocusModifier;
		}
	}

	/// <summary>
	/// Returns -80 dB when master is 0, because LinearToDb(0) is not finite. MasterVolume is read
	/// twice here, so each call advances the fade twice. Example: music 0.5 and master 1 give
	/// LinearToDb(0.5) ≈ -6.02, plus 5 ≈ -1.02 dB.
	/// </summary>
	public static float MusicVolumeDb
	{
		get
		{
			if (MasterVolume == 0)
			{
				return -80f;
			}

			return Mathf.LinearToDb(Game.DeviceSettings.MusicVolume * (MasterVolume)) + 5f;
		}
	}

	/// <summary>
	/// Same pattern as the music getter, with a 10 dB boost applied to NPC cues instead of 5.
	/// </summary>
	private static float NPCVolumeDb
	{
		get
		{
			if (MasterVolume == 0)
			{
				return -80f;
			}

			return Mathf.LinearToDb(Game.DeviceSettings.NPCVolume * (MasterVolume)) + 10f;
		}
	}

	private static float SoundEffectsVolumeDb
	{
		get
		{
			if (MasterVolume == 0)
			{
				return -80f;
			}

			return Mathf.LinearToDb(Game.DeviceSettings.SoundEffectsVolume * (MasterVolume)) + 10f;
		}
	}

	public static float AmbienceVolumeDb
	{
		get
		{
			if (MasterVolume == 0)
			{
				return -80f;
			}

			return Mathf.LinearToDb(Game.DeviceSettings.AmbienceVolume * (MasterVolume)) + 5f;
		}
	}

	/// <summary>
	/// Seconds of silence between music tracks; the countdown only runs while the music player is
	/// idle.
	/// </summary>
	private static float TimeBetweenMusicTracksMin = 15f;
	private static float TimeBetweenMusicTracksMax = 45f;
	private static float DelayUntilNextMusicTrack = 0f;

	private static bool IsInitialized = false;

	// Audio events that come in from the main thread (non-Godot) simulation step
	private static Queue<SimulationStepResult> SimulationStepResults = new Queue<SimulationStepResult>();

	/// <summary>
	/// Each call draws a fresh random delay between min and max, replacing any countdown still
	/// running.
	/// </summary>
	private static void ResetMusicTrackDelay(float min, float max)
	{
		DelayUntilNextMusicTrack = (float)GD.RandRange(min, max);
	}

	private static void ResetMusicTrackDelay()
	{
		ResetMusicTrackDelay(TimeBetweenMusicTracksMin, TimeBetweenMusicTracksMax);
	}

	/// <summary>
	/// Called from Process every frame, so changes to the settings or to the focus fade reach the
	/// music players without restarting a track.
	/// </summary>
	public static void UpdateMusicVolume()
	{
		if (MusicPlayer != null)
		{
			MusicPlayer.VolumeDb = MusicVolumeDb;
		}

		FrontendMusicPlayer.UpdateMusicVolume(MusicVolumeDb);
	}

	/// <summary>
	/// Must run before the static methods are used; only Play and IsPlaying check IsInitialized,
	/// and the others read the pool and players directly.
	/// </summary>
	public void Init()
	{
		Node audioPlayers = GetNode("AudioStreamPlayers");
		AudioStreamPlayers = new List<AudioStreamPlayer2D>();

		for (int i = 0; i < 64; i++)
		{
			AudioStreamPlayer2D audioStreamPlayer = new AudioStreamPlayer2D();
			audioStreamPlayer.Name = $"AudioStreamPlayer2D_{i}";
			// Finished renames the player to a blank name, so name lookups no longer match a sound
			// that has ended.
			audioStreamPlayer.Finished += () =>
			{
				audioStreamPlayer.Name = " "; // Reset name when done
				audioStreamPlayer.Stop();
			};
			audioPlayers.AddChild(audioStreamPlayer);
			AudioStreamPlayers.Add(audioStreamPlayer);
		}

		MusicPlayer = GetNode<AudioStreamPlayer2D>("MusicPlayer");
		MusicPlayer.VolumeDb = MusicVolumeDb;
		AmbiencePlayer = GetNode<AmbiencePlayer>("AmbiencePlayer");

		FrontendMusicPlayer = GetNode<FrontendMusicPlayer>("FrontendMusicPlayer").Init();
		AmbiencePlayer = GetNode<AmbiencePlayer>("AmbiencePlayer").Init();

		// Recreating the dictionaries here drops any counts gathered before Init.
		LoopingSoundInstancesPerAudioCueType = new Dictionary<short, int>();
		MaterialAudioTypeInstancesForFrame = new Dictionary<int, int>();

		IsInitialized = true;
	}

	/// <summary>
	/// Replaces any frontend or game music with silence, then lets UpdateMusic start the first
	/// track after a shorter 5 to 10 second wait.
	/// </summary>
	public static void OnLocalPlayerJoined()
	{
		RefreshUnlockedMusicTracks();

		FrontendMusicPlayer.StopMusic();
		StopMusic();

		ResetMusicTrackDelay(5f, 10f);
		AmbiencePlayer.Start();
	}

	public static void PlayMusic(int index, float startPosition = 0f)
	{
		// The index is recorded before the lookup, so even an id with no cue type counts as
		// recently played.
		RecentlyPlayedMusicAudioCueTypeIds.Add(index);
		AudioCueType audioCueType = AudioCueTypes.GetAudioCueType(index);

		if (audioCueType == null)
		{
			if (Game.VERBOSE)
			{
				GD.PrintErr($"Audio cue type not found for music index {index}");
			}

			return;
		}

		UpdateMusicVolume();

		// MusicVolumeDb can exceed 0 dB because of its +5 boost. For example, full music and
		// master give 0 + 5 = 5 dB, which is clamped to 0 when the track starts.
		MusicPlayer.VolumeDb = Mathf.Clamp(MusicPlayer.VolumeDb, -80f, 0f);
		MusicPlayer.Stream = audioCueType.Stream;
		MusicPlayer.Play(startPosition);
	}

	/// <summary>
	/// Stops every pool player carrying this cue's name, not just the first one found.
	/// </summary>
	public static void Stop(int index)
	{
		foreach (AudioStreamPlayer2D player in AudioStreamPlayers)
		{
			if (player.Name == $"SoundEffect_{index}")
			{
				player.Name = " "; // Reset name when done
				player.Stop();
			}
		}
	}

	/// <summary>
	/// A match needs both the cue name and Playing, so a stopped player that still carries the name
	/// does not count.
	/// </summary>
	public static bool IsPlaying(int index)
	{
		if (!IsInitialized)
		{
			return false;
		}

		foreach (AudioStreamPlayer2D player in AudioStreamPlayers)
		{
			if (player.Name == $"SoundEffect_{index}" && player.Playing)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns only the first matching player, so callers that adjust volume or stream affect one
	/// instance.
	/// </summary>
	public static AudioStreamPlayer2D GetPlayingAudioStreamPlayer(int index)
	{
		foreach (AudioStreamPlayer2D player in AudioStreamPlayers)
		{
			if (player.Name == $"SoundEffect_{index}" && player.Playing)
			{
				return player;
			}
		}

		return null;
	}

	/// <summary>
	/// Swaps streams only on players already playing the material's loop or single cues; idle cues
	/// pick up the new stream the next time Play reads it.
	/// </summary>
	public static void UpdateAudioStreamsForMaterialAudioType(int materialAudioTypeId)
	{
		MaterialAudioType materialAudioType = MaterialAudioTypes.Get(materialAudioTypeId);

		UpdateAudioStreamForPlayer(materialAudioType.LoopBigAudioCueTypeId, AudioCueTypes.GetAudioCueType(materialAudioType.LoopBigAudioCueTypeId)?.Stream);
		UpdateAudioStreamForPlayer(materialAudioType.LoopSmallAudioCueTypeId, AudioCueTypes.GetAudioCueType(materialAudioType.LoopSmallAudioCueTypeId)?.Stream);

		for (int i = 0; i < materialAudioType.SingleAudioCueTypeIds.Length; i++)
		{
			int cueId = materialAudioType.SingleAudioCueTypeIds[i];
			UpdateAudioStreamForPlayer(cueId, AudioCueTypes.GetAudioCueType(cueId)?.Stream);
		}
	}

	public static void UpdateAudioStreamForPlayer(int index, AudioStream newStream)
	{
		AudioStreamPlayer2D player = GetPlayingAudioStreamPlayer(index);
		if (player != null)
		{
			player.Stream = newStream;
		}
	}

	/// <summary>
	/// The position is used only for culling: sounds whose tile lies outside the window rect around
	/// the local avatar are dropped. Playback itself goes through the overload without a position.
	/// </summary>
	public static AudioStreamPlayer2D Play(int index, Vector2 globalPosition, bool randomPitch = true)
	{
		if (!IsInitialized)
		{
			return null;
		}

		if (Avatars.LocalAvatar == null)
		{
			// We haven't joined the game yet (e.g. menu)
			return null;
		}

		Vector2I globalPositionTilePos = Utils.GlobalToTileposI(globalPosition);
		RectInt windowRect = Utils.GetWindowRect(Avatars.LocalAvatar.TilePos);

		if (!windowRect.Contains(globalPositionTilePos))
		{
			return null;
		}

		return Play(index, randomPitch);
	}

	public static AudioStreamPlayer2D Play(int index, bool randomPitch = true, float customPitchScale = -1f, bool allowDuplicates = false)
	{
		if (!IsInitialized)
		{
			return null;
		}

		// Without allowDuplicates, a cue already playing under its name is not started again, and
		// null is returned.
		if (!allowDuplicates && IsPlaying(index))
		{
			return null;
		}

		if (index == AudioCueTypes.HURT && Game.DeviceSettings.MutePlayerDamageSounds)
		{
			return null;
		}

		AudioCueType audioCueType = AudioCueTypes.GetAudioCueType(index);

		AudioStreamPlayer2D audioStreamPlayer = null;

		// Takes the first idle player in pool order; when all 64 are busy the sound is dropped.
		for (int i = 0; i < AudioStreamPlayers.Count; i++)
		{
			AudioStreamPlayer2D player = AudioStreamPlayers[i];

			if (!player.Playing)
			{
				audioStreamPlayer = player;
				break;
			}
		}

		if (audioStreamPlayer == null)
		{
			if (Game.VERBOSE)
			{
				GD.PrintErr("No available AudioStreamPlayer2D found!");
			}

			return null;
		}

		audioStreamPlayer.Stream = audioCueType.Stream;
		// NPC cues follow the NPC volume setting; every other category uses the sound-effect
		// volume.
		float volumeDb =  (audioCueType.Category == AudioCueCategory.NPC ? NPCVolumeDb : SoundEffectsVolumeDb);
		audioStreamPlayer.VolumeDb = volumeDb;
		Utils.SetSafely(audioStreamPlayer, audioStreamPlayer.VolumeDb);

		// -1 means no custom pitch. Music notes pass their own pitch, which wins over randomPitch.
		if (customPitchScale != -1f)
		{
			audioStreamPlayer.PitchScale = customPitchScale;
		}
		else if (randomPitch)
		{
			audioStreamPlayer.PitchScale = (float)GD.RandRange(0.75, 1.5);
		}
		else
		{
			audioStreamPlayer.PitchScale = 1f;
		}

		// Renaming the player is what lets Stop, IsPlaying and GetPlayingAudioStreamPlayer find it
		// again.
		audioStreamPlayer.Name = $"SoundEffect_{index}"; // Track for stopping later
		audioStreamPlayer.Play(0f);

		return audioStreamPlayer;
	}

	public static void ApplySimulationStepResult(SimulationStepResult simulationStepResult)
	{
		SimulationStepResults.Enqueue(simulationStepResult);
	}

	/// <summary>
	/// The delay only counts down while no track is playing, so the pause starts after the previous
	/// track ends.
	/// </summary>
	private static void UpdateMusic(float delta)
	{
		if (MusicPlayer.Playing)
		{	
			return;
		}

		DelayUntilNextMusicTrack -= delta;

		if (DelayUntilNextMusicTrack > 0)
		{
			return;
		}

		PlayNextMusicTrack();
	}

	public static void StopMusic()
	{
		MusicPlayer.Stop();
	}

	private static int CurrentMusicAudioCueTypeId = -1;
	private static HashSet<int> UnlockedMusicTrackAudioCueTypeIds = new HashSet<int>();
	private static HashSet<int> RecentlyPlayedMusicAudioCueTypeIds = new HashSet<int>();

	public static void PlayNextMusicTrack()
	{
		// This check comes before the delay reset, so outside gameplay the spent countdown stays
		// at or below zero and UpdateMusic retries every frame until gameplay begins.
		if (UI.CurrentPageId != PageId.Gameplay)
		{
			return;
		}

		void doPlayMusic(int audioCueTypeId)
		{
			CurrentMusicAudioCueTypeId = audioCueTypeId;
			GD.Print($"Playing next music track: {CurrentMusicAudioCueTypeId}");

			string musicCueTrackNames = "";

			foreach (int musicCueTrackId in UnlockedMusicTrackAudioCueTypeIds)
			{
				if (AudioCueTypes.MusicTrackNameToCueTypeId.TryGetValue(musicCueTrackId, out string musicTrackName))
				{
					musicCueTrackNames += musicTrackName + " ";
				}
			}

			GD.Print("Unlocked music tracks: " + musicCueTrackNames);

			PlayMusic(CurrentMusicAudioCueTypeId);
		}

		// Resetting the delay first means that any early return below waits a full random delay
		// before trying again.
		ResetMusicTrackDelay();

		BackgroundStrata currentStrata = Background.CurrentStrata;

		if (currentStrata == null)
		{
			GD.PrintErr("Current background strata is null, cannot determine music track to play.");
			return;
		}

		// Determine if we should clear the recently played music track list
		if (RecentlyPlayedMusicAudioCueTypeIds.IsSupersetOf(UnlockedMusicTrackAudioCueTypeIds))
		{
			// A superset means every unlocked track has been played since the last clear. An empty
			// unlocked set also passes, so the set is cleared in that case too.
			RecentlyPlayedMusicAudioCueTypeIds.Clear();
		}

		if (UnlockedMusicTrackAudioCueTypeIds.Count == 0)
		{
			GD.PrintErr("No unlocked music tracks available to play.");
			return;
		}

		// See if there are tracks unlocked that apply to the current layer
		List<int> applicableMusicTrackAudioCueTypeIds = new List<int>();

		// First choice: tracks listed for the current background layer that are unlocked and not
		// recently played.
		foreach (string musicTrackName in currentStrata.UnlockableMusicTracks)
		{
			if (AudioCueTypes.MusicTrackNameToCueTypeId.TryGetValue(musicTrackName, out int musicTrackAudioCueTypeId))
			{
				if (UnlockedMusicTrackAudioCueTypeIds.Contains(musicTrackAudioCueTypeId)) // It's unlocked
				{
					if (!RecentlyPlayedMusicAudioCueTypeIds.Contains(musicTrackAudioCueTypeId)) // And it hasn't been played recently
					{
						applicableMusicTrackAudioCueTypeIds.Add(musicTrackAudioCueTypeId);
					}
				}
			}
		}

		if (applicableMusicTrackAudioCueTypeIds.Count > 0) // If there are applicable unlocked tracks available that haven't been played recently, play one of them
		{
			int audioCueTypeId = Utils.Roll(applicableMusicTrackAudioCueTypeIds, RNG.RollNonDeterministic());
			doPlayMusic(audioCueTypeId);

			return;
		}

		// Otherwise, choose any of the unlocked music tracks that haven't been played recently (this will repeat only if all unlocked tracks have been played recently)
		int selectedAudioCueTypeId;

		// This loop can end, because the clear above ensures at least one unlocked id is missing
		// from the recent set.
		do
		{
			selectedAudioCueTypeId = Utils.Roll(UnlockedMusicTrackAudioCueTypeIds, RNG.RollNonDeterministic());
		}
		while (RecentlyPlayedMusicAudioCueTypeIds.Contains(selectedAudioCueTypeId));

		doPlayMusic(selectedAudioCueTypeId);
	}

	/// <summary>
	/// A name already in the save data is ignored; otherwise it is saved and the id set is rebuilt.
	/// </summary>
	public static void TryUnlock(string musicTrackName)
	{
		if (Game.LocalPlayerSaveData.UnlockedMusicTracks.Contains(musicTrackName))
		{
			return;
		}

		Game.LocalPlayerSaveData.UnlockedMusicTracks.Add(musicTrackName);
		RefreshUnlockedMusicTracks();
	}

	/// <summary>
	/// Rebuilds the set from the save data; names with no matching cue id are skipped without an
	/// error.
	/// </summary>
	public static void RefreshUnlockedMusicTracks()
	{
		UnlockedMusicTrackAudioCueTypeIds.Clear();

		foreach (string unlockedMusicTrack in Game.LocalPlayerSaveData.UnlockedMusicTracks)
		{
			if (AudioCueTypes.MusicTrackNameToCueTypeId.TryGetValue(unlockedMusicTrack, out int audioTypeId))
			{
				UnlockedMusicTrackAudioCueTypeIds.Add(audioTypeId);
				GD.Print($"Unlocked music track: {unlockedMusicTrack} (audio cue type ID {audioTypeId})");
			}
		}
	}

	private static List<AudioEvent> AudioEventsForFrame = new List<AudioEvent>();
	private static Dictionary<short, int> LoopingSoundInstancesPerAudioCueType = new Dictionary<short, int>();
	private static Dictionary<int, int> MaterialAudioTypeInstancesForFrame = new Dictionary<int, int>();
	private static List<MusicNoteEvent> MusicNoteEventsForFrame = new List<MusicNoteEvent>();

	public static void AddAudioEventForFrame(AudioEvent audioEvent)
	{
		AudioEventsForFrame.Add(audioEvent);
	}

	public static void AddMusicNoteEventForFrame(MusicNoteEvent musicNoteEvent)
	{
		// At most three notes are kept per frame, and the rest are dropped until
		// ResetAudioForFrame clears the list.
		if (MusicNoteEventsForFrame.Count == 3)
		{
			return;
		}

		MusicNoteEventsForFrame.Add(musicNoteEvent);
	}

	public static void ResetAudioForFrame()
	{
		AudioEventsForFrame.Clear();
		MusicNoteEventsForFrame.Clear();

		foreach (KeyValuePair<short, int> pair in LoopingSoundInstancesPerAudioCueType)
		{
			short key = pair.Key;
			// Keys are kept at zero instead of removed, so the next Process reaches the else
			// branch for them and stops loops that no longer have any source.
			LoopingSoundInstancesPerAudioCueType[key] = 0;
		}

		MaterialAudioTypeInstancesForFrame.Clear();
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void AddMaterialAudioTypeInstanceForFrame(int materialAudioTypeId)
	{
        // Counts how many sources of a material appear this frame; Process reads the total to
        // choose between single cues and loops.
        if (MaterialAudioTypeInstancesForFrame.ContainsKey(materialAudioTypeId))
		{
            MaterialAudioTypeInstancesForFrame[materialAudioTypeId]++;
        }
		else
		{
            MaterialAudioTypeInstancesForFrame[materialAudioTypeId] = 1;
        }
	}

	/// <summary>
	/// Stops ambience and music and clears the frame state; pool sounds that are already playing
	/// are left to finish.
	/// </summary>
	public static void OnEndingTriggered()
	{
		AmbiencePlayer.Stop();
		MusicPlayer.Stop();
		ResetAudioForFrame();
	}

	public static void OnShutdown()
	{
		GD.Print("Audio: OnShutdown called");

		AmbiencePlayer.Stop();

		foreach (AudioStreamPlayer2D audioStreamPlayer in AudioStreamPlayers)
		{
			audioStreamPlayer.Stop();
		}

		if (MusicPlayer != null)
		{
			MusicPlayer.Stop();
		}
	}

	/// <summary>
	/// Runs once per frame. Focus and music volume are updated even without a session; everything
	/// after the session check needs one.
	/// </summary>
	public static void Process(float delta)
	{
		IsWindowFocused = Game.Instance.GetWindow().HasFocus();

		if (PrevIsWindowFocused != IsWindowFocused)
		{
			if (!IsWindowFocused)
			{
				GD.Print("Window lost focus, muting audio...");
			}
			else
			{
				GD.Print("Window gained focus, restoring audio...");
			}

			PrevIsWindowFocused = IsWindowFocused;
		}

		UpdateMusicVolume();

		FrontendMusicPlayer.Process(delta);

		if (Game.Session == null)
		{
			return;
		}

		AmbiencePlayer.Process(delta);

		// Looping events are tallied before the ending check, so their counts still build up while
		// an ending is active.
		foreach (AudioEvent audioEvent in AudioEventsForFrame)
		{
			AudioCueType audioCueType = AudioCueTypes.GetAudioCueType(audioEvent.AudioCueTypeId);

			if (audioCueType != null && audioCueType.IsLooping)
			{
				short cueTypeIdShort = (short)audioEvent.AudioCueTypeId; // Yes, this is a bit icky

				if (LoopingSoundInstancesPerAudioCueType.ContainsKey(cueTypeIdShort))
				{
					LoopingSoundInstancesPerAudioCueType[cueTypeIdShort]++;
				}
				else
				{
					LoopingSoundInstancesPerAudioCueType[cueTypeIdShort] = 1;
				}
			}
		}

		if (EndingManager.IsEndingActive)
		{
			// Don't play any more audio while the ending is active
			return;
		}

		foreach (KeyValuePair<int, int> pair in MaterialAudioTypeInstancesForFrame)
		{
			int materialAudioTypeId = pair.Key;
			int instanceCount = pair.Value;
			MaterialAudioType materialAudioType = MaterialAudioTypes.Get(materialAudioTypeId);

			// Single audio cues
			if (instanceCount == 1 && !(materialAudioTypeId == MaterialAudioTypes.LIQUID_MATERIAL && Game.DeviceSettings.MuteDrippingSounds))
			{
				// A single cue plays only when exactly one source of the material appears this
				// frame, and dripping liquid can be muted in the settings.
				Play(Utils.Random(materialAudioType.SingleAudioCueTypeIds), true);
			}
			
			// Big ambience loop audio cues
			if (instanceCount >= MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MIN)
			{
				// The value is not limited to 0..1. For example, 125 instances give (125 - 50) /
				// 150 = 0.5, so the target is half of AmbienceVolumeDb; above 200 the factor goes
				// past 1.
				float t = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MIN, MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MAX, instanceCount));
				float loopTargetVolumeDb = t * AmbienceVolumeDb;

				AudioStreamPlayer2D loopPlayerBig = GetPlayingAudioStreamPlayer(materialAudioType.LoopBigAudioCueTypeId);
				if (loopPlayerBig == null)
				{
					// A new big loop starts at the volume Play gave it; later frames move it 40%
					// of the way toward the target each frame.
					loopPlayerBig = Play(materialAudioType.LoopBigAudioCueTypeId, false);

					if (loopPlayerBig != null)
					{
						Utils.SetSafely(loopPlayerBig, loopPlayerBig.VolumeDb);
					}
				}
				else
				{
					float lerp = Mathf.Lerp(loopPlayerBig.VolumeDb, loopTargetVolumeDb, 0.4f);
					Utils.SetSafely(loopPlayerBig, lerp);
				}
			}
			else
			{
				AudioStreamPlayer2D loopPlayer = GetPlayingAudioStreamPlayer(materialAudioType.LoopBigAudioCueTypeId);
				if (loopPlayer != null)
				{
					// Below the threshold the loop fades 1% per frame toward -80 dB but is not
					// stopped.
					float lerp = Mathf.Lerp(loopPlayer.VolumeDb, -80f, 0.01f);
					Utils.SetSafely(loopPlayer, lerp);
				}
			}

			// Small ambience loop audio cues
			if (instanceCount >= MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MIN)
			{
				// The small loop uses the same big threshold range as the big loop above.
				float t = Mathf.Lerp(0f, 1f, Mathf.InverseLerp(MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MIN, MATERIAL_AUDIO_TYPE_BIG_THRESHOLD_MAX, instanceCount));
				float loopTargetVolumeDb = t * AmbienceVolumeDb;

				AudioStreamPlayer2D loopPlayerSmall = GetPlayingAudioStreamPlayer(materialAudioType.LoopSmallAudioCueTypeId);
				if (loopPlayerSmall == null)
				{
					loopPlayerSmall = Play(materialAudioType.LoopSmallAudioCueTypeId, false);

					if (loopPlayerSmall != null)
					{
						// Unlike the big loop, a new small loop starts silent and fades in over
						// the following frames.
						loopPlayerSmall.VolumeDb = -80f;
					}
				}
				else
				{
					float lerp = Mathf.Lerp(loopPlayerSmall.VolumeDb, loopTargetVolumeDb, 0.4f);
					Utils.SetSafely(loopPlayerSmall, lerp);
				}
			}
			else
			{
				AudioStreamPlayer2D loopPlayer = GetPlayingAudioStreamPlayer(materialAudioType.LoopSmallAudioCueTypeId);
				if (loopPlayer != null)
				{
					float lerp = Mathf.Lerp(loopPlayer.VolumeDb, -80f, 0.01f);
					Utils.SetSafely(loopPlayer, lerp);
				}
			}
		}

		foreach (MusicNoteEvent musicNoteEvent in MusicNoteEventsForFrame)
		{
			int instrument = musicNoteEvent.Instrument;
			AudioCueType audioCueType = AudioCueTypes.GetAudioCueType(instrument);

			if (audioCueType != null)
			{
				// The semitone is converted to a pitch ratio: 12 gives 2.0, -12 gives 0.5, and 7
				// gives about 1.498. Duplicates are allowed so that repeated notes can overlap.
				float customPitchScale = Mathf.Pow(2f, musicNoteEvent.Semitone / 12f);
				AudioStreamPlayer2D player = Play(instrument, false, customPitchScale, true);
			}
		}

		foreach (KeyValuePair<short, int> pair in LoopingSoundInstancesPerAudioCueType)
		{
			short cueTypeIdShort = pair.Key;
			int numberOfInstances = pair.Value;

			AudioCueType audioCueType = AudioCueTypes.GetAudioCueType(cueTypeIdShort);

			if (audioCueType == null)
			{
				if (Game.VERBOSE)
				{
					GD.PrintErr($"Audio cue type not found for ID {cueTypeIdShort}");
				}
				continue;
			}

			if (numberOfInstances > 0) // Should be looping
			{
				float numberOfInstancesForMaxVolume = audioCueType.NumberOfInstancesForMaxVolume;

				// The volume ranges from 15 dB below the sound-effect volume up to 5 dB below it.
				// For example, 5 instances with a max of 20 give 0.25, so the volume is
				// SoundEffectsVolumeDb - 12.5.
				float v = numberOfInstances / numberOfInstancesForMaxVolume;
				float n = Mathf.Clamp(v, 0.001f, 1f);
				float volumeDb = SoundEffectsVolumeDb + (n * 10) - 15f;

				AudioStreamPlayer2D player = GetPlayingAudioStreamPlayer(cueTypeIdShort);
				if (player == null)
				{
					player = Play(cueTypeIdShort, false);
				}

				if (player != null)
				{
					Utils.SetSafely(player, volumeDb);
				}
			}
			else
			{
				// A count of zero here comes from ResetAudioForFrame and means no source asked for
				// this loop this frame.
				Stop(cueTypeIdShort);
			}
		}

		// Music is handled last, after every other return check in Process has passed.
		UpdateMusic(delta);
	}
}
