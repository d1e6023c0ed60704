using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Atomcraft;

/// <summary>
/// Thread-safe audio cue counters that accumulate during simulation ticks
/// and are drained by the frame loop to play batched audio.
/// Uses ConcurrentDictionary for parallel-safe access.
/// </summary>
public static class SimulationAudioCounters
{
	// Thread-safe counters per audio cue ID
	private static readonly ConcurrentDictionary<int, int> AudioCounts = new();

	// Pre-known cue types for fast fallback path
	private static readonly int[] KnownAudioCues = {
		AudioCueTypes.LIQUID_FALL, 
		AudioCueTypes.LIQUID_FLOW, 
		AudioCueTypes.LIQUID_SPREAD,
		AudioCueTypes.SOLID_IMPACT, 
		AudioCueTypes.GAS_MOVEMENT, 
		AudioCueTypes.SWITCH
	};

	/// <summary>
	/// Pre-initialize all known audio cue keys to avoid ConcurrentDictionary key-creation contention
	/// during parallel simulation.
	/// </summary>
	static SimulationAudioCounters()
	{
		// Only these six keys exist from the start; other IDs are added on first increment.
		AudioCounts[AudioCueTypes.LIQUID_FALL] = 0;
		AudioCounts[AudioCueTypes.LIQUID_FLOW] = 0;
		AudioCounts[AudioCueTypes.LIQUID_SPREAD] = 0;
		AudioCounts[AudioCueTypes.SOLID_IMPACT] = 0;
		AudioCounts[AudioCueTypes.GAS_MOVEMENT] = 0;
		AudioCounts[AudioCueTypes.SWITCH] = 0;
	}

	/// <summary>
	/// Increment the counter for an audio cue. Thread-safe and called from simulation operators during parallel tick.
	/// Uses ConcurrentDictionary.AddOrUpdate for atomic updates.
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void IncrementAudioCue(int audioCueId)
	{
		// -1 means no cue; returning early avoids creating a key for it.
		if (audioCueId == -1)
			return;
		
		AudioCounts.AddOrUpdate(audioCueId, 1, (key, oldValue) => oldValue + 1);
	}

	/// <summary>
	/// Get and clear all accumulated audio counters.
	/// Returns a dictionary of audio cue ID -> count for this frame only.
	/// </summary>
	public static Dictionary<int, int> GetAndClearAudioCounts()
	{
		var result = new Dictionary<int, int>();
		// Snapshot of keys; IDs first added after this are drained on the next call.
		var keysToProcess = AudioCounts.Keys.ToArray();
		
		foreach (int audioCueId in keysToProcess)
		{
			// Atomically get and reset the counter
			int count = 0;
			// If the delegate reruns under contention, count holds the value from the run that
			// stored 0.
			AudioCounts.AddOrUpdate(audioCueId, 0, (key, oldValue) => { count = oldValue; return 0; });
			if (count > 0)
				result[audioCueId] = count;
		}
		
		return result;
	}
	
	/// <summary>
	/// Get and clear accumulated audio counters using pre-known cue types for better performance.
	/// This avoids the Keys.ToArray() allocation and is suitable for frequent calls.
	/// </summary>
	public static Dictionary<int, int> GetAndClearAudioCountsFast()
	{
		var result = new Dictionary<int, int>(KnownAudioCues.Length);
		
		// Only the six known IDs are drained; other IDs keep counting until the full drain.
		foreach (int audioCueId in KnownAudioCues)
		{
			int count = 0;
			AudioCounts.AddOrUpdate(audioCueId, 0, (key, oldValue) => { count = oldValue; return 0; });
			if (count > 0)
				result[audioCueId] = count;
		}
		
		return result;
	}
}
