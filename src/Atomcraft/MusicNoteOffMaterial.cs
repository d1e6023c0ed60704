/*
 * An idle music note. Interaction, impact or a turn-on signal plays a music note cue shifted by
 * the note's Direction index, then replaces the target cell with the on-note id for that same
 * index. Each of these handlers returns true unless the id in the cell has no material.
 */
using Godot;

namespace Atomcraft;

public class MusicNoteOffMaterial : StaticMaterial
{
    public MusicNoteOffMaterial(short materialTypeId, MaterialType materialType) : base(materialTypeId, materialType) {

    }

    public override bool OnInteract(Godot.Vector2I pos, SimField field, int tick)
    {
        // The cell is passed as both positions, so the impact handler writes the on-note into this
        // cell.
        return OnImpact(pos.X, pos.Y, pos.X, pos.Y, field, tick);
    }

    public override bool OnImpact(int posX, int posY, int impactPosX, int impactPosY, SimField field, int tick)
    {
        var material = Utils.ToMaterial(field.Get(posX, posY));
        if (material == null)
        {
            return false;
        }

        // The material is read at posX/posY, but the on-note is written at the impact position.
        // Through OnInteract these are the same cell.
        PlayNote(AudioCueTypes.MUSIC_NOTE, (int)material.Direction);

        int directionIndex = (int)material.Direction;
        var newIndex = Materials.GetMusicNote_On(directionIndex);

        field.Set(impactPosX, impactPosY, newIndex);
        field.SetUpdatedWithinCurrentTick(impactPosX, impactPosY);

        return true;
    }

    public override bool OnTurnOn(int sourceX, int sourceY, SimField field, int tick)
    {
        var material = Utils.ToMaterial(field.Get(sourceX, sourceY));
        if (material == null)
        {
            return false;
        }

        PlayNote(AudioCueTypes.MUSIC_NOTE, (int)material.Direction);

        int directionIndex = (int)material.Direction;
        var newIndex = Materials.GetMusicNote_On(directionIndex);

        field.Set(sourceX, sourceY, newIndex);
        field.SetUpdatedWithinCurrentTick(sourceX, sourceY);

        return true;
    }

    /// <summary>
    /// The semitone index must lie in 0 to 11, or the array access throws IndexOutOfRangeException.
    /// For example, index 0 gives a shift of -6, and index 11 gives +5.
    /// </summary>
    private bool PlayNote(int audioCueTypeId, int semitoneIndex)
    {
        int pitchShift = SEMITONES[semitoneIndex];

        Audio.AddMusicNoteEventForFrame(new MusicNoteEvent(audioCueTypeId, pitchShift));

        return true;
    }

    /// <summary>
    /// Twelve offsets centred so that index 6 plays unshifted.
    /// </summary>
    private static readonly int[] SEMITONES = [-6, -5, -4, -3, -2, -1, 0, 1, 2, 3, 4, 5];
}
