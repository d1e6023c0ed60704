/*
 * Holds the settings of one sound cue, which are a Godot audio stream plus its playback options,
 * all filled in once by the constructor.
 */
using Godot;

namespace Atomcraft;

public class AudioCueType
{
    /// <summary>
    /// Id and Stream can only be set in the constructor, while the other options stay writable
    /// afterward.
    /// </summary>
    public int Id { get; private set; }
    public AudioStream Stream { get; private set; }
    public float CooldownTime { get; set; }
    public bool IsLooping { get; set; }
    public bool InstantCutoffWhenStopped { get; set; }
    public float NumberOfInstancesForMaxVolume { get; set; }
    public AudioCueCategory Category { get; set; }

    /// <summary>
    /// When the trailing arguments are omitted, the defaults are 1, no instant cutoff and the
    /// SoundEffect category.
    /// </summary>
    public AudioCueType(int id, AudioStream stream, float cooldownTime, bool isLooping,
        float numberOfInstancesForMaxVolume = 1, bool instantCutoffWhenStopped = false,
        AudioCueCategory category = AudioCueCategory.SoundEffect)
    {
        this.Id = id;
        this.Stream = stream;
        this.CooldownTime = cooldownTime;
        this.IsLooping = isLooping;
        this.NumberOfInstancesForMaxVolume = numberOfInstancesForMaxVolume;
        this.InstantCutoffWhenStopped = instantCutoffWhenStopped;
        this.Category = category;
    }
}
