using System;
using Godot;

namespace Atomcraft;

/// <summary>
/// A static class with no static constructor, so nothing loads on first access; every property
/// stays null until Init is called.
/// </summary>
public static class Prefabs
{
    /// <summary>
    /// The only resource here that is not a PackedScene; it is loaded from a .tres file and cast to
    /// Theme.
    /// </summary>
    public static Theme DefaultTheme { get; private set; }
    
    /// <summary>
    /// A PackedScene is a template that has to be instantiated to produce nodes, and one
    /// PackedScene object is shared by every reader of the property.
    /// </summary>
    public static PackedScene Artifact { get; private set; }
    public static PackedScene Avatar { get; private set; }
    public static PackedScene Bullet { get; private set; }
    public static PackedScene CustomMouseCursor { get; private set; }
    public static PackedScene MinimapAvatar { get; private set; }
    public static PackedScene NPC { get; private set; }
    public static PackedScene NPCSpaceship { get; private set; }
    public static PackedScene Nuke { get; private set; }
    public static PackedScene Rocket { get; private set; }
    public static PackedScene WaterBalloon { get; private set; }
    public static PackedScene AI_Bat { get; private set; }
    public static PackedScene AI_Cow { get; private set; }
    public static PackedScene AI_Chicken { get; private set; }
    public static PackedScene AI_RedSlime { get; private set; }
    public static PackedScene AI_OrangeSlime { get; private set; }
    public static PackedScene AI_YellowSlime { get; private set; }
    public static PackedScene AI_GreenSlime { get; private set; }
    public static PackedScene AI_BlueSlime { get; private set; }
    public static PackedScene AI_PurpleSlime { get; private set; }
    public static PackedScene AI_BigGreenSlime { get; private set; }
    public static PackedScene AI_Ghost { get; private set; }
    public static PackedScene AI_Dragon_Head { get; private set; }
    public static PackedScene AI_Dragon_Body { get; private set; }

    public static PackedScene ControlRebindingUIElement { get; private set; }
    public static PackedScene ReactionTypeUIElement { get; private set; }
    public static PackedScene UpgradeUIElement { get; private set; }
    public static PackedScene RecipeUIElement { get; private set; }
    public static PackedScene InventorySlotPlain { get; private set; }
    public static PackedScene MaterialSearchUIElement { get; private set; }
    public static PackedScene FormulaUIElement { get; private set; }
    public static PackedScene MaterialIconSmall { get; private set; }
    public static PackedScene PlayerInventoryMaterialUIElement { get; private set; }
    public static PackedScene ShipInventoryMaterialUIElement { get; private set; }
    public static PackedScene CraftableButton { get; private set; }
    public static PackedScene UIBlueprintEntry { get; private set; }
    public static PackedScene UIStatusEffect { get; private set; }
    
    /// <summary>
    /// Loaded in Init after UIStatusEffect and before the profile and world buttons.
    /// </summary>
    public static PackedScene WorldMapSpaceshipIcon { get; private set; }

    /// <summary>
    /// The four help scenes are loaded last in Init, after ProfileButton and WorldButton, even
    /// though they are declared before them.
    /// </summary>
    public static PackedScene HelpTopicButton { get; private set; }
    public static PackedScene HelpBuffer { get; private set; }
    public static PackedScene HelpImages { get; private set; }
    public static PackedScene HelpTextBlock { get; private set; }
    
    public static PackedScene ProfileButton { get; private set; }
    public static PackedScene WorldButton { get; private set; }
    
