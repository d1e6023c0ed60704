/*
 * Runs the guide tab of the hub window: a search box filters base materials by localized name,
 * formula or both into a fixed pool of result rows, and a material info panel shows the chosen
 * material. Nodes and state sit in static fields, so Init must run before any static entry point
 * such as OpenToMaterial, SwitchToMaterial or GoBackInHistory. Switching materials pushes the old
 * search text and panel material onto a stack. Going back pops that stack, or returns to the tab
 * that opened the guide once the stack is empty. Process handles the focus shortcut and hover
 * tooltips unless the info panel reports that it handled the frame.
 */
using Godot;
using System;
using System.Collections.Generic;
using static Atomcraft.Utils;


namespace Atomcraft;

public partial class GuideWindow : Control, IHubTabWindow
{
    public static GuideWindow Instance { get; private set; }

    /// <summary>
    /// Depends on Init having assigned SearchLineEdit; reading it earlier dereferences a null
    /// field.
    /// </summary>
    public static bool LineEditFocused => SearchLineEdit.HasFocus();

    /// <summary>
    /// Holds the MAX_SEARCH_RESULTS rows built once in Init; each search reuses these rows instead
    /// of adding or removing nodes.
    /// </summary>
    private List<MaterialSearchUIElement> MaterialSearchUIElements = new();

    private static LocalizedLineEdit SearchLineEdit;
    private static Button ButtonClearTextEdit;
    private static Button ButtonMode;
    private static TextureRect ButtonModeIcon;
    private static ScrollContainer MaterialScrollContainer;
    private static VBoxContainer SearchVBoxContainer;

    private static MaterialInfoPanel MaterialInfoPanel;

    /// <summary>
    /// Caps the visible matches: if 30 materials match, only the first 20 in ascending ID order get
    /// a row.
    /// </summary>
    private const int MAX_SEARCH_RESULTS = 20;

    /// <summary>
    /// Kept static, so the chosen mode survives closing and reopening the tab.
    /// </summary>
    private static ReactionSearchMode SearchMode = ReactionSearchMode.MaterialOrFormula;


    // Navigation history.
    private static Stack<(string searchText, short infoPanelMaterialTypeId)> History = new();
    /// <summary>
    /// Nullable so that "no tab to return to" can be told apart from any HubTab value; only the
    /// HubTab overload of OpenToMaterial sets it.
    /// </summary>
    private static HubTab? PreviousTab = null;
    // Show back button if there is history or a previous tab to go back to.
    private static bool ShouldShowBackButton => (History.Count > 0 || PreviousTab != null);

    // Add the current search text to the history.
    public static void AddToHistory(string searchText)
    {
        GD.Print($"GuideWindow: Adding search text \"{searchText}\" to history.");
        // Saves the panel's material together with the text so that going back restores both the
        // result list and the shown material.
        History.Push((searchText, MaterialInfoPanel.CurrentMaterialTypeId));
        MaterialInfoPanel.SetButtonBackVisibility(ShouldShowBackButton);
    }

    // Go back in history.
    // This either goes back to the previous search text, the previous tab, or does nothing.
    public static void GoBackInHistory()
    {
        // History takes priority: the previous tab is reopened only after every stacked entry has
        // been popped.
        if (History.Count > 0)
        {
            (string searchText, short infoPanelMaterialId) = History.Pop();
            GD.Print($"GuideWindow: Going back to search text {searchText}");

            SearchLineEdit.Text = searchText;
            // Re-runs the filter explicitly with the restored text instead of relying on the
            // TextChanged handler.
            Instance.OnSearchTextChanged(SearchLineEdit.Text);
            // Looks the material up again from the saved ID and passes the result on, even when
            // the lookup finds nothing.
            MaterialInfoPanel.SetBaseMaterial(
                        infoPanelMaterialId,
                        Materials.TryGetBaseMaterial(infoPanelMaterialId));
        }
        else if (PreviousTab != null)
        {
            GD.Print($"GuideWindow: Going back to previous tab {PreviousTab}");
            Gameplay.OpenHubWindowToTab((HubTab)PreviousTab);
            // Cleared after use so that a second Back press does not reopen the same tab.
            PreviousTab = null;
        }
        MaterialInfoPanel.SetButtonBackVisibility(ShouldShowBackButton);
    }

