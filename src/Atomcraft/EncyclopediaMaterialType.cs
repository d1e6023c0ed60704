/*
 * A clickable encyclopedia entry for one material type. It shows the material's colour, and shows
 * its name only if the material has been discovered in the current world. Init must run before
 * SetMaterialType because it looks up the child nodes that SetMaterialType writes to. When
 * pressed, it passes its stored ID to the encyclopedia tab for its stored state.
 */
using Godot;

namespace Atomcraft;


public partial class EncyclopediaMaterialType : Control
{
    private ColorRect ColorRect;
    private Label Label;
    private Button Button;
    private MaterialState MaterialState;

    /// <summary>
    /// Stays -1 until SetMaterialType assigns a real ID.
    /// </summary>
    public short MaterialTypeID { get; private set; } = -1;

    public void Init()
    {
        ColorRect = GetNode<ColorRect>("ColorRect");
        Label = GetNode<Label>("Label");
        Button = GetNode<Button>("Button");

        Button.Connect(Button.SignalName.Pressed, new Callable(this, nameof(OnButtonPressed)));
    }

    public void SetMaterialType(short materialTypeID)
    {
        MaterialTypeID = materialTypeID;
        bool isDiscovered = Utils.IsDiscoveredInThisWorld(MaterialTypeID);
        var material = Utils.ToMaterial(MaterialTypeID);
        ColorRect.Color = material.Color;
        // An undiscovered material still shows its true colour, but its name is hidden behind
        // question marks.
        Label.Text = isDiscovered ? material.Name : "?????";
    }

    public void SetMaterialState(MaterialState materialState)
    {
        MaterialState = materialState;
    }

    public void OnButtonPressed()
    {
        Encyclopedia.GetTabForState(MaterialState).OnMaterialSelected(MaterialTypeID);
    }
}
