/*
 * Describes one deal as a tool name plus its material costs. CanBuy needs every cost covered by
 * the local player's stock and free equipment space, so an empty cost list needs only space.
 */
using System.Collections.Generic;

namespace Atomcraft;

public class NPCSuperDealSettings
{
    public string OutputToolTypeName;
    public List<MaterialCost> InputMaterialCosts = new();

    public bool CanBuy()
    {
        bool canBuyMaterials = true;
        foreach (var cost in InputMaterialCosts)
        {
            if (Game.LocalPlayerSnapshot.GetAmountOfMaterial(cost.MaterialTypeId) < cost.Amount)
            {
                canBuyMaterials = false;
                break;
            }
        }

        bool inventorySpace = false;
        if (Game.LocalPlayerSnapshot.HasSpaceForEquipment())
        {
            inventorySpace = true;
        }
        return canBuyMaterials && inventorySpace;
    }
}
