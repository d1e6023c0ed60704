using Godot;

namespace Atomcraft
{
    public partial class MaterialTypeEnumPropertyUIElement : Control
    {

    }
}
