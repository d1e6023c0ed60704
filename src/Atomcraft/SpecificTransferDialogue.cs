/*
 * Shows a dialog for moving a chosen amount of one material between the local spaceship and the
 * local player snapshot. Init must run first: it finds the child nodes, hooks up the buttons and
 * the entry's text handler, and creates the icon image and texture. OnOpen then sets the material,
 * resets the amount to 1, paints the icon and shows the dialog. Each transfer button moves the
 * typed amount, capped by what the source side holds, and calls Refresh to rewrite the entry and
 * both counts. OnClose refreshes the inventory search results and hides the dialog.
 */
using Godot;
using System.Linq;
using System.Collections.Generic;
using MessagePack;

namespace Atomcraft;

public partial class SpecificTransferDialogue : Control
{
    #region variables
    Button ButtonClose;
    Button ButtonTransferToPlayer;
    Button ButtonTransferToShip;
    LocalizedLabel LabelMaterialName;
    LocalizedLabel LabelShipCount;
    LocalizedLabel LabelPlayerCount;
    LocalizedNumberEntry LocalizedNumberEntry;
    Sprite2D Icon;
    Image Image;
    ImageTexture ImageTexture;
    /// <summary>
    /// Side length in pixels of the square icon image; OnOpen's loops cover columns and rows 0 to
    /// WIDTH-1.
    /// </summary>
    private const int WIDTH = 8;
    private short MaterialTypeId;
    private string MaterialTypeLocalizedName;
    /// <summary>
    /// Requested transfer count. OnOpen sets it to 1 and the entry's text handler updates it.
    /// </summary>
    private int Amount;

    #endregion

    #region methods

    public SpecificTransferDialogue Init()
    {
        LabelMaterialName = GetNode<LocalizedLabel>("LabelMaterialName").Init("");
        LabelShipCount = GetNode<LocalizedLabel>("LabelShipCount").Init("");
        LabelPlayerCount = GetNode<LocalizedLabel>("LabelPlayerCount").Init("");

        ButtonClose = GetNode<Button>("CloseButton");
        ButtonTransferToPlayer = GetNode<Button>("ButtonLeft");
        ButtonTransferToShip = GetNode<Button>("ButtonRight");

        ButtonClose.Pressed += OnButtonClosePressed;
        ButtonTransferToPlayer.Pressed += OnButtonTransferToPlayerPressed;
        ButtonTransferToShip.Pressed += OnButtonTransferToShipPressed;

        LocalizedNumberEntry = GetNode<LocalizedNumberEntry>("LocalizedNumberEntry").Init("");

        // If the text does not parse, such as an empty entry, Amount keeps its previous value.
        // Negative text like "-3" parses and is stored, and both transfer buttons then refuse it.
        LocalizedNumberEntry.TextChanged += () =>
        {
            var parsed = int.TryParse(LocalizedNumberEntry.Text, out int newCount);
            if (parsed)
            {
                Amount = newCount;
            }
            else
            {
                GD.PrintErr("SpecificTransferDialogue->LocalizedNumberEntry->TextChanged: failed to parse new text as int: "
                    + LocalizedNumberEntry.Text);
            }
        };

        Icon = GetNode<Sprite2D>("Icon");
        // Created once and reused by every OnOpen, which overwrites all of its pixels.
        Image = Image.CreateEmpty(WIDTH, WIDTH, false, Image.Format.Rgba8);
        ImageTexture = new ImageTexture();
        ImageTexture.CreateFromImage(Image);
        Icon.Texture = ImageTexture;

        return this;
    }

    public void OnOpen(short materialTypeId)
    {
        MaterialTypeId = materialTypeId;
        Amount = 1;

        BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(materialTypeId);
        // An unknown id hides the dialog and returns before the icon and name are touched, so they
        // keep the previous material's contents.
        if (baseMaterial == null)
        {
            GD.PrintErr("ShipInventoryMaterialUIElement->Show: couldn't find material type id " + materialTypeId);
            Visible = false;
            return;
        }
        MaterialTypeLocalizedName = baseMaterial.GetLocalizedNameWithBackup();
        LabelMaterialName.Text = MaterialTypeLocalizedName;

        // Visits every pixel and samples colours at the current Gameplay.AnimTick, so the icon is
        // painted once per open. Pixels with no colour become transparent, so no colour from an
        // earlier material is left behind.
        for (int y = WIDTH - 1; y >= 0; --y)
            for (int x = 0; x < WIDTH; ++x)
                if (baseMaterial != null && MaterialColorIndex.TryGetColor((short)MaterialTypeId, x, y,
                        Gameplay.AnimTick, out Color color))
                    Image.SetPixel(x, y, color);
                else
                    Image.SetPixel(x, y, Colors.Transparent);

        // Swaps in a new texture built from the freshly painted image.
        Icon.Texture = ImageTexture.CreateFromImage(Image);
        LocalizedNumberEntry.GrabFocus();
        Refresh();

        Show();
    }

