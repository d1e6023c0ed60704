using Godot;

namespace Atomcraft;

/// <summary>
/// Plain holder for one ToolType value, with no behaviour.
/// </summary>
public class NPCBuyable
{
    public ToolType ToolType;
}
