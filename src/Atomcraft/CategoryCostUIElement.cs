/*
 * Shows one material cost of a category: a price, the material's name and a checkmark that appears
 * when the local player holds enough of it. Init must run before SetCost, because it resolves the
 * child nodes and hides the checkmark.
 */
namespace Atomcraft;

using Godot;

public partial class CategoryCostUIElement : Control
{
	public bool IsUnlocked => Checkmark.Visible;

	private Sprite2D Checkmark;
	private Label LabelTitle;
	private UIPrice Price;

	public void Init()
	{
		Checkmark = GetNode<Sprite2D>("Checkmark");
		LabelTitle = GetNode<Label>("LabelTitle");
		Price = GetNode<UIPrice>("Price");
		Price.Init();
		Checkmark.Visible = false;
	}

	public void SetCost(MaterialCost cost)
	{
		// Set the price.
		Price.SetPrice(cost);

		// Set the title.
		BaseMaterial material = Utils.ToMaterial(cost.MaterialTypeId);
		if (material == null)
		{
			GD.PrintErr($"Material with ID {cost.MaterialTypeId} not found.");
			return;
		}

		LabelTitle.Text = material.Name;

		// Set the checkmark's visibility based on whether the player holds enough of the material.
		if (!Simulation.CurrentState.GetPlayerSnapshot(Game.LocalPlayerId, out var playerSnapshot))
		{
			GD.PrintErr($"Player snapshot for ID {Game.LocalPlayerId} not found.");
			Checkmark.Visible = false;
			return;
		}

		// Equal amounts count as met; for example, holding 5 against a cost of 5 shows the
		// checkmark.
		Checkmark.Visible = playerSnapshot.GetAmountOfMaterial(cost.MaterialTypeId) >= cost.Amount;
	}
}
