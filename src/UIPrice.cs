/*
 * Shows one material cost as a formatted amount beside a pixel tinted with the material's color.
 * Init must run first: it looks up every child node and leaves the control hidden with no outline.
 * SetPrice then stores the cost, fills the label and pixel, and makes the control visible. A
 * checkmark or X marks the price, hovering is tested against the Region child, and the tooltip
 * text adds the local player's held amount when a player snapshot exists.
 */
using Godot;
using Atomcraft;

public partial class UIPrice : Control
{
    public LocalizedLabel LabelAmount { get; private set; }
    public TextureRect Outline { get; private set; }
    public TextureRect Pixel { get; private set; }
    public TextureRect Checkmark { get; private set; }
    public TextureRect X { get; private set; }
    public Control Region { get; private set; }
    public MaterialCost MaterialCost { get; private set; }

    /// <summary>
    /// A cost whose Amount is zero or below counts as not set.
    /// </summary>
    public bool IsInitialized { get { return MaterialCost.Amount > 0; } }

    public void ShowOutline(bool show)
    {
        Outline.Visible = show;
    }

    public UIPrice Init()
    {
        LabelAmount = GetNode<LocalizedLabel>("LabelAmount").Init("");
        Outline = GetNode<TextureRect>("Outline");
        Pixel = GetNode<TextureRect>("Pixel");
        Checkmark = GetNode<TextureRect>("Checkmark");
        X = GetNode<TextureRect>("X");
        Region = GetNode<Control>("Region");

        Visible = false;
        Outline.Visible = false;

        return this;
    }

    public void OnLocalizationChanged()
    {
        LabelAmount.OnLocalizationChanged();
    }

    public void SetPrice(MaterialCost cost)
    {
        MaterialCost = cost;
        LabelAmount.Text = Utils.GetMaterialAmountString(cost.Amount);
        var mat = Utils.ToMaterial(cost.MaterialTypeId);

        if (mat != null)
        {
            Pixel.Modulate = mat.Color;
        }
        else
        {
            // An unknown material ID is logged and shown as a black pixel rather than stopping the
            // update.
            GD.PrintErr($"Material with ID {cost.MaterialTypeId} not found.");
            Pixel.Modulate = Colors.Black;
        }

        Visible = true;
    }

    /// <summary>
    /// True while the mouse is over Region, whose rect is in this control's coordinates.
    /// </summary>
    public bool IsHovered()
    {
        return Region.GetRect().HasPoint(GetLocalMousePosition());
    }

    public void ShowCheckmark(bool show)
    {
        Checkmark.Visible = show;
        // Checkmark and X are always shown opposite each other.
        X.Visible = !show;
    }

    public string GetCostStringForTooltip()
    {
        string materialName = Utils.ToMaterial(MaterialCost.MaterialTypeId).GetLocalizedNameWithBackup();
        int price = MaterialCost.Amount;

        // Without a local player snapshot, only the material name and price are returned.
        if (Game.LocalPlayerSnapshot != null)
        {
            int has = Game.LocalPlayerSnapshot.GetAmountOfMaterial(MaterialCost.MaterialTypeId);
            return $"{materialName} x{Utils.GetMaterialAmountString(price)}\n{Tr("TOOLTIP_YOU_HAVE")} {Utils.GetMaterialAmountString(has)}";
        }

        return $"{materialName} x{Utils.GetMaterialAmountString(price)}";
    }
}
