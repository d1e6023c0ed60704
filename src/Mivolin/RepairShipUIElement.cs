/*
 * Shows a ship-repair row with an icon, a fixed localized title, a repair button and its material
 * costs. Init looks up the child nodes and hides the level label. ApplySettings supplies the icon
 * and costs, and ApplyState supplies the repaired flag. Each of them redraws through Update, which
 * decides from IsRepaired whether the costs are shown and whether the button is disabled.
 */
using MessagePack;
using System.Collections.Generic;
using Godot;

namespace Atomcraft
{
    public partial class RepairShipUIElement : Control
    {
        TextureRect Icon;
        Label LabelName;
        Label LabelLevel;
        Label ButtonRepairLabel;

        public bool IsRepaired;
        /// <summary>
        /// Passed unchanged to MaterialCostUIElement.Show, and only read while the ship is not
        /// repaired.
        /// </summary>
        public Dictionary<short, int> Costs;

        public Button ButtonRepair { get; private set; }
        public Control IdentityRegion { get; private set; }
        public Control PriceRegion { get; private set; }
        public MaterialCostUIElement MaterialCostUIElement { get; private set; }

        public RepairShipUIElement Init()
        {
            Icon = GetNode<TextureRect>("Icon");
            LabelName = GetNode<Label>("LabelName");
            LabelLevel = GetNode<Label>("LabelLevel");
            ButtonRepair = GetNode<Button>("ButtonRepair");
            ButtonRepair.ActionMode = BaseButton.ActionModeEnum.Press;

            ButtonRepairLabel = ButtonRepair.GetNode<Label>("Label");

            IdentityRegion = GetNode<Control>("IdentityRegion");

            PriceRegion = GetNode<Control>("PriceRegion");
            MaterialCostUIElement = GetNode<MaterialCostUIElement>("MaterialCostUIElement").Init();

            LabelLevel.Visible = false;

            return this;
        }

        public void ApplySettings(Texture2D shipIcon, Dictionary<short, int> costs)
        {
            Icon.Texture = shipIcon;
            Costs = costs;
            Update();
        }

        public void ApplyState(bool isRepaired)
        {
            IsRepaired = isRepaired;
            Update();
        }

        public void Update()
        {
            LabelName.Text = Tr("REPAIR_SHIP_UI_TOOLTIP");

            // Once the ship is repaired, the button is disabled and the costs are hidden. Nothing
            // in Update sets Disabled back to false.
            if (IsRepaired)
            {
                ButtonRepair.Disabled = true;
                MaterialCostUIElement.Hide();
            }

            ButtonRepairLabel.Text = Tr("SHIP_REPAIR_UI_BUTTON");

            // Because Costs is only read here, calling ApplyState(true) before ApplySettings never
            // shows unset costs.
            if (!IsRepaired)
                MaterialCostUIElement.Show(Costs);
        }
    }
}
