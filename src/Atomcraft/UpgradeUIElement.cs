/*
 * Shows one upgrade in a shop row: its icon, translated name, buy button and the material costs of
 * the next level. Init must run first to fetch the child nodes and hook the button. SetUpgrade
 * then stores the upgrade and level and calls Update, which redraws the row from the local
 * player's snapshot. Pressing the button re-checks affordability and sends an upgrade message
 * instead of changing state here.
 */
using Godot;
using System.Numerics;
using static Godot.GD;

namespace Atomcraft;

public partial class UpgradeUIElement : Control
{
    TextureRect Icon;
    Label LabelName;
    public Button ButtonBuy { get; private set; }
    Label ButtonBuyLabel;
    public Control IdentityRegion { get; private set; }
    public Control PriceRegion { get; private set; }
    public MaterialCostUIElement MaterialCostUIElement { get; private set; }

    // set programmatically
    public bool IsDiscovered => Game.LocalPlayerSaveData.IsUpgradeDiscovered(Upgrade.Name);
    int Level;
    /// <summary>
    /// Level counts the levels already bought, so it reaches the number of UpgradeCosts entries
    /// once all are bought; with 3 entries, Level 3 is max.
    /// </summary>
    public bool IsMaxLevel
    {
        get
        {
            if (Level >= Upgrade.UpgradeCosts.Count)
                return true;
            else
                return false;
        }
    }
    /// <summary>
    /// IsMaxLevel is checked first so UpgradeCosts[Level] is never read past the end.
    /// </summary>
    public bool CanBuy => IsMaxLevel ? false : Simulation.CanBuyUpgradeLevel(Game.LocalPlayerSnapshot, Upgrade.UpgradeCosts[Level]) == CanBuyTestResult.CanBuy;
    public Upgrade Upgrade { get; private set; }
    public UpgradeLevel UpgradeLevel
    {
        get
        {
            if (Upgrade == null || Level < 0)
            {
                GD.PrintErr($"Invalid upgrade or level: {Upgrade?.Name}, Level: {Level}");
                return null;
            }

            // At max level there is no next cost, so the last entry is returned for display; with
            // 3 entries and Level 3 this is index 2.
            if (Level >= Upgrade.UpgradeCosts.Count)
            {
                return Upgrade.UpgradeCosts[Upgrade.UpgradeCosts.Count - 1];
            }
            else
            {
                var isFGOnly = Upgrade.UpgradeCosts[Level].IsFullGameOnly;
                return Upgrade.UpgradeCosts[Level];
            }
        }
    }

    /// <summary>
    /// Returns itself so creation and Init can be chained; every other member relies on the nodes
    /// it fetches.
    /// </summary>
    public UpgradeUIElement Init()
    {
        Icon = this.GetNode<TextureRect>("Icon");
        LabelName = this.GetNode<Label>("LabelName");

        ButtonBuy = GetNode<Button>("ButtonBuy");
        // Press mode fires Pressed when the button goes down rather than on release.
        ButtonBuy.ActionMode = BaseButton.ActionModeEnum.Press;
        ButtonBuyLabel = ButtonBuy.GetNode<Label>("Label");
        IdentityRegion = GetNode<Control>("IdentityRegion");
        PriceRegion = GetNode<Control>("PriceRegion");
        ButtonBuy.Pressed += OnButtonBuyPressed;

        MaterialCostUIElement = GetNode<MaterialCostUIElement>("MaterialCostUIElement").Init();

        return this;
    }
    public void SetUpgrade(Upgrade upgrade, int level)
    {
        Upgrade = upgrade;
        Level = level;
        Update();
    }
    void OnButtonBuyPressed()
    {
        GD.Print($"Attempting to buy upgrade: {Upgrade.Name} Level: {Level}");
        // Re-checked at press time because resources may have changed since the last Update; only
        // the upgrade name is sent, not the level.
        if (CanBuy)
        {
            ClientMsg_Upgrade.SendMessage(Upgrade.Name, Avatars.LocalAvatar.PlayerId, Simulation.CurrentState.Tick);
        }
    }
    public void Update()
    {
        bool isDiscovered = true;
        UpgradeLevel upgradeLevel = UpgradeLevel;
        if (upgradeLevel == null)
        {
            GD.PrintErr($"Upgrade level is null for upgrade: {Upgrade.Name}, Level: {Level}");
            return;
        }

        // show icon
        Icon.Texture = upgradeLevel.Icon;
        // With isDiscovered fixed to true, the icon stays white and the translated name is shown.
        Icon.Modulate = isDiscovered ? Colors.White : Colors.Black;

        LabelName.Text = isDiscovered ? Tr(upgradeLevel.TooltipLocId) : "???";

        // bought / canbuy
        if (IsMaxLevel)
        {
            // sold out
            ButtonBuy.Disabled = true;
            ButtonBuyLabel.Text = Tr("UPGRADE_UI_BUTTON_SOLD_OUT");
            MaterialCostUIElement.Hide();

            // Returning here skips the buy label and the cost panel below, so a sold-out row shows
            // no costs.
            return;
        }
        if (!isDiscovered)
            ButtonBuy.Disabled = true;
        var canBuy = Simulation.CanBuyUpgradeLevel(Game.LocalPlayerSnapshot, Upgrade.UpgradeCosts[Level]) == CanBuyTestResult.CanBuy; ;
        // Uses the same test as CanBuy past the max-level check, so the button is enabled exactly
        // when a press would send a message.
        ButtonBuy.Disabled = !canBuy;
        ButtonBuyLabel.Text = Tr("UPGRADE_UI_BUTTON_BUY");

        // Setup material cost UI
        MaterialCostUIElement.Show(upgradeLevel.Costs);
    }
    public int GetCostCountForUpgradeLevel(int upgradeLevel)
    {
        // Out-of-range levels, including the index equal to the entry count, log an error and
        // report zero costs.
        if (upgradeLevel < 0 || upgradeLevel >= Upgrade.UpgradeCosts.Count)
        {
            GD.PrintErr($"Invalid upgrade level: {upgradeLevel}");
            return 0;
        }
        return Upgrade.UpgradeCosts[upgradeLevel].CostCount;
    }
    public string GetPriceStringForTooltip(int upgradeLevel)
    {
        // There is no range check here, so upgradeLevel must be a valid index into UpgradeCosts.
        return Upgrade.UpgradeCosts[upgradeLevel].GetCostStringForTooltip();
    }
}
