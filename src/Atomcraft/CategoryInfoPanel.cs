/*
 * Singleton panel that shows a category's icon, its localized title and description, and its
 * prices. Init registers this node as the instance and returns it, or returns null if an instance
 * already exists. The static SetCategory then fills in whichever instance was registered.
 */
namespace Atomcraft;

using System.Collections.Generic;
using Godot;

public partial class CategoryInfoPanel : Control
{
	public Sprite2D Icon;
	public Label LabelTitle;
	public Label LabelDescription;
	public List<UIPrice> Prices;

	public static CategoryInfoPanel Instance { get; private set; }

	public CategoryInfoPanel Init()
	{
		if (Instance is not null)
		{
			GD.PrintErr($"{nameof(CategoryInfoPanel)} instance already exists!");
			return null;
		}

		Instance = this;
		Icon = GetNode<Sprite2D>("Icon");
		LabelTitle = GetNode<Label>("LabelTitle");
		LabelDescription = GetNode<Label>("LabelDescription");
		Prices = new List<UIPrice>();
		return this;
	}

    public static void SetCategory(CraftableCategory category)
	{
		if (category is null)
		{
			GD.PrintErr("Category is null.");
			return;
		}

		Instance.Icon.Texture = category.Icon;
		Instance.LabelTitle.Text = Instance.Tr(category.LocIdTitle);
		Instance.LabelDescription.Text = Instance.Tr(category.LocIdDescription);

		// The loop runs once per price widget, so costs beyond the widget count are not shown and
		// any extra widgets are hidden.
		for (int i = 0; i < Instance.Prices.Count; i++)
		{
			if (i < category.Costs.Count)
			{
				Instance.Prices[i].Show();
				Instance.Prices[i].SetPrice(category.Costs[i]);
			}
			else
			{
				Instance.Prices[i].Hide();
			}
		}
	}
}
