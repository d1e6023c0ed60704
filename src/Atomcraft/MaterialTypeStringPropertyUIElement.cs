using Godot;

namespace Atomcraft
{
    public partial class MaterialTypeStringPropertyUIElement : Control
    {

    }
}
