using Godot;

public partial class CharacterSelect : Node
{
}
