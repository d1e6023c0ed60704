/*
 * Maps each help guide node state to a color: black, gray or white from public static fields, or
 * magenta for any other state. Assigning those fields changes what later GetColor calls return.
 */
using Godot;
using static Atomcraft.HelpGuideNodeColor;

namespace Atomcraft;

public static class HelpGuideNodeColor
{
    public static Color GetColor(HelpGuideNodeState state) =>
        state switch
        {
            HelpGuideNodeState.Unavailable => Unavailable,
            HelpGuideNodeState.Available => Available,
            HelpGuideNodeState.Purchased => Purchased,
            _ => Godot.Colors.Magenta,
        };

    public static Color Unavailable = Godot.Colors.Black;
    public static Color Available = Godot.Colors.Gray;
    public static Color Purchased = Godot.Colors.White;
}
