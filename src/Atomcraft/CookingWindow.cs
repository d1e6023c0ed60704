/*
 * Lists the recipes the local player can currently make at least once, filters them by a
 * case-insensitive name search, and shows hover tooltips plus a short icon-drop animation. Init
 * must run first, because it stores the child nodes in static fields that the static Refresh and
 * StartIconDropAnimation later use without an instance. Refresh reuses a growing pool of recipe
 * rows: it hides them all, then shows or creates the ones that match. Search edits, the clear
 * button and OnOpen all trigger it. Process takes a frame delta, handles tooltips and advances the
 * drop animation.
 */
using Godot;
using System.Collections.Generic;
namespace Atomcraft;

public partial class CookingWindow : Control, IHubTabWindow {
  private static ScrollContainer ScrollContainer;
  private static VBoxContainer VBoxContainer;
  private static LocalizedLineEdit SearchLineEdit;
  /// <summary>
  /// Pool of recipe rows. Rows are only appended as children of VBoxContainer and never freed, so
  /// Refresh hides the ones it does not need.
  /// </summary>
  private static List<RecipeTypeUIElement> RecipeUIElements; 
  private static Button ButtonClearSearch;
  private static Button ButtonSortAlphabetical;
  private static Button ButtonSortByHealing;
  private static TextureRect IconDropsIntoToolbox;
  /// <summary>
  /// Global Y positions captured once in Init. The end point is 60 units below the start, since Y
  /// grows downward in Godot.
  /// </summary>
  private static float IconDropStartHeight;
  private static float IconDropEndHeight;
  private static LocalizedLabel LabelNoIngredients;
  const float ICON_DROP_TIME = 0.5f;
  /// <summary>
  /// Counts down from ICON_DROP_TIME. The drop animation runs only while this is positive.
  /// </summary>
  private static float IconDropTimeRemaining;
  

  /// <summary>
  /// Returns this so the call can be chained. Until it runs, the static fields are null and Refresh
  /// would fail.
  /// </summary>
  public CookingWindow Init() {
    ScrollContainer = GetNode<ScrollContainer>("ScrollContainer");
    VBoxContainer = ScrollContainer.GetNode<VBoxContainer>("VBoxContainer");
    ButtonClearSearch = GetNode<Button>("ButtonClearSearch");
    ButtonSortAlphabetical = GetNode<Button>("ButtonSortAlphabetical");
    ButtonSortByHealing = GetNode<Button>("ButtonSortByHealing");
    RecipeUIElements = new List<RecipeTypeUIElement>();
    SearchLineEdit = GetNode<LocalizedLineEdit>("SearchLineEdit").Init("");
    SearchLineEdit.TextChanged += (string newText) => {
      Refresh();
    };
    ButtonClearSearch.Pressed += OnButtonClearSearchPressed;
    IconDropsIntoToolbox = GetNode<TextureRect>("IconDropsIntoToolbox");
    IconDropStartHeight = IconDropsIntoToolbox.GlobalPosition.Y;
    IconDropEndHeight = IconDropStartHeight + 60;
    LabelNoIngredients = GetNode<LocalizedLabel>("LabelNoIngredients").Init("COOKING_NO_INGREDIENTS");
    return this;
  }
  public void OnOpen() {
    SearchLineEdit.GrabFocus();
    Refresh();
  }
  public void OnLocalizationChanged() {
    SearchLineEdit.OnLocalizationChanged();
    LabelNoIngredients.OnLocalizationChanged();
  }

  void OnButtonClearSearchPressed() {
    SearchLineEdit.Text = "";
    Refresh();
  }

