/*
 * Steps through craftable categories with left and right arrow buttons, wrapping at both ends, and
 * shows the chosen category's translated name. Each step loads that category into the shared
 * CraftablesList and hides both category panels.
 */
using Godot;

namespace Atomcraft;

public partial class CraftableCategorySelector : Control
{
	public Button ButtonLeft { get; private set; }
	public Button ButtonRight { get; private set; }
	private Label CategoryLabel;
	/// <summary>
	/// Starts at 0, but the label stays unset until the first arrow press, since Init does not call
	/// RefreshCategory.
	/// </summary>
	private int CurrentCategoryIndex = 0;
	
	public CraftableCategorySelector Init()
	{
		ButtonLeft = GetNode<Button>("ButtonLeft");
		ButtonRight = GetNode<Button>("ButtonRight");
		CategoryLabel = GetNode<Label>("CategoryLabel");

		// Signals are bound by method name, so renaming the handlers would break these links.
		ButtonLeft.Connect("pressed", new Callable(this, "OnButtonLeftPressed"));
		ButtonRight.Connect("pressed", new Callable(this, "OnButtonRightPressed"));
		
		return this;
	}

	public void OnButtonLeftPressed()
	{
		CurrentCategoryIndex--;
		if (CurrentCategoryIndex < 0)
		{
			CurrentCategoryIndex = Craftables.CategoryCount - 1; // Wrap to the last category when going left from the first
		}

		RefreshCategory();
	}

	public void OnButtonRightPressed()
	{
		CurrentCategoryIndex++;
		if (CurrentCategoryIndex >= Craftables.CategoryCount)
		{
			CurrentCategoryIndex = 0; // Wrap to the first category when going right from the last
		}
		
		RefreshCategory();
	}

	public void RefreshCategory()
	{
		CraftableCategory category = Craftables.GetCategory(CurrentCategoryIndex);
		// On a null category the label keeps its old text, and the null is still handed to
		// CraftablesList.
		if (category != null)
		{
			CategoryLabel.Text = this.Tr(category.LocId);
		}
		CraftablesList.Instance.SetCraftables(category);
		
		CategoryInfoPanel.Instance.Visible = false;
		CategoryUnlockPanel.Instance.Visible = false;
	}
}