    public GuideWindow Init()
    {
        // Set first because the static methods reach the instance handler OnSearchTextChanged
        // through Instance.
        Instance = this;

        SearchLineEdit = GetNode<LocalizedLineEdit>("SearchLineEdit").Init("");
        SearchLineEdit.TextChanged += OnSearchTextChanged;

        MaterialScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
        SearchVBoxContainer = MaterialScrollContainer.GetNode<VBoxContainer>("VBoxContainer");

        ButtonClearTextEdit = GetNode<Button>("ButtonClearTextEdit");
        ButtonClearTextEdit.Pressed += OnPressedButtonClearTextEdit;

        ButtonMode = GetNode<Button>("ButtonMode");
        ButtonModeIcon = ButtonMode.GetNode<TextureRect>("TextureRect");
        // Cycles MaterialOrFormula, then FormulaOnly, then MaterialOnly, then back to
        // MaterialOrFormula.
        ButtonMode.Pressed += () =>
        {
            // Cycle between the three modes.
            if (SearchMode == ReactionSearchMode.MaterialOrFormula) SearchMode = ReactionSearchMode.FormulaOnly;
            else if (SearchMode == ReactionSearchMode.FormulaOnly) SearchMode = ReactionSearchMode.MaterialOnly;
            else if (SearchMode == ReactionSearchMode.MaterialOnly) SearchMode = ReactionSearchMode.MaterialOrFormula;

            // Re-filters the current text under the new mode.
            OnSearchTextChanged(SearchLineEdit.Text);

            // Updates the placeholder text so it describes the new mode.
            OnLocalizationChanged();

            ButtonModeIcon.Texture = Utils.GetIconForSearchMode(SearchMode);
        };

        MaterialSearchUIElements = new();
        for (int i=0; i<MAX_SEARCH_RESULTS; i++)
        {
            var el = Prefabs.MaterialSearchUIElement.Instantiate<MaterialSearchUIElement>();
            el.Init(MaterialSearchUIElementType.Recipe);
            SearchVBoxContainer.AddChild(el);
            MaterialSearchUIElements.Add(el);
        }

        // Must follow the row loop and precede OnLocalizationChanged, which calls into both the
        // panel and every row.
        MaterialInfoPanel = GetNode<MaterialInfoPanel>("MaterialInfoPanel").Init();

        OnLocalizationChanged();

        // Rows start empty until the first search runs.
        ClearSearchResults();

        return this;
    }

    private void OnPressedButtonClearTextEdit()
    {
        SearchLineEdit.Text = "";
        // Returns focus to the box so the user can type again straight away.
        SearchLineEdit.GrabFocus();
        OnSearchTextChanged("");
    }

    private void ClearSearchResults()
    {
        foreach(var el in MaterialSearchUIElements)
        {
            el.Clear();
        }
    }

    private void OnSearchTextChanged(string newText)
    {
        // newText could also arrive here from the mode button, so get the text from SearchLineEdit directly
        string searchText = SearchLineEdit.Text.ToLower().Trim();

        int resultsCount = 0;

        // Tries IDs 0 through Count-1 in order, skipping any ID the dictionary lacks and any
        // material marked SuppressInGuide.
        for (short i = 0; i < Materials.BaseMaterialsDict.Count; i++)
        {
            BaseMaterial bm = Materials.BaseMaterialsDict.TryGetValue(i, out BaseMaterial res) ? res : null;

            if (bm == null || bm.SuppressInGuide) continue;
            
            // With an empty search, Contains("") is true, so nameMatch is always true and the mode
            // function alone decides what shows.
            bool searchTextIsEmpty = string.IsNullOrEmpty(searchText);
            bool nameMatch = bm.GetLocalizedNameWithBackup().ToLower().Contains(searchText);
            bool formulaMatch = bm.Formula != null && bm.Formula.ToLower().Contains(searchText);

            bool shouldShow = Utils.GetMatchesSearch(SearchMode, searchTextIsEmpty, nameMatch, formulaMatch);

            if (shouldShow)
            {
                MaterialSearchUIElements[resultsCount].Visible = true;

                MaterialSearchUIElements[resultsCount].SetMaterial(i);

                resultsCount++;
                // Stops once every pooled row is filled, so later matches are dropped.
                if (resultsCount >= MaterialSearchUIElements.Count)
                {
                    break;
                }
            }
        }

        // Clear the search results that are not used.
        if (resultsCount < MaterialSearchUIElements.Count)
        {
            // Clears rows left over from a longer earlier result list; with 3 matches, rows 3
            // through 19 are cleared.
            for (int i= resultsCount; i<MaterialSearchUIElements.Count;i++)
            {
                MaterialSearchUIElements[i].Clear();
            }
        }
        // Deferred so the scroll reset runs after the current call has finished changing the rows.
        CallDeferred(nameof(DoScrollToTop));
    }

