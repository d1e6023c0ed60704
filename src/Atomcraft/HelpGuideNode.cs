/*
 * Drives one upgrade-backed entry in the help guide: its look, its hover feedback and its press
 * behaviour. Init must run first, since it resolves the upgrade, fetches the child nodes, wires
 * the button and caches localized text. RefreshState works out one of three states from save data
 * and the prerequisite node, then Refresh tints the icon, background and link to match. Process
 * runs per frame: it eases the icon scale and swaps hover textures, otherwise reapplying Refresh.
 * A press opens the help screen for owned entries or sends a purchase request for buyable ones.
 */
using Godot;

namespace Atomcraft;

public partial class HelpGuideNode : Control
{
    /// <summary>
    /// Optional; when null, ArePrerequisitesMet is true and the node never waits on another entry.
    /// </summary>
    [Export] public HelpGuideNode PrerequisiteNode;

    public Godot.Button Button { get; private set; }
    private Godot.TextureRect BG;
    private Godot.AnimatedSprite2D AnimatedSprite2D;
    private Godot.Sprite2D Sprite2D;
    private Godot.TextureRect OutputLink;

    public HelpGuideNodeId HelpGuideNodeId { get; private set; }
    public string LocIdTitle { get; private set; }
    public HelpGuideNodeState State { get; private set; }
    public bool IsAvailable => State == HelpGuideNodeState.Available;
    public bool IsSilhouetted => State == HelpGuideNodeState.Unavailable;

    private static Texture2D UnpurchasedBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_gray.png");
    private static Texture2D PurchasedBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_white.png");
    private static Texture2D HoveredCanBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_green.png");
    private static Texture2D HoveredCannotBuyBG = ResourceLoader.Load<Texture2D>("res://Art/UI/ui_upgrade_red.png");
    private static readonly Vector2 HOVER_SCALE = new Vector2(1.2f, 1.2f);

    public Upgrade Upgrade { get; private set; }

    public string LocalizedUpgradeName { get; private set; }
    public string LocalizedUpgradeDescription { get; private set; }

    /// <summary>
    /// Reads Upgrade.Name, so it needs an upgrade that Init actually found.
    /// </summary>
    public bool HasUpgrade => Game.LocalPlayerSaveData.GetUpgradeLevel(Upgrade.Name) > 0;
            
    public bool ArePrerequisitesMet => PrerequisiteNode == null || PrerequisiteNode.HasUpgrade;

    public bool IsDemoBlocked { get; private set; } = false;

    /// <summary>
    /// Tests the mouse against BG's rect in this node's local coordinates, so it only works after
    /// Init has assigned BG.
    /// </summary>
    public bool IsHovered => BG.GetRect().HasPoint(GetLocalMousePosition());

    /// <summary>
    /// A missing upgrade is only logged here; Upgrade stays null and OnLocalizationChanged falls
    /// back to "???".
    /// </summary>
    public HelpGuideNode Init(string upgradeName, HelpGuideNodeId helpGuideNodeId)
    {
        HelpGuideNodeId = helpGuideNodeId;
        this.Upgrade = Upgrades.GetUpgrade(upgradeName);
        if(Upgrade == null)
        {
            GD.PrintErr("Upgrade not found: " + upgradeName);
        }
        BG = GetNode<TextureRect>("BG");
        AnimatedSprite2D = GetNode<AnimatedSprite2D>("AnimatedSprite2D");
        Sprite2D = GetNode<Sprite2D>("Sprite2D");
        Button = GetNode<Godot.Button>("Button");
        Button.Pressed += OnButtonPressed;
        // OutputLink may be absent, and Refresh skips tinting it in that case.
        OutputLink = GetNodeOrNull<TextureRect>("OutputLink");
        OnLocalizationChanged();
        return this;
    }

