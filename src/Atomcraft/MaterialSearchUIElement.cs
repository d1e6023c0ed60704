/*
 * A clickable row showing one material's slot, localized name and formula, used either in a recipe
 * list or in a material picker. Init must run first: it fetches the child nodes, wires the button
 * events and clears the row. GuiInput records which mouse button went down, and the Pressed
 * handler acts on that record. In recipe mode, left opens the guide and right opens the inventory
 * at the material; in any other mode the material goes to the selection window.
 */
using System;
using Godot;
using MessagePack;
using Array = Godot.Collections.Array;
using static Log;

namespace Atomcraft;

public partial class MaterialSearchUIElement : Control
{
    public short MaterialId { get; private set; }
    InventorySlot Slot;
    LocalizedLabel Label;
    Button Button;
    MaterialSearchUIElementType Type;

    /// <summary>
    /// Static, so one value is shared by every row. It holds the last left or right press seen by
    /// any row, and other buttons leave it unchanged.
    /// </summary>
    static MouseButton MouseButtonPressed;

    void OnMouseEntered() => HoverSystem.SetHoveredControl(this);

    void OnMouseExited() => HoverSystem.UnhoverControl(this);

    /// <summary>
    /// Returns this so creation and Init can be chained.
    /// </summary>
    public MaterialSearchUIElement Init(
        MaterialSearchUIElementType type)
    {
        Type = type;

        Slot = GetNode<InventorySlot>("Slot");
        Slot.Init(-1, false);

        Label = GetNode<LocalizedLabel>("Label");
        Button = GetNode<Button>("Button");

        Button.Pressed += OnButtonPressed;
        Button.GuiInput += OnButtonGuiInput;
        Button.MouseEntered += OnMouseEntered;
        Button.MouseExited += OnMouseExited;

        Clear();

        return this;
    }

    void OnButtonGuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseButton mouseEvent && mouseEvent.Pressed)
        {
            if (mouseEvent.ButtonIndex == MouseButton.Left)
            {
                MouseButtonPressed = MouseButton.Left;
            }
            else if (mouseEvent.ButtonIndex == MouseButton.Right)
            {
                MouseButtonPressed = MouseButton.Right;
            }
        }
    }

    public void OnButtonPressed()
    {
        // Until a left or right press has been recorded, the static value is the enum default, and
        // recipe mode does nothing.
        if (Type == MaterialSearchUIElementType.Recipe)
        {
            if (MouseButtonPressed == MouseButton.Left)
            {
                GuideWindow.SetMaterialId(MaterialId);
            }
            else if (MouseButtonPressed == MouseButton.Right)
            {
                InventoryWindow.OpenToMaterial(MaterialId);
            }
        }
        else
        {
            Gameplay.SelectMaterialWindow.SetCurrentMaterial(
                MaterialId);
        }
    }

    public void OnLocalizationChanged()
    {
        Label.OnLocalizationChanged();

        Slot.OnLocalizationChanged();
    }

    /// <summary>
    /// -1 marks an empty row: the slot is hidden and the label blanked.
    /// </summary>
    public void Clear()
    {
        MaterialId = -1;
        Slot.Hide();
        Label.Text = "";
    }

    public void SetMaterial(
        short materialId)
    {
        MaterialId = materialId;

        var baseMaterial = Materials.TryGetBaseMaterial(
            materialId);
        // For an unknown id, MaterialId is still set but the label shows an error and the slot is
        // left as it was.
        if (baseMaterial == null)
        {
            GD.PrintErr("Material not found for MaterialSearchUIElement: " + materialId);
            Label.Text = "Material not found for " + materialId;
            return;
        }

        // The amount is read from the local player snapshot once, at the time of this call.
        Slot.Update(materialId, Game.LocalPlayerSnapshot.GetAmountOfMaterial(materialId));
        Slot.Show();

        // Name and formula go on two lines, with digits in the formula passed through
        // ReplaceDigitsWithSubscript.
        Label.Text =
            baseMaterial.GetLocalizedNameWithBackup() + "\n" +
            Utils.ReplaceDigitsWithSubscript(baseMaterial.Formula);
    }
}
