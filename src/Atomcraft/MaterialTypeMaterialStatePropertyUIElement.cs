using Godot;

namespace Atomcraft
{
    public partial class MaterialTypeMaterialStatePropertyUIElement : Control
    {

    }
}
