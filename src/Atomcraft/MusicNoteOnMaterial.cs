/*
 * An on-note pixel that holds its state until the tick is a multiple of 60. Then it becomes the
 * fading note for the same direction index and returns the static base step's result.
 */
using Godot;

namespace Atomcraft;

public class MusicNoteOnMaterial : StaticMaterial
{
    public MusicNoteOnMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        const int BPM_INTERVAL = 60;
        // For example, ticks 60 and 120 switch the note. On tick 61 the method returns false
        // without calling base.Step at all.
        if (tick % BPM_INTERVAL != 0)
        {
            return false;
        }

        var material = Utils.ToMaterial(field.Get(posX, posY));
        if (material != null)
        {
            int directionIndex = (int)material.Direction;
            var newIndex = Materials.GetMusicNote_Fading(directionIndex);

            field.Set(posX, posY, newIndex);
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
