/*
 * Empty control whose Init does nothing.
 */
using Godot;

namespace Atomcraft;

public partial class HelpBuffer : Control
{

    public void Init() { }
    
}
