using Godot;

namespace Atomcraft
{
    public partial class MaterialBarHUD : Control
    {

    }
}
