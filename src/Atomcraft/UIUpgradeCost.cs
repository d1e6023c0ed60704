/*
 * Shows one material cost as a price widget plus a material name. Init fetches the child nodes and
 * must run before SetPrice, which updates the affordability checkmark, the name and the price.
 */
using Godot;

namespace Atomcraft;

public partial class UIUpgradeCost : Control
{
	public UIPrice Price { get; private set; }

	private LocalizedLabel LabelMaterialName;

	public bool IsHovered
	{
		get
		{
			// Tests the mouse position, in the price region's local space, against a rectangle
			// spanning the region's size.
			return new Rect2(Vector2.Zero, Price.Region.Size).HasPoint(Price.Region.GetLocalMousePosition());
		}
	}

	public MaterialCost MaterialCost => Price.MaterialCost;

	public void Init()
	{
		var hcontainer = GetNode<HBoxContainer>("HBoxContainer");
		Price = hcontainer.GetNode<UIPrice>("Price_1");
		Price.Init();

		LabelMaterialName = hcontainer.GetNode<LocalizedLabel>("Label").Init("");
	}

	public void OnLocalizationChanged()
	{
		LabelMaterialName.OnLocalizationChanged();
	}

	public void SetPrice(MaterialCost cost)
	{
		if (Game.LocalPlayerSnapshot != null)
		{
			bool canAfford = Game.LocalPlayerSnapshot.CanAffordMaterialCost(cost);
			Price.ShowCheckmark(canAfford);
		}
		else
		{
			Price.ShowCheckmark(false);
		}

		// Falls back to "Unknown" when the material id resolves to nothing.
		LabelMaterialName.Text = Utils.ToMaterial(cost.MaterialTypeId)?.GetLocalizedNameWithBackup() ?? "Unknown";
		Price.SetPrice(cost);

		Visible = true;
	}
}