    public void OnClose()
    {
        SpaceshipInventory.RefreshAllSearchResults();
        Hide();
    }

    public void OnLocalizationChanged()
    {
        // Overwrites the name and count labels with translated captions. Refresh restores the
        // counts, but the material name stays this way until the next OnOpen.
        LabelMaterialName.Text = Tr("SPACESHIP_INVENTORY_MATERIAL_NAME");
        LabelShipCount.Text = Tr("SPACESHIP_INVENTORY_SHIP_COUNT");
        LabelPlayerCount.Text = Tr("SPACESHIP_INVENTORY_PLAYER_COUNT");
        LocalizedNumberEntry.OnLocalizationChanged();
    }

    private void OnButtonClosePressed()
    {
        GD.Print("SpaceshipInventory->SpecificTransferDialogue->OnButtonClosePressed");
        // Closing goes through Game.UI.OnPressedBack; OnClose is not called directly here.
        Game.UI.OnPressedBack();
    }

    private void OnButtonTransferToPlayerPressed()
    {
        var amountShip = Game.LocalSpaceship.GetAmountOfMaterial(MaterialTypeId);
        if (amountShip <= 0)
        {
            GD.PrintErr("No material to transfer to player.");
            return;
        }
        if (Amount <= 0)
        {
            GD.PrintErr("Transfer amount must be positive.");
            return;
        }
        // For example, Amount 10 with 4 on the ship moves 4. Amount itself stays 10, so Refresh
        // shows 10 again.
        var transferAmount = Mathf.Min(Amount, amountShip);
        // Removes from the source before adding to the destination.
        Game.LocalSpaceship.Remove(MaterialTypeId, transferAmount);
        Game.LocalPlayerSnapshot.AddMaterialPrioritizingExistingStacks(MaterialTypeId, transferAmount);
        Refresh();
    }

    private void OnButtonTransferToShipPressed()
    {
        var amountPlayer = Game.LocalPlayerSnapshot.GetAmountOfMaterial(MaterialTypeId);
        if (amountPlayer <= 0)
        {
            GD.PrintErr("No material to transfer to ship.");
            return;
        }
        if (Amount <= 0)
        {
            GD.PrintErr("Transfer amount must be positive.");
            return;
        }
        // Same cap as the other direction, limited by the player's holdings.
        var transferAmount = Mathf.Min(Amount, amountPlayer);
        Game.LocalPlayerSnapshot.Remove(MaterialTypeId, transferAmount);
        Game.LocalSpaceship.AddMaterial(MaterialTypeId, transferAmount);
        Refresh();
    }

    private void Refresh()
    {
        LocalizedNumberEntry.Text = Amount.ToString();
        // Puts the caret at the end of the last line so typing continues after the rewritten
        // number.
        var lastLine = LocalizedNumberEntry.GetLineCount() - 1;
        var lastLineLength = LocalizedNumberEntry.GetLine(lastLine).Length;
        LocalizedNumberEntry.SetCaretLine(lastLine);
        LocalizedNumberEntry.SetCaretColumn(lastLineLength);
        var playerTotal = Game.LocalPlayerSnapshot.GetAmountOfMaterial(MaterialTypeId);
        var shipTotal = Game.LocalSpaceship.GetAmountOfMaterial(MaterialTypeId);
        LabelShipCount.Text = shipTotal.ToString();
        LabelPlayerCount.Text = playerTotal.ToString();
        // Recomputes the player's weight after each refresh, since a transfer may have changed the
        // player's totals.
        Simulation.RecalculateWeight(Game.LocalPlayerSnapshot);
    }

    #endregion methods

}
