/*
 * A Godot control that shows one node of an upgrade tree and lets the player buy it. Init binds
 * the node to an UpgradeState, looks up the Upgrade definition and child texture rects, and builds
 * the localized tooltip text. RefreshState works out Unavailable, Available or Purchased from the
 * local save data, the prerequisite node and whether this level is the next one to buy; Refresh
 * then sets textures and tints to match. Process, called each frame by its owner, shows a green or
 * red hover background on available nodes, and OnLeftClicked sends a purchase message once the
 * same checks pass.
 */
using static Atomcraft.Gameplay;
using Godot;
using static Godot.Control;
using static Godot.TextureRect;

namespace Atomcraft;

public partial class UpgradeTreeNode : Control
{
    /// <summary>
    /// These textures are loaded once and shared by every node; Refresh and Process choose among
    /// them.
    /// </summary>
    private static Texture2D UnpurchasedBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_gray.png");
    private static Texture2D PurchasedBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_white.png");
    private static Texture2D HoveredCanBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_green.png");
    private static Texture2D HoveredCannotBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_red.png");

    /// <summary>
    /// A null prerequisite counts as met in both ArePrerequisitesMet and OnLeftClicked.
    /// </summary>
    [Export] public UpgradeTreeNode PrerequisiteNode;

    private TextureRect BG;
    private TextureRect Icon;
    private TextureRect OutputLink;
    /// <summary>
    /// Only RefreshState assigns this; IsAvailable, IsSilhouetted, Refresh and Process read it.
    /// </summary>
    private UpgradeTreeNodeState State;

    public UpgradeState UpgradeState { get; private set; }

    public bool IsAvailable => State == UpgradeTreeNodeState.Available;
    public bool IsSilhouetted => State == UpgradeTreeNodeState.Unavailable;
    public Upgrade Upgrade { get; private set; }

    public string LocalizedUpgradeName { get; private set; }
    public string LocalizedUpgradeDescription { get; private set; }

    public bool ShowSideTooltip { get; private set; }
    public string LocalizedSideTooltipName { get; private set; }
    public string LocalizedSideTooltipDescription { get; private set; }

