/*
 * Shows one base material as a small icon with an optional amount label, and reports mouse hover
 * to HoverSystem. Init must run before SetBaseMaterial or Process, because it resolves the child
 * nodes and connects the hover signals.
 */
using Godot;

namespace Atomcraft
{
    public partial class FormulaUIElement : Control
    {
        private Label Label;
        public MaterialIconSmall MaterialIconSmall { get; private set; }

        private void OnMouseEntered()
        {
            HoverSystem.SetHoveredControl(this);
        }

        private void OnMouseExited()
        {
            HoverSystem.UnhoverControl(this);
        }

        public void Init()
        {
            // The label is optional. When it is absent, SetBaseMaterial only updates the icon.
            Label = GetNodeOrNull<Label>("Label");
            MaterialIconSmall = GetNode<MaterialIconSmall>("MaterialIconSmall").Init();

            Connect(Control.SignalName.MouseEntered, new Callable(this, MethodName.OnMouseEntered));
            Connect(Control.SignalName.MouseExited, new Callable(this, MethodName.OnMouseExited));
        }

        public void SetBaseMaterial(short baseMaterialTypeId, int amount)
        {
            if (Label != null) Label.Text = amount.ToString();
            MaterialIconSmall.SetBaseMaterial(baseMaterialTypeId, amount);
        }

        public void Process(float elapsed)
        {
            MaterialIconSmall.Process(elapsed);
        }
    }
}
