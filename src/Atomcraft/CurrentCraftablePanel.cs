/*
 * Drives the panel for the selected craftable. Init wires up the child nodes and button signals
 * once, registers the single Instance, and draws the first state. SetCraftable stores the choice
 * in the static CurrentCraftable and tints the texture; Refresh redraws the title, the craft
 * button and the one-unit cost text. The quantity buttons change the static Count, keep it between
 * 1 and MAX_CRAFT_COUNT, and then call Refresh. Init must run before any other method, because the
 * others use the node fields it fills.
 */
using Godot;

namespace Atomcraft
{
    public partial class CurrentCraftablePanel : Control
    {
        private LocalizedLabel LabelTitle;
        private LocalizedRichTextLabel LabelCosts;
        private MaterialCostUIElement MaterialCostUIElement;
        private TextureRect TextureRect;
        private BasicButton Button1;
        private BasicButton Button64;
        private BasicButton ButtonTimes2;
        private BasicButton ButtonDividedBy2;
        private Button ButtonLeft;
        private Button ButtonRight;
        private CraftButton CraftButton;
        private CategoryUnlockPanel CategoryUnlockPanel;
        public static Atomcraft.Craftable CurrentCraftable;
        /// <summary>
        /// Shared quantity that starts at 1. Only this class writes it, and every handler clamps it
        /// to the range 1 to MAX_CRAFT_COUNT after changing it.
        /// </summary>
        public static int Count { get; private set; } = 1;
        private const int MAX_CRAFT_COUNT = 1000;

        public static CurrentCraftablePanel Instance { get; private set; }

        public CurrentCraftablePanel Init()
        {
            // A second panel is refused: Init logs an error and returns null, which leaves the
            // first Instance in place and this panel's fields unset.
            if (Instance != null)
            {
                GD.PrintErr("CurrentCraftablePanel instance already exists!");
                return null;
            }
            Instance = this;

            LabelTitle = GetNode<LocalizedLabel>("LabelTitle").Init();
            LabelCosts = GetNode<LocalizedRichTextLabel>("LabelCosts").Init();
            MaterialCostUIElement = GetNode<MaterialCostUIElement>("MaterialCostUIElement").Init();
            TextureRect = GetNode<TextureRect>("TextureRect");

            CraftButton = GetNode<CraftButton>("ButtonCraft").Init();

            Button1 = GetNode<BasicButton>("Button1").Init();
            Button64 = GetNode<BasicButton>("Button64").Init();
            ButtonTimes2 = GetNode<BasicButton>("ButtonTimes2").Init();
            ButtonDividedBy2 = GetNode<BasicButton>("ButtonDividedBy2").Init();
            ButtonLeft = GetNode<Button>("ButtonLeft");
            ButtonRight = GetNode<Button>("ButtonRight");

            // Each quantity button is routed to a handler that changes Count and then calls
            // Refresh.
            Button1.Connect("pressed", new Callable(this, nameof(OnButton1Pressed)));
            Button64.Connect("pressed", new Callable(this, nameof(OnButton64Pressed)));
            ButtonTimes2.Connect("pressed", new Callable(this, nameof(OnButtonTimes2Pressed)));
            ButtonDividedBy2.Connect("pressed", new Callable(this, nameof(OnButtonDividedBy2Pressed)));
            ButtonLeft.Connect("pressed", new Callable(this, nameof(OnButtonLeftPressed)));
            ButtonRight.Connect("pressed", new Callable(this, nameof(OnButtonRightPressed)));

            CategoryUnlockPanel = GetNode<CategoryUnlockPanel>("CategoryUnlockPanel");
            CategoryUnlockPanel.Init();
            
            // If no craftable has been chosen yet, this Refresh returns at once and the labels
            // keep their scene text.
            Refresh();

            return this;
        }

        public void Refresh()
        {
            // There is nothing to draw until SetCraftable has stored a craftable.
            if (CurrentCraftable == null)
                return;

            Atomcraft.BaseMaterial material = Atomcraft.Utils.ToMaterial(CurrentCraftable.MaterialTypeId);
            string name = material.GetLocalizedNameWithBackup();
            // Falls back to the material's Name when no localized name is returned.
            LabelTitle.Text = name != null ? name : material.Name;

            CraftButton.Refresh();

            if (CurrentCraftable != null)
            {
                // The cost text is built for a single unit, whatever the value of Count.
                LabelCosts.Text = CurrentCraftable.GetCraftCost(1);
            }
        }

        public void OnLocalizationChanged()
        {
            // Only the localized children are notified, since ButtonLeft and ButtonRight are plain
            // Buttons. Refresh then rebuilds the title and cost strings in the new language.
            LabelTitle.OnLocalizationChanged();
            LabelCosts.OnLocalizationChanged();
            CraftButton.OnLocalizationChanged();
            Button1.OnLocalizationChanged();
            Button64.OnLocalizationChanged();
            ButtonTimes2.OnLocalizationChanged();
            ButtonDividedBy2.OnLocalizationChanged();
            Refresh();
        }

        public void SetCraftable(Atomcraft.Craftable craftable)
        {
            // A null craftable is logged and ignored, so the previous selection stays.
            if (craftable == null)
            {
                GD.PrintErr("CurrentCraftablePanel->SetCraftable: Craftable is null.");
                return;
            }

            CurrentCraftable = craftable;

            Atomcraft.BaseMaterial material = Atomcraft.Utils.ToMaterial(craftable.MaterialTypeId);
            string name = material.GetLocalizedNameWithBackup();
            LabelTitle.Text = name != null ? name : material.Name;
            LabelCosts.Text = CurrentCraftable.GetCraftCost(1);
            // The tint is set only here, so Refresh by itself never changes the texture color.
            TextureRect.Modulate = material.Color;

            // Refresh also updates the craft button, which the lines above do not.
            Refresh();
        }

        private void OnButton1Pressed()
        {
            Count = 1;
            Refresh();
        }

        private void OnButton64Pressed()
        {
            Count = 64;
            Refresh();
        }

        private void OnButtonTimes2Pressed()
        {
            Count *= 2;
            // Doubling 512 gives 1024, which is clamped to 1000. From 1000 the count stays at
            // 1000.
            if (Count > MAX_CRAFT_COUNT) Count = MAX_CRAFT_COUNT;
            Refresh();
        }

        private void OnButtonDividedBy2Pressed()
        {
            // Integer division: 3 becomes 1, and 1 becomes 0, which is raised back to 1.
            Count /= 2;
            if (Count < 1) Count = 1;
            Refresh();
        }

        private void OnButtonLeftPressed()
        {
            Count--;
            // Stepping left from 1 stays at 1.
            if (Count < 1) Count = 1;
            Refresh();
        }

        private void OnButtonRightPressed()
        {
            Count++;
            // Stepping right from 1000 stays at 1000.
            if (Count > MAX_CRAFT_COUNT) Count = MAX_CRAFT_COUNT;
            Refresh();
        }

        public void Process(float elapsed)
        {
            // Frame time goes only to the craft button. Nothing else in the panel changes per
            // frame.
            CraftButton.Process(elapsed);
        }
    }
}
