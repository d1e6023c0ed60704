using Godot;
using Mivolin;

public partial class HUDToolbar : Node
{
}