    /// <summary>
    /// Loads everything in sequence with the same pattern: build the path, load with cache reuse,
    /// cast, and log if the result is null. Calling Init again assigns each property again, and
    /// with CacheMode.Reuse a resource still held in the cache comes back as the same instance
    /// rather than being read from disk again.
    /// </summary>
    public static void Init()
    {
        // The path points at a .tres resource and not a scene, which is why this load is cast to
        // Theme instead of PackedScene.
        string defaultThemePath = "res://UI/DefaultFont.tres";
        // An empty type hint lets Godot choose the loader from the file itself. The explicit cast
        // throws InvalidCastException if the file holds some other resource type, so only a failed
        // load, which returns null, reaches the check below.
        DefaultTheme = (Theme)ResourceLoader.Load(defaultThemePath, "", ResourceLoader.CacheMode.Reuse);
        // A null here only means the load failed; Init does not stop or throw, so later readers of
        // DefaultTheme get null.
        if (DefaultTheme == null)
        {
	        // GD.PrintErr only writes to the error output, so execution continues with the next
	        // resource.
	        GD.PrintErr("Failed to load default theme from path: " + defaultThemePath);
        }
        
        // The first scene loaded; no load in Init reads another property, so the order of these
        // blocks has no effect on the results.
        string artifactPath = "res://Prefabs/Artifact.tscn";
        Artifact = (PackedScene)ResourceLoader.Load(artifactPath, "", ResourceLoader.CacheMode.Reuse);
        if (Artifact == null)
        {
	        GD.PrintErr("Failed to load artifact scene from path: " + artifactPath);
        }
        
        // Start of the creature block. The file name, property name and log text all follow the
        // AI_ name, so adding a creature means a new property plus a block like this one.
        string AI_BatPath = "res://Prefabs/AI_Bat.tscn";
        AI_Bat = (PackedScene)ResourceLoader.Load(AI_BatPath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_Bat == null)
        {
	        GD.PrintErr("Failed to load AI Bat scene from path: " + AI_BatPath);
        }
        
        string AI_CowPath = "res://Prefabs/AI_Cow.tscn";
        AI_Cow = (PackedScene)ResourceLoader.Load(AI_CowPath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_Cow == null)
        {
	        GD.PrintErr("Failed to load AI Cow scene from path: " + AI_CowPath);
        }
        
        string AI_ChickenPath = "res://Prefabs/AI_Chicken.tscn";
        AI_Chicken = (PackedScene)ResourceLoader.Load(AI_ChickenPath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_Chicken == null)
        {
	        GD.PrintErr("Failed to load AI Chicken scene from path: " + AI_ChickenPath);
        }
        
        // Each slime colour is its own scene file, and a failure logs that colour, so one broken
        // slime leaves the others loaded.
        string AI_RedSlimePath = "res://Prefabs/AI_RedSlime.tscn";
        AI_RedSlime = (PackedScene)ResourceLoader.Load(AI_RedSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_RedSlime == null)
        {
	        GD.PrintErr("Failed to load AI Red Slime scene from path: " + AI_RedSlimePath);
        }
        
        string AI_OrangeSlimePath = "res://Prefabs/AI_OrangeSlime.tscn";
        AI_OrangeSlime = (PackedScene)ResourceLoader.Load(AI_OrangeSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_OrangeSlime == null)
        {
	        GD.PrintErr("Failed to load AI Orange Slime scene from path: " + AI_OrangeSlimePath);
        }
        
        string AI_YellowSlimePath = "res://Prefabs/AI_YellowSlime.tscn";
        AI_YellowSlime = (PackedScene)ResourceLoader.Load(AI_YellowSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_YellowSlime == null)
        {
	        GD.PrintErr("Failed to load AI Yellow Slime scene from path: " + AI_YellowSlimePath);
        }
        
        string AI_GreenSlimePath = "res://Prefabs/AI_GreenSlime.tscn";
        AI_GreenSlime = (PackedScene)ResourceLoader.Load(AI_GreenSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_GreenSlime == null)
        {
	        GD.PrintErr("Failed to load AI Green Slime scene from path: " + AI_GreenSlimePath);
        }
        
        string AI_BlueSlimePath = "res://Prefabs/AI_BlueSlime.tscn";
        AI_BlueSlime = (PackedScene)ResourceLoader.Load(AI_BlueSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_BlueSlime == null)
        {
	        GD.PrintErr("Failed to load AI Blue Slime scene from path: " + AI_BlueSlimePath);
        }
        
        string AI_PurpleSlimePath = "res://Prefabs/AI_PurpleSlime.tscn";
        AI_PurpleSlime = (PackedScene)ResourceLoader.Load(AI_PurpleSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_PurpleSlime == null)
        {
	        GD.PrintErr("Failed to load AI Purple Slime scene from path: " + AI_PurpleSlimePath);
        }
        
        // BigGreenSlime has its own file and is not derived from the GreenSlime scene loaded just
        // above.
        string AI_BigGreenSlimePath = "res://Prefabs/AI_BigGreenSlime.tscn";
        AI_BigGreenSlime = (PackedScene)ResourceLoader.Load(AI_BigGreenSlimePath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_BigGreenSlime == null)
        {
	        GD.PrintErr("Failed to load AI Big Green Slime scene from path: " + AI_BigGreenSlimePath);
        }
        
        string AI_GhostPath = "res://Prefabs/AI_Ghost.tscn";
        AI_Ghost = (PackedScene)ResourceLoader.Load(AI_GhostPath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_Ghost == null)
        {
	        GD.PrintErr("Failed to load AI Ghost scene from path: " + AI_GhostPath);
        }
        
        // Dragon head and body are two separate scenes with separate null checks, so either can
        // load while the other fails.
        string AI_Dragon_HeadPath = "res://Prefabs/AI_Dragon_Head.tscn";
        AI_Dragon_Head = (PackedScene)ResourceLoader.Load(AI_Dragon_HeadPath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_Dragon_Head == null)
        {
	        GD.PrintErr("Failed to load AI Dragon Head scene from path: " + AI_Dragon_HeadPath);
        }
        
        string AI_Dragon_BodyPath = "res://Prefabs/AI_Dragon_Body.tscn";
        AI_Dragon_Body = (PackedScene)ResourceLoader.Load(AI_Dragon_BodyPath, "", ResourceLoader.CacheMode.Reuse);
        if (AI_Dragon_Body == null)
        {
	        GD.PrintErr("Failed to load AI Dragon Body scene from path: " + AI_Dragon_BodyPath);
        }
        
        // Avatar is declared before the AI_ properties but loaded after them; declaration order
        // and load order differ throughout this class.
        string avatarPath = "res://Prefabs/Avatar.tscn";
        Avatar = (PackedScene)ResourceLoader.Load(avatarPath, "", ResourceLoader.CacheMode.Reuse);
        if (Avatar == null)
        {
	        GD.PrintErr("Failed to load avatar scene from path: " + avatarPath);
        }
        
        // Bullet, Rocket, Nuke and WaterBalloon are loaded in this order; Rocket comes before Nuke
        // here even though Nuke is declared first.
        string bulletPath = "res://Prefabs/Bullet.tscn";
        Bullet = (PackedScene)ResourceLoader.Load(bulletPath, "", ResourceLoader.CacheMode.Reuse);
        if (Bullet == null)
        {
	        GD.PrintErr("Failed to load bullet scene from path: " + bulletPath);
        }
        
        // CustomMouseCursor is stored as a scene template like the others, so a node still has to
        // be instantiated from it before use.
        string customMouseCursorPath = "res://Prefabs/CustomMouseCursor.tscn";
        CustomMouseCursor = (PackedScene)ResourceLoader.Load(customMouseCursorPath, "", ResourceLoader.CacheMode.Reuse);
        if (CustomMouseCursor == null)
        {
	        GD.PrintErr("Failed to load custom mouse cursor scene from path: " + customMouseCursorPath);
        }
        
        string minimapAvatarPath = "res://Prefabs/MinimapAvatar.tscn";
        MinimapAvatar = (PackedScene)ResourceLoader.Load(minimapAvatarPath, "", ResourceLoader.CacheMode.Reuse);
        if (MinimapAvatar == null)
        {
	        GD.PrintErr("Failed to load minimap avatar scene from path: " + minimapAvatarPath);
        }
        
        // NPC and NPCSpaceship are separate files, each with its own error message naming the
        // missing scene.
        string npcPath = "res://Prefabs/NPC.tscn";
        NPC = (PackedScene)ResourceLoader.Load(npcPath, "", ResourceLoader.CacheMode.Reuse);
        if (NPC == null)
        {
	        GD.PrintErr("Failed to load NPC scene from path: " + npcPath);
        }
        
        string npcSpaceshipPath = "res://Prefabs/NPCSpaceship.tscn";
        NPCSpaceship = (PackedScene)ResourceLoader.Load(npcSpaceshipPath, "", ResourceLoader.CacheMode.Reuse);
        if (NPCSpaceship == null)
        {
	        GD.PrintErr("Failed to load NPC Spaceship scene from path: " + npcSpaceshipPath);
        }
        
        string rocketPath = "res://Prefabs/Rocket.tscn";
        Rocket = (PackedScene)ResourceLoader.Load(rocketPath, "", ResourceLoader.CacheMode.Reuse);
        if (Rocket == null)
        {
	        GD.PrintErr("Failed to load rocket scene from path: " + rocketPath);
        }
        
        string nukePath = "res://Prefabs/Nuke.tscn";
        Nuke = (PackedScene)ResourceLoader.Load(nukePath, "", ResourceLoader.CacheMode.Reuse);
        if (Nuke == null)
        {
	        GD.PrintErr("Failed to load nuke scene from path: " + nukePath);
        }
        
        string waterBalloonPath = "res://Prefabs/WaterBalloon.tscn";
        WaterBalloon = (PackedScene)ResourceLoader.Load(waterBalloonPath, "", ResourceLoader.CacheMode.Reuse);
        if (WaterBalloon == null)
        {
	        GD.PrintErr("Failed to load Water Balloon scene from path: " + waterBalloonPath);
        }
        
        // Start of the UI element templates, which use the same load-cast-check pattern as the
        // gameplay scenes above.
        string controlRebindingUIElementPath = "res://Prefabs/ControlRebindingUIElement.tscn";
        ControlRebindingUIElement = (PackedScene)ResourceLoader.Load(controlRebindingUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (ControlRebindingUIElement == null)
        {
	        GD.PrintErr("Failed to load Control Rebinding UI Element scene from path: " + controlRebindingUIElementPath);
        }
        
        string reactionTypeUIElementPath = "res://Prefabs/ReactionTypeUIElement.tscn";
        ReactionTypeUIElement = (PackedScene)ResourceLoader.Load(reactionTypeUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (ReactionTypeUIElement == null)
        {
	        GD.PrintErr("Failed to load Reaction Type UI Element scene from path: " + reactionTypeUIElementPath);
        }

        string upgradeUIElementPath = "res://Prefabs/UpgradeUIElement.tscn";
        UpgradeUIElement = (PackedScene)ResourceLoader.Load(upgradeUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (UpgradeUIElement == null)
        {
	        GD.PrintErr("Failed to load Upgrade UI Element scene from path: " + upgradeUIElementPath);
        }
        
        string recipeUIElementPath = "res://Prefabs/RecipeUIElement.tscn";
        RecipeUIElement = (PackedScene)ResourceLoader.Load(recipeUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (RecipeUIElement == null)
        {
	        GD.PrintErr("Failed to load Recipe UI Element scene from path: " + recipeUIElementPath);
        }

        // InventorySlotPlain is loaded between the recipe and material-search elements; nothing
        // here depends on that position.
        string inventorySlotPlainPath = "res://Prefabs/InventorySlotPlain.tscn";
        InventorySlotPlain = (PackedScene)ResourceLoader.Load(inventorySlotPlainPath, "", ResourceLoader.CacheMode.Reuse);
        if (InventorySlotPlain == null)
        {
	        GD.PrintErr("Failed to load Inventory Slot Plain scene from path: " + inventorySlotPlainPath);
        }
        
        string materialSearchUIElementPath = "res://Prefabs/MaterialSearchUIElement.tscn";
        MaterialSearchUIElement = (PackedScene)ResourceLoader.Load(materialSearchUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (MaterialSearchUIElement == null)
        {
	        GD.PrintErr("Failed to load Material Search UI Element scene from path: " + materialSearchUIElementPath);
        }
        
        string formulaUIElementPath = "res://Prefabs/FormulaUIElement.tscn";
        FormulaUIElement = (PackedScene)ResourceLoader.Load(formulaUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (FormulaUIElement == null)
        {
	        GD.PrintErr("Failed to load Formula UI Element scene from path: " + formulaUIElementPath);
        }
        
        string materialIconSmallPath = "res://Prefabs/MaterialIconSmall.tscn";
        MaterialIconSmall = (PackedScene)ResourceLoader.Load(materialIconSmallPath, "", ResourceLoader.CacheMode.Reuse);
        if (MaterialIconSmall == null)
        {
	        GD.PrintErr("Failed to load Material Icon Small scene from path: " + materialIconSmallPath);
        }
        
        // The player and ship inventory material elements come from two different scene files.
        string playerInventoryMaterialUIElementPath = "res://Prefabs/PlayerInventoryMaterialUIElement.tscn";
        PlayerInventoryMaterialUIElement = (PackedScene)ResourceLoader.Load(playerInventoryMaterialUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (PlayerInventoryMaterialUIElement == null)
        {
	        GD.PrintErr("Failed to load Player Inventory Material UI Element scene from path: " + playerInventoryMaterialUIElementPath);
        }
        
        string shipInventoryMaterialUIElementPath = "res://Prefabs/ShipInventoryMaterialUIElement.tscn";
        ShipInventoryMaterialUIElement = (PackedScene)ResourceLoader.Load(shipInventoryMaterialUIElementPath, "", ResourceLoader.CacheMode.Reuse);
        if (ShipInventoryMaterialUIElement == null)
        {
	        GD.PrintErr("Failed to load Ship Inventory Material UI Element scene from path: " + shipInventoryMaterialUIElementPath);
        }
        
        string craftableButtonPath = "res://Prefabs/CraftableButton.tscn";
        CraftableButton = (PackedScene)ResourceLoader.Load(craftableButtonPath, "", ResourceLoader.CacheMode.Reuse);
        if (CraftableButton == null)
        {
	        GD.PrintErr("Failed to load Craftable Button scene from path: " + craftableButtonPath);
        }
        
        string uiBlueprintEntryPath = "res://UI/UIBlueprintEntry.tscn";
        UIBlueprintEntry = (PackedScene)ResourceLoader.Load(uiBlueprintEntryPath, "", ResourceLoader.CacheMode.Reuse);
        if (UIBlueprintEntry == null)
        {
	        GD.PrintErr("Failed to load UI Blueprint Entry scene from path: " + uiBlueprintEntryPath);
        }
        
        string uiStatusEffectPath = "res://Prefabs/UIStatusEffect.tscn";
        UIStatusEffect = (PackedScene)ResourceLoader.Load(uiStatusEffectPath, "", ResourceLoader.CacheMode.Reuse);
        if (UIStatusEffect == null)
        {
	        GD.PrintErr("Failed to load UI Status Effect scene from path: " + uiStatusEffectPath);
        }
        
        // The log message spells out the property name in words so a failure can be traced to this
        // property.
        string worldMapSpaceshipIconPath = "res://Prefabs/WorldMapSpaceshipIcon.tscn";
        WorldMapSpaceshipIcon = (PackedScene)ResourceLoader.Load(worldMapSpaceshipIconPath, "", ResourceLoader.CacheMode.Reuse);
        if (WorldMapSpaceshipIcon == null)
        {
	        GD.PrintErr("Failed to load World Map Spaceship Icon scene from path: " + worldMapSpaceshipIconPath);
        }
        
        // ProfileButton and WorldButton are loaded before the help scenes although they are
        // declared after them.
        string profileButtonPath = "res://Prefabs/ProfileButton.tscn";
        ProfileButton = (PackedScene)ResourceLoader.Load(profileButtonPath, "", ResourceLoader.CacheMode.Reuse);
        if (ProfileButton == null)
        {
	        GD.PrintErr("Failed to load Profile Button scene from path: " + profileButtonPath);
        }
        
        string worldButtonPath = "res://Prefabs/WorldButton.tscn";
        WorldButton = (PackedScene)ResourceLoader.Load(worldButtonPath, "", ResourceLoader.CacheMode.Reuse);
        if (WorldButton == null)
        {
	        GD.PrintErr("Failed to load World Button scene from path: " + worldButtonPath);
        }
        
        // Start of the help block, the last four loads; if one of them fails, Init still returns
        // normally.
        string helpTopicButtonPath = "res://Prefabs/HelpTopicButton.tscn";
        HelpTopicButton = (PackedScene)ResourceLoader.Load(helpTopicButtonPath, "", ResourceLoader.CacheMode.Reuse);
        if (HelpTopicButton == null)
        {
	        GD.PrintErr("Failed to load Help Topic Button scene from path: " + helpTopicButtonPath);
        }
        
        string helpBufferPath = "res://Prefabs/HelpBuffer.tscn";
        HelpBuffer = (PackedScene)ResourceLoader.Load(helpBufferPath, "", ResourceLoader.CacheMode.Reuse);
        if (HelpBuffer == null)
        {
	        GD.PrintErr("Failed to load Help Buffer scene from path: " + helpBufferPath);
        }
        
        string helpImagesPath = "res://Prefabs/HelpImages.tscn";
        HelpImages = (PackedScene)ResourceLoader.Load(helpImagesPath, "", ResourceLoader.CacheMode.Reuse);
        if (HelpImages == null)
        {
	        GD.PrintErr("Failed to load Help Images scene from path: " + helpImagesPath);
        }
        
        // The final load; after it Init returns with no summary of failures, so the error log is
        // the only record of what is missing.
        string helpTextBlockPath = "res://Prefabs/HelpTextBlock.tscn";
        HelpTextBlock = (PackedScene)ResourceLoader.Load(helpTextBlockPath, "", ResourceLoader.CacheMode.Reuse);
        if (HelpTextBlock == null)
        {
	        GD.PrintErr("Failed to load Help Text Block scene from path: " + helpTextBlockPath);
        }
    }
}
