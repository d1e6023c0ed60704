using Godot;


namespace Atomcraft;


public partial class UIAchievement : TextureRect
{
}