    private void DoScrollToTop()
    {
        MaterialScrollContainer.ScrollVertical = 0;
        MaterialScrollContainer.ScrollHorizontal = 0;
    }

    public void OnOpen()
    {
        OnLocalizationChanged();

        // Clear navigation history.
        PreviousTab = null;
        // A normal open starts with no back navigation.
        History.Clear();

        MaterialInfoPanel.OnOpen();
        SearchLineEdit.GrabFocus();
        RefreshAll();
    }

    public static void OpenToMaterial(HubTab hubTab, short materialTypeId)
    {
        // Remembers the calling tab so that Back returns there once the history stack is empty.
        PreviousTab = hubTab;
        OpenToMaterial(materialTypeId);
        MaterialInfoPanel.SetButtonBackVisibility(ShouldShowBackButton);
    }

    public static void OpenToMaterial(short materialTypeId)
    {
        // Open the guide window and switch to the given material ID.
        Gameplay.OpenHubWindowToTab(HubTab.Guide);
        // Puts the material's name in the box so that its row appears in the results; an unknown
        // ID leaves the box empty.
        SearchLineEdit.Text = Materials.TryGetBaseMaterial(materialTypeId)?.GetLocalizedNameWithBackup() ?? "";
        Instance.OnSearchTextChanged(SearchLineEdit.Text);
        // Unlike SwitchToMaterial, this path pushes nothing onto the history.
        SetMaterialId(materialTypeId);
        MaterialInfoPanel.SetInputOutputMode(true);
    }

    public static void SwitchToMaterial(short materialTypeId)
    {
        // Opens the guide only when no hub window is open; otherwise the current view stays.
        if (!Gameplay.WindowIsOpen)
        {
            Gameplay.OpenHubWindowToTab(HubTab.Guide);
        }
        // Pushes the text before it is overwritten so that GoBackInHistory can restore the
        // previous view.
        AddToHistory(SearchLineEdit.Text);
        SearchLineEdit.Text = Materials.TryGetBaseMaterial(materialTypeId)?.GetLocalizedNameWithBackup() ?? "";
        Instance.OnSearchTextChanged(SearchLineEdit.Text);
        SetMaterialId(materialTypeId);
        MaterialInfoPanel.SetInputOutputMode(true);
    }

    public static void SetMaterialId(short materialId)
    {
        BaseMaterial mat = Materials.TryGetBaseMaterial(materialId);

        // An unknown ID leaves the panel as it was and skips the refresh.
        if (mat != null)
        {
            MaterialInfoPanel.SetBaseMaterial(materialId, mat);
            MaterialInfoPanel.SetToShowOutputMode();
            RefreshAll();
        }
    }

