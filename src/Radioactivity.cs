using Godot;

public partial class Radioactivity : Node
{
    
}
