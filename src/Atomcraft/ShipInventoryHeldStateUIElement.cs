/*
 * Shows and toggles whether one base material is marked held in the local player's spaceship
 * inventory save data. Init must run first, since it fetches the child TextureRect that Refresh
 * writes to and hooks up the press handler.
 */
using Godot;

namespace Atomcraft;

public partial class ShipInventoryHeldStateUIElement : Button
{
    private TextureRect TextureRect;

    private string MaterialTypeName;

    public ShipInventoryHeldStateUIElement Init()
    {
        TextureRect = GetNode<TextureRect>("TextureRect");

        Pressed += OnPressed;

        return this;
    }

    private void OnPressed()
    {
        Game.LocalPlayerSaveData.ToggleSpaceshipInventoryHeldMaterialStatus(MaterialTypeName);
        Refresh();
    }

    public void SetBaseMaterial(BaseMaterial baseMaterial)
    {
        MaterialTypeName = baseMaterial.Name;
        Refresh();
    }

    private void Refresh()
    {
        // Until SetBaseMaterial has run there is no name to look up, so the icon is left as it is.
        if (string.IsNullOrEmpty(MaterialTypeName))
            return;

        bool held = Game.LocalPlayerSaveData.GetSpaceshipInventoryHeldMaterialStatus(MaterialTypeName);

        TextureRect.Texture = held ? Textures.HeldStateOn : Textures.HeldStateOff;
        TextureRect.Modulate = held ? Colors.White : Colors.Gray;
    }
}
