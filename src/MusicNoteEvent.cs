using Godot;
using static GlobalUtils;

/// <summary>
/// Holds info on a single note played by a player in music class
/// </summary>
public struct MusicNoteEvent
{
    /// <summary>
    /// Which music instrument IE 0 for piano, 1 for guitar, 2 for flute, etc.
    /// </summary>
    public int Instrument { get; }

    /// <summary>
    /// 0 = middle C, 1 = C#, 2 = D, 3 = D#, etc.  So this index is sensitive to the key we are playing in
    /// </summary>
    public int Semitone { get; }

    /// <summary>
    /// Semitone is relative to the key in use, so the same index can sound different across keys.
    /// </summary>
    public MusicNoteEvent(int instrument, int semitone)
    {
        Instrument = instrument;
        Semitone = semitone;
    }
}