    public void OnLocalizationChanged()
    {
        SearchLineEdit.OnLocalizationChanged();
        // The switch falls back to the name-or-formula prompt for any mode it does not list.
        SearchLineEdit.PlaceholderText = getPlaceholderTextForSearchMode(SearchMode);

        string getPlaceholderTextForSearchMode(ReactionSearchMode mode)
        {
            return mode switch
            {
                ReactionSearchMode.MaterialOrFormula => Tr("TAB_GUIDE_ENTER_MATERIAL_NAME_OR_FORMULA"),
                ReactionSearchMode.FormulaOnly => Tr("TAB_GUIDE_ENTER_MATERIAL_FORMULA"),
                ReactionSearchMode.MaterialOnly => Tr("TAB_GUIDE_ENTER_MATERIAL_NAME"),
                _ => Tr("TAB_GUIDE_ENTER_MATERIAL_NAME_OR_FORMULA"),
            };
        }

        MaterialInfoPanel.OnLocalizationChanged();

        foreach (var el in MaterialSearchUIElements)
        {
            el.OnLocalizationChanged();
        }
        RefreshAll();
    }

    /// <summary>
    /// Refreshes only the info panel; the result rows change only through OnSearchTextChanged.
    /// </summary>
    public static void RefreshAll()
    {
        MaterialInfoPanel.Refresh();
    }

    public void Process(float delta)
    {
        // exactMatch false lets the shortcut fire even while extra modifier keys are held.
        if (Input.IsActionJustPressed("KB_Focus_Search_Text_Box", exactMatch: false))
        {
            SearchLineEdit.GrabFocus();
        }

        // A true return means the panel handled this frame, so no tooltip work is done.
        if (MaterialInfoPanel.Process(delta))
        {
            return;
        }

        if (HoverSystem.CurrentHoveredControl != null)
        {
            // A MaterialId of -1 marks a cleared row, which gets no tooltip.
            if (HoverSystem.CurrentHoveredControl is MaterialSearchUIElement && ((MaterialSearchUIElement)HoverSystem.CurrentHoveredControl).MaterialId != -1)
            {
                Gameplay.Tooltip.Show(
                    Tr("MATERIAL_GUIDE_SEARCH_RESULT"),
                    GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
            }
            if (HoverSystem.CurrentHoveredControl is MaterialIconSmall)
            {
                var mat = (MaterialIconSmall)HoverSystem.CurrentHoveredControl;
                var baseMat = mat.BaseMaterial;
                if (baseMat != null)
                {
                    mat.ShowOutline(true);

                    int amountOnPlayer = Game.LocalPlayerSnapshot.GetAmountOfMaterial(mat.BaseMaterialTypeId);
                    int amountOnSpaceship = Game.LocalSpaceship.GetAmountOfMaterial(mat.BaseMaterialTypeId);
                    string formulaWithSubscript = Utils.ReplaceDigitsWithSubscript(baseMat.Formula);

                    // "%1" in the translated text is replaced by the count, for example 5 in the
                    // backpack; a count of zero picks the "not in" text instead.
                    string amountOnPlayerText = amountOnPlayer > 0 ? Tr("TOOLTIP_IN_BACKPACK").Replace("%1", amountOnPlayer.ToString()) : Tr("TOOLTIP_NOT_IN_BACKPACK");
                    string amountOnSpaceshipText = amountOnSpaceship > 0 ? Tr("TOOLTIP_IN_SPACESHIP").Replace("%1", amountOnSpaceship.ToString()) : Tr("TOOLTIP_NOT_IN_SPACESHIP");

                    // With no formula the tooltip has two amount lines; otherwise the formula
                    // comes first on its own line.
                    string bottomText = string.IsNullOrEmpty(formulaWithSubscript) ?
                        amountOnPlayerText + "\n" + amountOnSpaceshipText : // If material has no formula, don't show the line break at the top
                        $"{formulaWithSubscript}\n{amountOnPlayerText}\n{amountOnSpaceshipText}";

                    Gameplay.Tooltip.Show(
                        baseMat.GetLocalizedNameWithBackup() + "\n" + bottomText,
                        GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                }
            }
        }
        else
        {
            // The tooltip hides only when nothing is hovered; hovering some other control leaves
            // it as it was.
            Gameplay.Tooltip.Hide();
        }
    }

    /// <summary>
    /// Explicit interface members forward to Control's own Show and Hide.
    /// </summary>
    void IHubTabWindow.Show() => base.Show();
    void IHubTabWindow.Hide() => base.Hide();
}