    public void RefreshState()
    {
        // Without save data the previous State and visuals are kept.
        if (Game.LocalPlayerSaveData == null)
        {
            return;
        }
        // Ownership is checked before prerequisites, so an owned entry shows Purchased even if its
        // prerequisite is not owned.
        if (Game.LocalPlayerSaveData.HasUpgrade(Upgrade.Name))
        {
            State = HelpGuideNodeState.Purchased;
        }
        else if (ArePrerequisitesMet)
        {
            State = HelpGuideNodeState.Available;
        }
        else
        {
            State = HelpGuideNodeState.Unavailable;
        }
        Refresh();
    }

    private void Refresh()
    {
        // The icon tint comes from the state colour mapping, while the background and link get
        // explicit colours per state below.
        AnimatedSprite2D.Modulate = HelpGuideNodeColor.GetColor(State);
        Sprite2D.Modulate = HelpGuideNodeColor.GetColor(State);
        switch (State)
        {
            case HelpGuideNodeState.Unavailable:
                BG.Texture = UnpurchasedBG;
                BG.Modulate = Colors.DarkGray;
                if (OutputLink != null)
                {
                    OutputLink.Modulate = Colors.DarkGray;
                }
                break;
            case HelpGuideNodeState.Available:
                BG.Texture = UnpurchasedBG;
                BG.Modulate = Colors.Gray;
                if (OutputLink != null)
                {
                    OutputLink.Modulate = Colors.Gray;
                }
                break;
            case HelpGuideNodeState.Purchased:
                BG.Texture = PurchasedBG;
                BG.Modulate = Colors.White;
                if (OutputLink != null)
                {
                    OutputLink.Modulate = Colors.White;
                }
                break;
        }
    }

    public void OnLocalizationChanged()
    {
        if(Upgrade == null)
        {
            GD.PrintErr("Upgrade not found for help guide node: " + HelpGuideNodeId);
            LocalizedUpgradeName = "???";
            LocalizedUpgradeDescription = "???";
            return;
        }
        // Name and description come from the first cost entry, so UpgradeCosts must hold at least
        // one element.
        var firstLevel = Upgrade.UpgradeCosts[0];
        LocalizedUpgradeName = Tr(firstLevel.TooltipLocId);
        LocalizedUpgradeDescription = Tr(firstLevel.LocIdDescription);
    }

    public void Process(float delta)
    {
        // The 0.15 factor is applied per call and is not scaled by delta; going from 1.0 toward
        // 1.2, the first call gives 1.03.
        Sprite2D.Scale = Sprite2D.Scale.Lerp(
            IsHovered ? HOVER_SCALE : Vector2.One,
            0.15f
        );
        // Hover textures replace Refresh's texture only while hovered and Available; otherwise
        // Refresh restores it on every call.
        if(IsHovered &&  State == HelpGuideNodeState.Available)
        {
            if (Upgrade.CanBuy == CanBuyTestResult.CanBuy)
            {
                BG.Texture = HoveredCanBuyBG;
            }
            else
            {
                BG.Texture = HoveredCannotBuyBG;
            }
        }
        else
        {
            Refresh();
        }
    }

    public void OnButtonPressed()
    {
        
        if (!Visible) { return; }
        if(IsComingSoon) { return; }
        // An owned entry acts as a link to its help screen instead of a purchase.
        if (State == HelpGuideNodeState.Purchased)
        {
            HelpGuideSystem.OpenHelpScreen(HelpGuideNodeId);
            return;
        }
        
        if(PrerequisiteNode != null &&  !PrerequisiteNode.HasUpgrade)
        {
            return;
        }
            
        
        // The achievement and message are sent on the attempt; State changes only when
        // RefreshState later sees the upgrade in save data.
        if (Upgrade.CanBuy == CanBuyTestResult.CanBuy)
        {
            GD.Print("HelpGuideNode: Attempting to purchase upgrade " + Upgrade.Name);
            Achievements.Grant(Achievements.HELP_SINGLE);
            ClientMsg_Upgrade.SendMessage(Upgrade.Name, Avatars.LocalAvatar.PlayerId, Simulation.CurrentState.Tick);
        }
        OnLocalizationChanged();
        Refresh();
    }

    /// <summary>
    /// When true, OnButtonPressed returns before doing anything.
    /// </summary>
    public bool IsComingSoon = false;
}
