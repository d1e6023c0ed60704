/*
 * Shows one recipe as a row with its icon, name, a make button and its material costs. Init must
 * run first, since it looks up the child nodes and wires the button. SetRecipe then stores the
 * recipe and redraws through Update. Pressing the button checks CanBuy, sends a recipe message
 * stamped with the current simulation tick, refreshes the cooking window, marks the recipe as
 * discovered and redraws.
 */
using MessagePack;
using System;
using Godot;
using Steamworks;

namespace Atomcraft
{
    public partial class RecipeTypeUIElement : Control
    {
        TextureRect Icon;
        LocalizedLabel LabelName;
        LocalizedLabel ButtonBuyLabel;
        public Button ButtonBuy { get; private set; }
        public Control IdentityRegion { get; private set; }
        public Control PriceRegion { get; private set; }
        public MaterialCostUIElement MaterialCostUIElement { get; private set; }
        /// <summary>
        /// Returns Error when no recipe is set. In FreeMode only a shortage of materials is turned
        /// into CanBuy, and every other state is returned unchanged.
        /// </summary>
        public CanBuyState CanBuy
        {
            get
            { 
                if (RecipeType == null) return new CanBuyState(CanBuyStateEnum.Error);

                CanBuyState state = Simulation.CanBuyRecipe(Game.LocalPlayerSnapshot, RecipeType);

                if (Cheats.FreeMode && state.State == CanBuyStateEnum.CannotBuyNotEnoughMaterials)
                {
                    return new CanBuyState(CanBuyStateEnum.CanBuy);
                }

                return state;
            }
        }
        public RecipeType RecipeType { get; private set; }

        public void SetRecipe(RecipeType recipeType)
        {
            RecipeType = recipeType;
            Update();
        }

        public RecipeTypeUIElement Init()
        {
            Icon = GetNode<TextureRect>("Icon");
            LabelName = GetNode<LocalizedLabel>("LabelName").Init("");

            ButtonBuy = GetNode<Button>("ButtonBuy");
            // Press mode fires Pressed when the button goes down rather than on release.
            ButtonBuy.ActionMode = BaseButton.ActionModeEnum.Press;

            ButtonBuyLabel = ButtonBuy.GetNode<LocalizedLabel>("Label").Init("");

            IdentityRegion = GetNode<Control>("IdentityRegion");

            PriceRegion = GetNode<Control>("PriceRegion");
            MaterialCostUIElement = GetNode<MaterialCostUIElement>("MaterialCostUIElement").Init();

            ButtonBuy.Pressed += OnButtonBuyPressed;

            return this;
        }

        private void OnButtonBuyPressed()
        {
            // Reads RecipeType directly, so SetRecipe must have run before the button can be
            // pressed.
            GD.Print("Attempting to make recipe: " + RecipeType.Name);

            if (CanBuy.Value)
            {
                ClientMsg_Recipe.SendMessage(RecipeType.Name, Avatars.LocalAvatar.PlayerId, Simulation.CurrentState.Tick);
                CookingWindow.Refresh();
                CookingWindow.StartIconDropAnimation(Icon);
                // The membership check keeps DiscoveredRecipes free of duplicate names.
                if (!Game.LocalPlayerSaveData.DiscoveredRecipes.Contains(RecipeType.Name)) Game.LocalPlayerSaveData.DiscoveredRecipes.Add(RecipeType.Name);
                // Redrawing after discovery turns the icon white and replaces "???" with the real
                // name.
                Update();
            }
        }

        public bool IsDiscovered()
        {
            return Game.LocalPlayerSaveData.DiscoveredRecipes.Contains(RecipeType.Name);
        }

        public void Update()
        {
            // Setting labels
            LabelName.OnLocalizationChanged();
            ButtonBuyLabel.OnLocalizationChanged();

            // Setting icon, label name, and modulate
            bool isDiscovered = IsDiscovered();

            Icon.Texture = RecipeType.Icon;
            // A black modulate reduces an undiscovered recipe's icon to a silhouette.
            Icon.Modulate = isDiscovered ? Colors.White : Colors.Black;
            LabelName.Text = isDiscovered ? Tr(RecipeType.TooltipLocId) : "???";

            // Setting button

            bool canMake = Simulation.CanBuyRecipe(Game.LocalPlayerSnapshot, RecipeType).Value;
            // This reads CanBuyRecipe directly, not the CanBuy property. In FreeMode the button is
            // therefore enabled in every state, while the press handler only skips a shortage of
            // materials.
            ButtonBuy.Disabled = !canMake && !Cheats.FreeMode;

            ButtonBuyLabel.Text = Tr("UPGRADE_UI_BUTTON_MAKE");

            // Setting costs

            MaterialCostUIElement.Show(RecipeType.Costs);
        }
        public void Process(float elapsed)
        {
        }
    }
}