    /// <summary>
    /// True once the player's level reaches this node's level. For example, a node at level 2
    /// reports true for player levels 2, 3 and higher.
    /// </summary>
    public bool HasUpgrade => Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName) >=
                              UpgradeState.UpgradeLevel;

    public bool IsMaxLevel {
        get {
            // Without save data there is no level to check, so the node is not treated as maxed.
            if (Game.LocalPlayerSaveData == null)
                return false;
            var currentLevel = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName);
            return Upgrade.IsMaxLevel(currentLevel);
        }
    }

    public bool ArePrerequisitesMet => PrerequisiteNode == null || PrerequisiteNode.HasUpgrade;

    public bool IsDemoBlocked { get; private set; }

    /// <summary>
    /// BG is a child, so its rect is in this control's local space, the same space as
    /// GetLocalMousePosition.
    /// </summary>
    public bool IsHovered => BG.GetRect().HasPoint(GetLocalMousePosition());

    /// <summary>
    /// Must run before RefreshState, Process or a click, because those use BG, Icon and Upgrade.
    /// Returns this so the call can be chained.
    /// </summary>
    public UpgradeTreeNode Init(UpgradeState upgradeState)
    {
        UpgradeState = upgradeState;
        Upgrade = Upgrades.GetUpgrade(UpgradeState.UpgradeName);
        // A failed lookup is only logged, and Upgrade stays null. OnLocalizationChanged then shows
        // "???".
        if (Upgrade == null)
            GD.PrintErr("Upgrade not found: " + UpgradeState.UpgradeName);

        BG = GetNode<TextureRect>("BG");
        Icon = GetNode<TextureRect>("Icon");
        // OutputLink is optional, so Refresh checks it for null before tinting.
        OutputLink = GetNodeOrNull<TextureRect>("OutputLink");

        var upgradeLevel = UpgradeState.GetUpgradeLevel();
        IsDemoBlocked = upgradeLevel is { IsFullGameOnly: true } && false;

        OnLocalizationChanged();
        return this;
    }

    /// <summary>
    /// Example with a node at level 3: player level 2 passes UpgradeLevelIsValidToBuy, so the node
    /// is Available if the prerequisite is owned. Player level 3 fails that check and 3 &gt;= 3, so
    /// it is Purchased. Player level 1 is Unavailable.
    /// </summary>
    public void RefreshState()
    {
        if (Game.LocalPlayerSaveData.UpgradeLevels.TryGetValue(UpgradeState.UpgradeName, out var currentLevel))
        {
            if (currentLevel >= UpgradeState.UpgradeLevel && !UpgradeLevelIsValidToBuy())
                State = UpgradeTreeNodeState.Purchased;
            else if (ArePrerequisitesMet && UpgradeLevelIsValidToBuy())
                State = UpgradeTreeNodeState.Available;
            else
                State = UpgradeTreeNodeState.Unavailable;
        }
        else
        {
            // With no entry for this upgrade in the save data, the node is Unavailable whatever
            // its prerequisites.
            State = UpgradeTreeNodeState.Unavailable;
        }

        Refresh();
    }

    /// <summary>
    /// Sets only the resting look. This replaces any hover texture that Process put on BG.
    /// </summary>
    private void Refresh()
    {
        switch (State)
        {
            case UpgradeTreeNodeState.Unavailable:
                BG.Texture = UnpurchasedBG;
                BG.Modulate = Colors.DarkGray;
                Icon.Modulate = Colors.Black;
                if (OutputLink != null)
                    OutputLink.Modulate = Colors.DarkGray;
                break;
            case UpgradeTreeNodeState.Available:
                BG.Texture = UnpurchasedBG;
                BG.Modulate = Colors.Gray;
                Icon.Modulate = Colors.Gray;
                if (OutputLink != null)
                    OutputLink.Modulate = Colors.Gray;
                break;
            case UpgradeTreeNodeState.Purchased:
                BG.Texture = PurchasedBG;
                BG.Modulate = Colors.White;
                Icon.Modulate = Colors.White;
                if (OutputLink != null)
                    OutputLink.Modulate = Colors.White;
                break;
        }
    }

    /// <summary>
    /// Rebuilds the tooltip strings. Rocket and Nuke show the player's next level, or a max-level
    /// string, rather than this node's level. Material category upgrades go to
    /// DoTooltipForPixelCategory, and every other upgrade uses this node's own level entry.
    /// </summary>
    public void OnLocalizationChanged()
    {
        if (Game.LocalPlayerSaveData == null)
        {
            LocalizedUpgradeName = "???";
            LocalizedUpgradeDescription = "???";
            return;
        }

        if (Upgrade == null)
        {
            GD.PrintErr("Upgrade not found: " + UpgradeState.UpgradeName);
            LocalizedUpgradeName = "???";
            LocalizedUpgradeDescription = "???";
            return;
        }

        // Cleared first so that only the category branch can switch the side tooltip on.
        ShowSideTooltip = false;

        if (Upgrade.Name == "Rocket")
        {
            var currentLevel = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName);
            if (Upgrade.IsMaxLevel(currentLevel))
            {
                LocalizedUpgradeName = Tr("UPGRADE_ROCKET_LEVEL_MAX");
                LocalizedUpgradeDescription = "";
            }
            else
            {
                // Level N is stored at index N-1, so indexing by the current level gives the next
                // level. For example, player level 1 reads UpgradeCosts[1], which is level 2.
                var upgradeLevel = Upgrade.UpgradeCosts[currentLevel];
                LocalizedUpgradeName = Tr(upgradeLevel.TooltipLocId);
                LocalizedUpgradeDescription = Tr(upgradeLevel.LocIdDescription);
            }
        }
        else if (Upgrade.Name == "Nuke")
        {
            var currentLevel = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName);
            if (Upgrade.IsMaxLevel(currentLevel))
            {
                LocalizedUpgradeName = Tr("UPGRADE_NUKE_LEVEL_MAX");
                LocalizedUpgradeDescription = "";
            }
            else
            {
                var upgradeLevel = Upgrade.UpgradeCosts[currentLevel];
                LocalizedUpgradeName = Tr(upgradeLevel.TooltipLocId);
                LocalizedUpgradeDescription = Tr(upgradeLevel.LocIdDescription);
            }
        }
        else if (Upgrade.Name == "MaterialCategoryComputers")
        {
            DoTooltipForPixelCategory(CraftableCategoryIndex.Computers);
        }
        else if (Upgrade.Name == "MaterialCategoryElectronics")
        {
            DoTooltipForPixelCategory(CraftableCategoryIndex.Electronics);
        }
        else if (Upgrade.Name == "MaterialCategoryExperimental")
        {
            DoTooltipForPixelCategory(CraftableCategoryIndex.Experimental);
        }
        else if (Upgrade.Name == "MaterialCategoryFilters")
        {
            DoTooltipForPixelCategory(CraftableCategoryIndex.Filters);
        }
        else if (Upgrade.Name == "MaterialCategoryTemperature")
        {
            DoTooltipForPixelCategory(CraftableCategoryIndex.Temperature);
        }
        else if (Upgrade.Name == "MaterialCategoryLasers")
        {
            DoTooltipForPixelCategory(CraftableCategoryIndex.Lasers);
        }
        else
        {
            // A node at level N reads entry N-1.
            var upgradeLevel = Upgrade.UpgradeCosts[UpgradeState.UpgradeLevel - 1];
            LocalizedUpgradeName = Tr(upgradeLevel.TooltipLocId);
            LocalizedUpgradeDescription = Tr(upgradeLevel.LocIdDescription);
        }
    }

    /// <summary>
    /// At max level the node shows its own level's text. Otherwise it shows the next level's text
    /// plus a side tooltip that lists the category's base materials, one per line.
    /// </summary>
    private void DoTooltipForPixelCategory(CraftableCategoryIndex categoryIndex)
    {
        var candidateLevel = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName);
        if (Upgrade.IsMaxLevel(candidateLevel))
        {
            var upgradeLevel = Upgrade.UpgradeCosts[UpgradeState.UpgradeLevel - 1];
            LocalizedUpgradeName = Tr(upgradeLevel.TooltipLocId);
            LocalizedUpgradeDescription = Tr(upgradeLevel.LocIdDescription);
            return;
        }

        ShowSideTooltip = true;

        var upgradeTooltip = Upgrade.UpgradeCosts[candidateLevel];
        LocalizedUpgradeName = Tr(upgradeTooltip.TooltipLocId);
        LocalizedUpgradeDescription = Tr(upgradeTooltip.LocIdDescription);

        LocalizedSideTooltipName = Tr("UPGRADE_SIDE_TOOLTIP_MATERIALS_IN_CATEGORY");
        LocalizedSideTooltipDescription = "";

        // Ids are cast to short for the lookup. Ids with no base material are skipped.
        foreach (int materialTypeId in Craftables.GetCategory(categoryIndex).MaterialTypeIds)
            if (Materials.TryGetBaseMaterial((short)materialTypeId, out var material))
                LocalizedSideTooltipDescription += Tr(material.GetLocalizedNameWithBackup()) + "\n";
    }

    public bool UpgradeLevelIsValidToBuy()
    {
        // Rocket and Nuke can be bought again and again, so any level below max is valid.
        if (UpgradeState.UpgradeName == "Rocket" || UpgradeState.UpgradeName == "Nuke")
        {
            var candidateLevel = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName);
            if (Upgrade.IsMaxLevel(candidateLevel))
                return false;
        }
        else
        {
            var candidateLevel = Game.LocalPlayerSaveData.GetUpgradeLevel(UpgradeState.UpgradeName);
            // Other upgrades are buyable only as the next step, e.g. a level 2 node when the
            // player is at level 1.
            if (candidateLevel != UpgradeState.UpgradeLevel - 1)
                return false;

            if (Upgrade.IsMaxLevel(candidateLevel))
                return false;
        }

        return true;
    }

    /// <summary>
    /// The checks match RefreshState. The purchase is not applied here; the message carries the
    /// upgrade name, the local player id and the current simulation tick.
    /// </summary>
    public void OnLeftClicked()
    {
        if (PrerequisiteNode != null && !PrerequisiteNode.HasUpgrade)
            return;

        if (!UpgradeLevelIsValidToBuy())
            return;

        // Any CanBuy result other than CanBuy or ToolboxFull does nothing.
        if (Upgrade.CanBuy == CanBuyTestResult.CanBuy)
            ClientMsg_Upgrade.SendMessage(Upgrade.Name, Avatars.LocalAvatar.PlayerId, Simulation.CurrentState.Tick);
        else if (Upgrade.CanBuy == CanBuyTestResult.ToolboxFull)
            Gameplay.UpgradeTooltip.SetTimedOverride("TOOLBOX_IS_FULL", 1f);

        // Refresh reuses the current State without recomputing it.
        OnLocalizationChanged();
        Refresh();
    }

    /// <summary>
    /// While a hovered node is Available, the background shows whether it can be bought right now.
    /// In every other case Refresh runs each frame, which restores the resting texture once the
    /// pointer leaves.
    /// </summary>
    public void Process(float delta)
    {
        if (IsHovered && State == UpgradeTreeNodeState.Available)
        {
            if (Upgrade.CanBuy == CanBuyTestResult.CanBuy)
                BG.Texture = HoveredCanBuyBG;
            else
                BG.Texture = HoveredCannotBuyBG;
        }
        else
        {
            Refresh();
        }
    }
}

/// <summary>
/// Names an upgrade and the level a tree node stands for. Levels here are counted from 1.
/// </summary>
public struct UpgradeState
{
    public string UpgradeName;

    public int UpgradeLevel;

    public bool UsePlayerUpgradeLevel;

    /// <summary>
    /// Returns the entry for this level, or the last entry when the level is past the end. With 3
    /// entries, level 5 gives UpgradeCosts[2] and level 2 gives UpgradeCosts[1]. An unknown upgrade
    /// or a negative level is logged and returns null.
    /// </summary>
    public UpgradeLevel GetUpgradeLevel()
    {
        var upgradeTreeUpgrade = Upgrades.GetUpgrade(UpgradeName);
        if (upgradeTreeUpgrade == null || UpgradeLevel < 0)
        {
            GD.PrintErr($"Invalid upgrade or level: {upgradeTreeUpgrade?.Name}, Level: {UpgradeLevel}");
            return null;
        }

        if (UpgradeLevel >= upgradeTreeUpgrade.UpgradeCosts.Count)
            return upgradeTreeUpgrade.UpgradeCosts[^1];

        return upgradeTreeUpgrade.UpgradeCosts[UpgradeLevel - 1];
    }
}