  /// <summary>
  /// The match is a lowercase substring test, so an empty search shows every available recipe, and
  /// "pie" matches "Apple Pie". It returns early when no player save data is loaded yet.
  /// </summary>
  public static void Refresh() {
    if(Game.LocalPlayerSaveData == null) {
      return;
    }
    List<RecipeType> recipes = GetAvailableRecipes();
    // Every row is hidden first so that rows not reassigned in this pass stay hidden when fewer
    // recipes match than before.
    foreach(var element in RecipeUIElements) {
      element.Visible = false;
    }
    int numVisible = 0;
    for(int i = 0; i < recipes.Count; i++) {
      if(recipes[i].GetLocalizedName().ToLower().Contains(SearchLineEdit.Text.ToLower())) {
        numVisible++;

        // An existing row is reused when the pool is large enough; otherwise a new one is
        // instantiated from the prefab and added.
        if(i < RecipeUIElements.Count) {
          RecipeUIElements[i].SetRecipe(recipes[i]);
          RecipeUIElements[i].Visible = true;
        } else {
          RecipeTypeUIElement recipeUIElement = Prefabs.RecipeUIElement.Instantiate<RecipeTypeUIElement>();
          recipeUIElement.Init();
          recipeUIElement.SetRecipe(recipes[i]);
          VBoxContainer.AddChild(recipeUIElement);
          RecipeUIElements.Add(recipeUIElement);
        }
      }
      
    }

    // The label appears when nothing is shown, either because no recipe is affordable or because
    // the search matched none.
    LabelNoIngredients.Visible = numVisible <= 0;
  }
  /// <summary>
  /// A recipe counts as available when the snapshot holds enough of every ingredient for at least
  /// one unit. The result keeps the order of Recipes.RecipeTypes, and the limiting material is
  /// ignored.
  /// </summary>
  static List<RecipeType> GetAvailableRecipes() {
    var rt = new List<RecipeType>();
    int count = Recipes.RecipeTypes.Count;
    for(int i = 0; i < count; i++) {
      RecipeType recipeType = Recipes.RecipeTypes.Get(i);
      SimPlayerSnapshot playerSnapshot = Game.LocalPlayerSnapshot;

      (int maxCraftAmount, short limitMaterialType) = recipeType.GetMaxCraftableAmount(playerSnapshot);

      if(maxCraftAmount > 0) {
        rt.Add(recipeType);
      }
    }
    return rt;

  }
  /// <summary>
  /// Only visible rows inside the scroll viewport are checked. Over the buy button, the tooltip
  /// gives the reason it cannot be bought or a make message: %1 is the name ("???" if undiscovered)
  /// and %2 is the count already owned. Over a price entry, it shows that cost, and a left click
  /// opens the guide at the material if it is a base material.
  /// </summary>
  void ProcessTooltips_Tools(float delta) {
    foreach(var element in RecipeUIElements) {
      if(Utils.VisiblyContains(ScrollContainer, element) && element.Visible) {
        Vector2 localMousePos = element.GetLocalMousePosition();
        if(element.ButtonBuy.GetRect().HasPoint(localMousePos)) {
          if(element.CanBuy.State == CanBuyStateEnum.CannotBuyNotEnoughMaterials) {
            Gameplay.Tooltip.Show(Tr("UPGRADE_UI_BUTTON_NEEDS_MORE_MATERIALS"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
          } else if(element.CanBuy.State == CanBuyStateEnum.CannotBuyNoSpace) {
            Gameplay.Tooltip.Show(Tr("UPGRADE_UI_BUTTON_NEEDS_MORE_SPACE"), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
          } else {
            string name = element.IsDiscovered() ? Tr(element.RecipeType.TooltipLocId) : "???";
            Gameplay.Tooltip.Show(Tr("UPGRADE_UI_BUTTON_MAKE_HOVERED").Replace("%1", name).Replace("%2", Game.LocalPlayerSnapshot.GetCountOfEquipmentType(element.RecipeType.EquipmentTypeId).ToString()), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
          }
        } else if(element.IdentityRegion.GetRect().HasPoint(localMousePos) && element.IsDiscovered()) {
          Gameplay.Tooltip.Show(element.RecipeType.TooltipLocId, GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
        } else if(element.PriceRegion.GetRect().HasPoint(localMousePos)) {
          foreach(var uiPrice in element.MaterialCostUIElement.UIPrices) {
            if(uiPrice.IsInitialized && uiPrice.IsVisibleInTree() && uiPrice.Visible) {
              Vector2 locPricePos = uiPrice.GetLocalMousePosition();
              if(uiPrice.Region.GetRect().HasPoint(locPricePos)) {
                Gameplay.Tooltip.Show(uiPrice.GetCostStringForTooltip(), GetGlobalMousePosition() + HubWindow.TOOLTIP_OFFSET);
                if(Input.IsActionJustPressed("LMB")) {
                  short materialTypeId = uiPrice.MaterialCost.MaterialTypeId;
                  if(Materials.TryGetBaseMaterial(materialTypeId) != null) {
                    GuideWindow.OpenToMaterial(HubTab.Guide, materialTypeId);
                  }
                }

              }
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Uses the clicked icon's texture and the toolbox tab icon's X position, then resets the timer,
  /// so calling again mid-drop restarts the animation.
  /// </summary>
  public static void StartIconDropAnimation(TextureRect icon) {
    Audio.Play(AudioCueTypes.HEAL);
    float x = HubWindowTabs.GetTab(HubTab.Toolbox).GetIconXPosition();
    IconDropsIntoToolbox.Texture = icon.Texture;
    IconDropsIntoToolbox.Visible = true;
    IconDropsIntoToolbox.GlobalPosition = new Vector2(x, IconDropStartHeight);
    IconDropTimeRemaining = ICON_DROP_TIME;
  }

  public void Process(float delta) {
    // Skips tooltips and animation until upgrade levels are loaded.
    if(Game.LocalPlayerSaveData.UpgradeLevels == null) { return; }

    ProcessTooltips_Tools(delta);

    if(IconDropTimeRemaining > 0) {
      IconDropTimeRemaining -= delta;
      // t runs from 0 to 1 as time elapses. With 0.25 of 0.5 seconds left, t is 0.5 and Y is the
      // start plus 30.
      float t = 1 - IconDropTimeRemaining / ICON_DROP_TIME;
      IconDropsIntoToolbox.GlobalPosition = new Vector2(IconDropsIntoToolbox.GlobalPosition.X, Mathf.Lerp(IconDropStartHeight, IconDropEndHeight, t));
      if(IconDropTimeRemaining <= 0) {
        IconDropsIntoToolbox.Visible = false;
      }
    }
  }

  /// <summary>
  /// Explicit interface members forward to Control's own Show and Hide.
  /// </summary>
  void IHubTabWindow.Show() {
    this.Show();
  }

  void IHubTabWindow.Hide() {
    this.Hide();
  }
}
