/*
 * Keeps a fungus streamer hanging from static material. When none of the three cells above it is
 * static and MinesInto is set, the cell becomes MinesInto; otherwise BaseMaterial.Step runs.
 */
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;

namespace Atomcraft;

public class FungusStreamerMaterial : BaseMaterial
{
    public FungusStreamerMaterial(short materialIndex, MaterialType materialType) : base(materialIndex, materialType)
    {
    }

    /// <summary>
    /// Returns false as soon as the cell above, above-left or above-right is static, and true only
    /// when none of the three is.
    /// </summary>
    private bool IsUnsupportedFromAbove(int posX, int posY, SimField field)
    {
        Vector2I abovePos = new Vector2I(posX, posY - 1);
        Vector2I aboveLeftPos = new Vector2I(posX - 1, posY - 1);
        Vector2I aboveRightPos = new Vector2I(posX + 1, posY - 1);

        if (Materials.IsStatic(field.Get(abovePos.X, abovePos.Y))
            || Materials.IsStatic(field.Get(aboveLeftPos.X, aboveLeftPos.Y))
            || Materials.IsStatic(field.Get(aboveRightPos.X, aboveRightPos.Y)))
        {
            return false;
        }

        return true;
    }

    public override bool Step(int posX, int posY, SimField field, int tick)
    {
        if (IsUnsupportedFromAbove(posX, posY, field)
            && MinesInto != null)
        {
            field.Set(posX, posY, (short)MinesInto!);
            return true;
        }

        bool didStuff = base.Step(posX, posY, field, tick);
        if (didStuff)
        {
            return true;
        }

        return false;
    }
}
