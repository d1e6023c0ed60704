using Godot;

namespace Atomcraft
{
    public partial class MaterialTypeIntPropertyUIElement : Control
    {

    }
}
