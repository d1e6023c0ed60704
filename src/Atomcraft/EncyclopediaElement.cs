/*
 * A periodic-table cell: Init records the element index, resolves its material type id through
 * Groupings.AllElements and Materials, caches the child controls and wires the button. Refresh
 * then paints colour, subscripted formula and number from that material, so Init must run first. A
 * press asks the parent EncyclopediaPeriodicTable to show this element.
 */
using Godot;

namespace Atomcraft;

public partial class EncyclopediaElement : Control
{
    private Button Button;
    private ColorRect ColorRect;
    private Label LabelSymbol;
    private Label LabelNumber;
    public int ElementId { get; private set; }
    public short MaterialTypeId { get; private set; }

    /// <summary> Returns from Materials.TryGetBaseMaterial(MaterialTypeId). </summary>
    public BaseMaterial MaterialType => Materials.TryGetBaseMaterial(MaterialTypeId);

    public void Init(int elementId)
    {
        ElementId = elementId;
        MaterialTypeId = Materials.ToMaterialTypeId(Groupings.AllElements[elementId]);

        var _ = MaterialType;
        
        Button = GetNode<Button>("Button");
        Button.Connect("pressed", new Callable(this, nameof(OnButtonPressed)));

        ColorRect = GetNode<ColorRect>("ColorRect");
        LabelSymbol = GetNode<Label>("LabelSymbol");
        LabelNumber = GetNode<Label>("LabelNumber");
    }

    public void Refresh()
    {
        // MaterialType performs a fresh lookup on every access, so it is read once here and reused
        // for both fields.
        var materialType = MaterialType;
        ColorRect.Color = materialType.Color;
        LabelSymbol.Text = materialType.Formula.ReplaceDigitsWithSubscript();
        // Zero-based index shown one-based: index 0 displays 1.
        LabelNumber.Text = $"{ElementId+1}"; //its not the material type id
    }

    public void OnButtonPressed()
    {
        GetParent<EncyclopediaPeriodicTable>().ShowAtom(ElementId);
    }
}
