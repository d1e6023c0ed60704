using Godot;


namespace Atomcraft;


public partial class UIQuest : Control
{
}
