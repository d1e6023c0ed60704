using Godot;

namespace Atomcraft
{
    public partial class MaterialTypeDecaySettingsPropertyUIElement : Control
    {

    }
}
