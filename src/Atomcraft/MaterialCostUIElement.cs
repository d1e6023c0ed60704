/*
 * MaterialCost pairs a material type id with an amount and formats it for tooltips.
 * MaterialCostUIElement shows up to three such costs in its Price_1 to Price_3 child nodes, spaces
 * them by how many there are, and marks each one with a checkmark if the local player can afford
 * it. Init must run before Show, and Show stores the dictionary that CanAfford later checks.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public struct MaterialCost
{
	public short MaterialTypeId;
	public int Amount;

	public MaterialCost(short materialTypeId, int amount)
	{
		MaterialTypeId = materialTypeId;
		Amount = amount;
	}

	/// <summary>
	/// Scales the amount for a whole stack, e.g. 5 per item with a stack of 10 gives 50.
	/// </summary>
	public MaterialCost TimesStackSize(int stackSize)
	{
		return new MaterialCost(MaterialTypeId, Amount * stackSize);
	}

	public string GetCostStringForTooltip()
	{
		var material = Utils.ToMaterial(MaterialTypeId);
		var localizedMaterialName = material.GetLocalizedNameWithBackup();
		// With a local player the text reads owned/needed, e.g. "Iron 3/10"; without one it is
		// just the needed amount, e.g. "Iron x10".
		if (Atomcraft.Game.LocalPlayerSnapshot != null)
		{
			var materialAmountInInventory = Atomcraft.Game.LocalPlayerSnapshot.GetAmountOfMaterial(MaterialTypeId);
			return $"{localizedMaterialName} {Utils.GetMaterialAmountString(materialAmountInInventory)}/{Utils.GetMaterialAmountString(Amount)}";
		}
		else
		{
			return $"{localizedMaterialName} x{Utils.GetMaterialAmountString(Amount)}";
		}
	}
}

/// <summary>
/// Represents a cost of 1 to 3 items.
/// </summary>
public partial class MaterialCostUIElement : Control
{
	public List<UIPrice> UIPrices { get; private set; } = null!;
	public Dictionary<short, int> Costs { get; private set; } = null!;

	/// <summary>
	/// Slot x positions: one price sits at 110, two at 55 and 165, and three at 0, 110 and 220.
	/// </summary>
	const float X_1_OF_1 = 110;
	const float X_1_OF_2 = 110 - 110f / 2;
	const float X_2_OF_2 = 110 + 110f / 2;	
	const float X_1_OF_3 = 0;
	const float X_2_OF_3 = 110;
	const float X_3_OF_3 = 110 + 110f;

	public MaterialCostUIElement Init()
	{
		UIPrices = [];

		for (int i = 0; i < 3; i++)
		{
			var uiPrice = GetNode<UIPrice>($"Price_{i + 1}").Init();
			uiPrice.Init();
			UIPrices.Add(uiPrice);
		}

		return this;
	}

	public void OnLocalizationChanged()
	{
		foreach (var uiPrice in UIPrices)
		{
			uiPrice.OnLocalizationChanged();
		}
	}

	/// <summary>
	/// Under three prices, any index other than 0 or 1 gets the third slot; counts other than 1 to
	/// 3 fall back to the single centered slot.
	/// </summary>
	float GetXPositionForPrice(int index, int totalCount)
	{
		switch (totalCount)
		{
			case 1:
				return X_1_OF_1;
			case 2:
				return index == 0 ? X_1_OF_2 : X_2_OF_2;
			case 3:
				switch (index)
				{
					case 1:
						return X_2_OF_3;
					case 0:
						return X_1_OF_3;
				}
				return X_3_OF_3;
		}

		return X_1_OF_1;
	}

	public bool CanAfford()
	{
		if (Atomcraft.Game.LocalPlayerSnapshot == null)
		{
			return false;
		}

		// Costs stays null until Show has been called.
		if (Costs == null)
		{
			return false;
		}

		// Every entry must be affordable, so one failure returns false, while an empty dictionary
		// returns true.
		foreach (var costAmount in Costs)
		{
			var materialTypeId = costAmount.Key;
			var amount = costAmount.Value;

			var canAfford = Atomcraft.Game.LocalPlayerSnapshot.CanAffordMaterialCost(new MaterialCost { MaterialTypeId = materialTypeId, Amount = amount });
			if (!canAfford)
			{
				return false;
			}
		}

		return true;
	}

	public void Show(Dictionary<short, int> costs)
	{
		Costs = costs;

		foreach (var uiPrice in UIPrices)
		{
			uiPrice.Visible = false;
		}

		var costCount = costs.Count;
		// Only three price slots exist, so extra costs are logged and left unshown.
		if (costCount > 3)
		{
			GD.PrintErr("More than 3 costs provided to MaterialCostUIElement.Show - this should never happen!");
			costCount = 3;
		}

		for (var i = 0; i < costCount; i++)
		{
			UIPrices[i].Visible = true;
			UIPrices[i].Position = new Vector2(GetXPositionForPrice(i, costCount), UIPrices[i].Position.Y);
		}

		// Slots are filled in dictionary enumeration order, and the loop stops once all slots are
		// used.
		var index = 0;
		foreach (var costAmount in costs)
		{
			var materialTypeId = costAmount.Key;
			var amount = costAmount.Value;

			var material = Utils.ToMaterial(materialTypeId);
			UIPrices[index].SetPrice(new MaterialCost { MaterialTypeId = materialTypeId, Amount = amount });
			if (Atomcraft.Game.LocalPlayerSnapshot != null)
			{
				var canAfford = Atomcraft.Game.LocalPlayerSnapshot.CanAffordMaterialCost(UIPrices[index].MaterialCost);
				UIPrices[index].ShowCheckmark(canAfford);
			}
			else
			{
				UIPrices[index].ShowCheckmark(false);
			}

			index++;
			if (index >= UIPrices.Count)
			{
				break;
			}
		}
	}
}
