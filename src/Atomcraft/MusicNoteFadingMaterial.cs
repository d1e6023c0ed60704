/*
 * A fading note pixel that, on every step, turns itself back into the off note for the same
 * direction index and marks itself updated. It then returns the static base step's result.
 */
using Godot;

namespace Atomcraft;

public class MusicNoteFadingMaterial : StaticMaterial
{
    public MusicNoteFadingMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        var material = Utils.ToMaterial(field.Get(posX, posY));
        if (material != null)
        {
            // The index comes from the material looked up from the cell's current id, and it is
            // passed unchanged so the note keeps its pitch slot.
            int directionIndex = (int)material.Direction;
            var newIndex = Materials.GetMusicNote_Off(directionIndex);

            field.Set(posX, posY, newIndex);
            field.SetUpdatedWithinCurrentTick(posX, posY);
        }

        return base.Step(posX, posY, field, tick);
    }
}
