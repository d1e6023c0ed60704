/*
 * Shows the repair progress panel for one spaceship system. Init caches the child nodes and five
 * price widgets and stores the system data, so it must run before Refresh or Process. Refresh then
 * shows either the fixed view or the broken view with its material costs. Process, when called
 * each frame by the owner, shows a tooltip for the hovered price and opens the guide on a left
 * click.
 */
using MessagePack;
using Godot;
using System;
using System.Collections.Generic;
using Atomcraft;

namespace Atomcraft;

public partial class SpaceshipSystemProgressWindow : Control
{
	private NinePatchRect NinePatchRect;
	private Label LabelTitle;
	private Label LabelXofY;
	private Label LabelFixed;
	private Label LabelInFullGame;
	private List<UIPrice> PriceDisplays;
	
	private Control Costs;
	private Control Fixed;
	private Control Broken;
	private Control NotInDemo;
	
	private SpaceshipSystemData SpaceshipSystemData;

	public SpaceshipSystemProgressWindow Init(SpaceshipSystemData spaceshipSystemData)
	{
		SpaceshipSystemData = spaceshipSystemData;

		NinePatchRect = GetNode<NinePatchRect>("NinePatchRect");
		LabelTitle = GetNode<Label>("LabelTitle");
		Fixed = GetNode<Control>("Fixed");
		LabelFixed = Fixed.GetNode<Label>("LabelFixed");
		Broken = GetNode<Control>("Broken");
		LabelXofY = Broken.GetNode<Label>("LabelXofY");
		NotInDemo = GetNode<Control>("NotInDemo");
		LabelInFullGame = NotInDemo.GetNode<Label>("LabelInFullGame");
		Costs = Broken.GetNode<Control>("Costs");
		PriceDisplays = new List<UIPrice>();
		// Exactly five slots, Price1 to Price5, are looked up, which matches the fixed "/ 5" shown
		// by Refresh.
		for(int i = 1; i <= 5; i++)
		{
			UIPrice priceDisplay = Costs.GetNode<UIPrice>($"Price{i}");
			priceDisplay.Init();
			PriceDisplays.Add(priceDisplay);
		} 
		
		OnLocalizationChanged();
		
		return this;
	}
	
	public void OnLocalizationChanged()
	{
		LabelTitle.Text = Tr(SpaceshipSystemData.LocIdTitle);
		LabelFixed.Text = Tr(SpaceshipSystemData.LocIdFixed);
		LabelInFullGame.Text = Tr(SpaceshipSystemData.LocIdInFullGame);
	}

	public void Refresh(bool isFixed)
	{
		// Labels are re-translated on every refresh, so the text follows the current locale even
		// if OnLocalizationChanged was not called separately.
		OnLocalizationChanged();
		
		Fixed.Visible = isFixed;
		Broken.Visible = !isFixed;
		NotInDemo.Visible = false;
		
		if (Broken.Visible)
		{
			// For example, CostsRequired of 3 shows "3 / 5".
			LabelXofY.Text = $"{SpaceshipSystemData.CostsRequired} / 5";

			for (int i = 0; i < PriceDisplays.Count; i++)
			{
				UIPrice priceDisplay = PriceDisplays[i];
				// Slots beyond the listed costs, or whose material id does not resolve, are
				// hidden; with three costs, slots 3 and 4 are hidden.
				if (i < SpaceshipSystemData.CostMaterialTypeIds.Count)
				{
					MaterialCost materialCost = SpaceshipSystemData.CostMaterialTypeIds[i];
					BaseMaterial mat = Materials.TryGetBaseMaterial(materialCost.MaterialTypeId);
					if (mat != null)
					{
						priceDisplay.SetPrice(new MaterialCost(){MaterialTypeId = materialCost.MaterialTypeId, Amount = materialCost.Amount});
						priceDisplay.Visible = true;
					}
					else
					{
						priceDisplay.Visible = false;
					}
				}
				else
				{
					priceDisplay.Visible = false;
				}
			}
		}
	}
	
	public void Process(float delta)
	{
		if (Broken.Visible)
		{
			foreach (var priceDisplay in PriceDisplays)
			{
				// Price rects are relative to their parent Costs, so the mouse is measured in
				// Costs' local space.
				Vector2 mousePos = Costs.GetLocalMousePosition();
				if (priceDisplay.GetRect().HasPoint(mousePos))
				{
					Gameplay.Tooltip.Show(priceDisplay.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
					
					// This is true only on the frame the action is first pressed, so holding the
					// button does not reopen the guide every frame.
					if (Input.IsActionJustPressed("LMB"))
					{
						short materialTypeId = priceDisplay.MaterialCost.MaterialTypeId;
						BaseMaterial mat = Materials.TryGetBaseMaterial(materialTypeId);
						if (mat != null)
						{
							GuideWindow.OpenToMaterial(HubTab.Guide, materialTypeId);
						}
					}
				}
			}
		}
	}
}
