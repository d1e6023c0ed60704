using Godot;

namespace Mivolin
{
    public partial class MaterialBarHUD : Control
    {

    }
}
