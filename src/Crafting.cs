/*
 * A Control whose Init method has an empty body.
 */
using Godot;

public partial class Crafting : Control
{
    public void Init()
    {
        
    }
}
