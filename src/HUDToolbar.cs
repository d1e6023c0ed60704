using Godot;
using Atomcraft;

public partial class HUDToolbar : Node
{
}
