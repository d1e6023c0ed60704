/*
 * Fills a category dropdown from HelpPages.Categories and lists a topic button for each page of
 * the selected category. HelpCategoryNames records the category order, so a dropdown index maps
 * back to a category name. Topic buttons are pooled: a selection hides all of them, then each page
 * reuses the first hidden button or appends a new one. The pool therefore grows only to the
 * largest page count shown. Init must run first and displays category 0.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class HelpSearchPanel : Godot.Control
{
    private LocalizedLineEdit SearchLineEdit;
    private Button ButtonClearTextEdit;
    private OptionButton OptionButtonCategory;
    private ScrollContainer ScrollContainer;
    private VBoxContainer VBoxContainer;

    List<string> HelpCategoryNames = new List<string>();
    List<HelpTopicButton> HelpTopicButtons = new List<HelpTopicButton>();

    public HelpSearchPanel Init()
    {
        SearchLineEdit = GetNode<LocalizedLineEdit>("SearchLineEdit").Init("HELP_SEARCH_PLACEHOLDER");
        ButtonClearTextEdit = GetNode<Button>("ButtonClearTextEdit");
        OptionButtonCategory = GetNode<OptionButton>("OptionButtonCategory");
        ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
        VBoxContainer = GetNode<VBoxContainer>("ScrollContainer/VBoxContainer");

        OptionButtonCategory.Clear();
        int index = 0;
        // Item ids equal positions. Both loops walk Categories.Values in the same order, so
        // dropdown index i matches HelpCategoryNames[i].
        foreach (HelpCategory category in HelpPages.Categories.Values)
        {
            OptionButtonCategory.AddItem(Tr(category.TitleLocId), index);
            index++;
        }
        OptionButtonCategory.ItemSelected += OnOptionButtonCategory_Selected;

        // collect names of help categories to order display
        foreach (var category in HelpPages.Categories.Values)
        {
            HelpCategoryNames.Add(category.Name);
        }

        // initial display, show first category's pages
        OnOptionButtonCategory_Selected(0);

        return this;
    }

    public void OnLocalizationChanged()
    {
        foreach (var category in HelpPages.Categories.Values)
        {
            // The item is found by name. If two categories shared a Name, both updates would
            // target the first matching index.
            int index = HelpCategoryNames.IndexOf(category.Name);
            OptionButtonCategory.SetItemText(index, Tr(category.TitleLocId));
        }
        foreach (HelpTopicButton button in HelpTopicButtons)
        {
            button.OnLocalizationChanged();
        }
    }

    /// <summary>
    /// Hiding every button first is what lets AddHelpTopicButton reuse them in order. For example,
    /// after a 5-page category, a 3-page one reuses buttons 0–2 and leaves 3–4 hidden; a later
    /// 6-page one reuses all five and appends one.
    /// </summary>
    void OnOptionButtonCategory_Selected(long index)
    {
        // Show pages from selected category
        var category = HelpPages.GetCategory(HelpCategoryNames[(int)index]);
        foreach (HelpTopicButton button in HelpTopicButtons)
        {
            button.Hide();
        }
        foreach (string pageName in category.PageNames)
        {
            AddHelpTopicButton(pageName);
        }
    }

    private void AddHelpTopicButton(string pageName)
    {
        // Missing pages are logged and skipped, so a category can show fewer buttons than it has
        // page names.
        if (!HelpPages.Pages.TryGetValue(pageName, out var page))
        {
            GD.PrintErr($"HelpSearchPanel: Help page '{pageName}' not found.");
            return;
        }

        // Try to find hidden button to reuse
        for (int i = 0; i < HelpTopicButtons.Count; i++)
        {
            var btn = HelpTopicButtons[i];
            // Reused buttons keep their place in VBoxContainer, so pages appear in PageNames
            // order.
            if (!btn.Visible)
            {
                btn.Visible = true;
                btn.SetPage(pageName);
                return;
            }
        }
        
        // No hidden buttons, so instantiate new one
        var newButton = Prefabs.HelpTopicButton.Instantiate<HelpTopicButton>().Init();
        newButton.SetPage(pageName);
        VBoxContainer.AddChild(newButton);
        HelpTopicButtons.Add(newButton);
    }
}
