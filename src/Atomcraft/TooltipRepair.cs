/*
 * Shows one tooltip at a repairable part, with a title and a list of material costs. Init
 * registers the single instance; a second Init logs an error and returns. Show stores the text to
 * display, then OnLocalizationChanged translates it, so that method must be called again after a
 * language change.
 */
using Godot;
using System.Collections.Generic;


namespace Atomcraft;


public partial class TooltipRepair : Control
{
	public static TooltipRepair Instance { get; private set; }


	static TextureRect Background;
	static string LocIdTitle;
	static string LocIdCost;
	static Label LabelTitle;
	static Label LabelCost;


	public void Init()
	{
		if (Instance != null)
		{
			GD.PrintErr("TooltipRepair.Init - instance already exists");
			return;
		}
		Instance = this;
		Background = GetNode<TextureRect>("Background");
		LabelTitle = GetNode<Label>("LabelTitle");
		LabelCost = GetNode<Label>("LabelCost");
	}


	public static void Show(SpaceshipRepairable repairable)
	{
		Instance.GlobalPosition = repairable.TooltipPosition;
		LocIdTitle = repairable.Settings.LocIdRepairMsg;
		LocIdCost = "";
		foreach (KeyValuePair<short, int> pair in repairable.Settings.RepairCosts)
		{
			// Unknown material ids are logged and skipped.
			BaseMaterial baseMaterial = Materials.TryGetBaseMaterial(pair.Key);
			if (baseMaterial == null)
			{
				GD.PrintErr("TooltipRepair.Show - material not found: " + pair.Key);
				continue;
			}
			LocIdCost += $"{baseMaterial.Name}: {pair.Value}\n";
		}
		// Height grows by 35 per cost beyond the first, so three costs give 120 + 2 * 35 = 190.
		// Skipped materials still count.
		Background.Size = new Vector2(422, 120 + (repairable.Settings.RepairCosts.Count - 1) * 35);
		OnLocalizationChanged();
		Instance.Show();
	}


	public static void OnLocalizationChanged()
	{
		LabelTitle.Text = Instance.Tr(LocIdTitle);
		LabelCost.Text = Instance.Tr(LocIdCost);
	}
}
