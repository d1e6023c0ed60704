/*
 * Shows the icon for a material's phase of matter, picking one of four child texture rects. Init
 * must run before SetBaseMaterial, since it fetches the child nodes.
 */
using Godot;

namespace Atomcraft;

public partial class PhaseOfMatterUIElement : Control
{
    private TextureRect Solid;
    private TextureRect Liquid;
    private TextureRect Gas;
    private TextureRect Mechanical;

    public PhaseOfMatterUIElement Init()
    {
        Solid = GetNode<TextureRect>("Solid");
        Liquid = GetNode<TextureRect>("Liquid");
        Gas = GetNode<TextureRect>("Gas");
        Mechanical = GetNode<TextureRect>("Mechanical");
        return this;
    }

    public void SetBaseMaterial(BaseMaterial baseMaterial)
    {
        // A null material hides all four icons.
        if (baseMaterial == null)
        {
            Solid.Visible = false;
            Liquid.Visible = false;
            Gas.Visible = false;
            Mechanical.Visible = false;
            return;
        }

        // Mechanical materials show only the mechanical icon, whatever their State.
        if (baseMaterial.IsMechanical)
        {
            Mechanical.Visible = true;
            Solid.Visible = false;
            Liquid.Visible = false;
            Gas.Visible = false;
        }
        else
        {
            Mechanical.Visible = false;
            // At most one of these three is shown; a State such as Static matches none of them, so
            // all icons stay hidden.
            Solid.Visible = baseMaterial.State == MaterialState.Solid;
            Liquid.Visible = baseMaterial.State == MaterialState.Liquid;
            Gas.Visible = baseMaterial.State == MaterialState.Gas;
        }
    }
}
