/*
 * Singleton panel for unlocking a material category. It lists up to five cost rows and enables the
 * unlock button once at least three rows show their checkmark. Init must run once before the
 * static members are used, because they read Instance; it wires up the button, gathers the rows
 * and sets the localized texts. SetCost stores the category and refreshes the rows. Pressing the
 * button sends an upgrade message for the stored category at the current simulation tick.
 */
namespace Atomcraft;

using System.Collections.Generic;
using Godot;

public partial class CategoryUnlockPanel : Control
{
	public static CategoryUnlockPanel Instance { get; private set; }
	public static bool IsUnlocked
	{
		get
		{
			int unlockedCount = 0;
			foreach (var elem in Instance.CategoryCostUIElements)
				if (elem.IsUnlocked)
					unlockedCount++;
			// Three satisfied costs are enough however many costs the category has; for example, 3
			// of 5 enables the button.
			return unlockedCount >= 3;
		}
	}

	private Label LabelTitle;
	private Label LabelDescription;
	private List<CategoryCostUIElement> CategoryCostUIElements;
	private Button ButtonUnlock;
	private Label LabelUnlockButton;

	private const string LOC_ID_TITLE = "MATERIAL_CATEGORY_UNLOCK_TITLE";
	private const string LOC_ID_DESCRIPTION = "MATERIAL_CATEGORY_UNLOCK_DESCRIPTION";
	private const string LOC_ID_UNLOCK_BUTTON = "MATERIAL_CATEGORY_UNLOCK_BUTTON";

	private CraftableCategory CurrentCategory;

	public void Init()
	{
		if (Instance is not null)
		{
			GD.PrintErr($"{nameof(CategoryUnlockPanel)} instance already exists!");
			return;
		}

		Instance = this;
		LabelTitle = GetNode<Label>("LabelTitle");
		LabelDescription = GetNode<Label>("LabelDescription");
		ButtonUnlock = GetNode<Button>("ButtonUnlock");
		ButtonUnlock.Pressed += OnPressedUnlockButton;
		LabelUnlockButton = ButtonUnlock.GetNode<Label>("Label");
		CategoryCostUIElements = new List<CategoryCostUIElement>();
		// Rows are named CategoryCostUIElement1 to 5 and added in that order, so row i shows cost
		// i in SetCost.
		for (int i = 1; i <= 5; i++)
		{
			CategoryCostUIElement element = GetNode<CategoryCostUIElement>($"CategoryCostUIElement{i}");
			if (element is not null)
			{
				element.Init();
				CategoryCostUIElements.Add(element);
			}
		}

		OnLocalizationChanged();
	}

	public void OnLocalizationChanged()
	{
		LabelTitle.Text = Tr(LOC_ID_TITLE);
		LabelDescription.Text = Tr(LOC_ID_DESCRIPTION);
		LabelUnlockButton.Text = Tr(LOC_ID_UNLOCK_BUTTON);
	}

	public static void SetCost(CraftableCategory category)
	{
		Instance.CurrentCategory = category;
		for (int i = 0; i < Instance.CategoryCostUIElements.Count; i++)
		{
			if (i >= category.Costs.Count)
			{
				Instance.CategoryCostUIElements[i].Visible = false;
				continue;
			}

			Instance.CategoryCostUIElements[i].Visible = true;
			Instance.CategoryCostUIElements[i].SetCost(category.Costs[i]);
		}

		Instance.ButtonUnlock.Disabled = !IsUnlocked;
	}

	public void OnPressedUnlockButton()
	{
		GD.Print($"Unlock button pressed");
		ClientMsg_Upgrade.SendMessage(Instance.CurrentCategory.UpgradeName, Game.LocalPlayerId, Simulation.CurrentState.Tick);
	}
}
