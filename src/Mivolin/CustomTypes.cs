/*
 * Declares shared signatures and plain data types used across the game, with no logic of their
 * own. The delegates name callback shapes for interaction, impacts, pixel effects, colour
 * sampling, tool use, console commands and world generation. The enums name states for tools, hub
 * and NPC tabs, weather, tutorials, inventory sorting and similar choices. The structs carry
 * results or settings between callers. Enum values are implicit except in StatusEffectEnum, so
 * each value is its position in the list, and reordering members changes any stored or sent
 * numbers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using MessagePack;
using Godot;
using Steamworks;

namespace Atomcraft;

public delegate void ActorInteractDelegate(Player player); // Interact() doesn't return "true" if successful
public delegate bool ActorIsInteractableDelegate(Player player);
public delegate bool CanUnlockDelegate();
/// <summary>
/// The handler gets both the source and the target cell, plus the field and the current tick, so it
/// can act on either cell. What the returned bool means is up to the code that invokes the
/// delegate.
/// </summary>
public delegate bool OnImpactDelegate(int sourceX, int sourceY, int targetX, int targetY, SimField field, int tick);
public delegate void PixelDelegate(int x, int y);
/// <summary>
/// The effect works on one cell of a SimSnapshot. The int parameter is passed through unchanged, so
/// each effect decides how to use it.
/// </summary>
public delegate void SimulationPixelEffect(int x, int y, SimSnapshot state, int parameter);
public delegate void ToggleToolDelegate();
public delegate CanUseResponse ToolCanUseDelegate(Avatar avatar);
public delegate void ToolUseDelegate(Player player);

public delegate void ToolOrientationFunction(Avatar avatar, float angle);

public delegate System.Collections.Generic.List<Vector2I> GetValidSpawnPositionsDelegate();

/// <summary>
/// ColorDelegate takes the material on every call. ColorSamplerFactory instead binds a BaseMaterial
/// once and returns a ColorSampler that then needs only position and tick.
/// </summary>
public delegate Godot.Color ColorDelegate(int x, int y, int tick, BaseMaterial material);
public delegate Godot.Color ColorSampler(int x, int y, int tick);
public delegate ColorSampler ColorSamplerFactory(BaseMaterial baseMaterial);

/// <summary>
/// The handler receives the command word and its split arguments, and reports through
/// ConsoleCommandResult: Success, Failure_UnknownCommand or Error, plus a message.
/// </summary>
public delegate ConsoleCommandResult ConsoleCommandHandler(string command, string[] args);

/// <summary>
/// The Gear_ members are Body 0, Head 1 and Feet 2. Any is the last member, with value 4.
/// </summary>
public enum EquipmentSlotType
{
    Gear_Body,
    Gear_Head,
    Gear_Feet,
    Toolbar,
    Any
}

public enum ToolState
{
    Idle,
    Using
}

/// <summary>
/// The implicit values are head 0, body 1 and feet 2. This order differs from the Gear_ members of
/// EquipmentSlotType (body 0, head 1), so a value of one enum must not be cast to the other.
/// </summary>
public enum GearSlotIds { HEADWEAR_GEAR_SLOT_INDEX, BODY_GEAR_SLOT_INDEX, FOOTWEAR_GEAR_SLOT_INDEX };

public enum CauseOfHealthChange
{
    None,
    Ate,
    Drank,
    Breathed,
    Shot,
    Eaten,
    RanOutOfAir,
    Depressurized,
    Resting,
    Acid,
    Respawn,
    Fall,
    Heat,
    HitHead,
    HeatContact,
    Slimed,
    Laser,
    Haunted,
    Bit,
    Radiation
}

/// <summary>
/// keyAsPropertyName makes MessagePack use each member name as its key, so renaming a field changes
/// the serialized form and breaks reading of older data.
/// </summary>
[MessagePackObject(keyAsPropertyName: true)]
[System.Serializable]
public struct HealthChange
{
    public CauseOfHealthChange Cause;
    public short MaterialTypeId;
    public int Amount;
}

public enum UpgradeSubCategories { Tools, Suit, Food, Items }

/// <summary>
/// None is 0 and is the default. The eight directions then take 1 to 8, each 45 degrees from the
/// previous one: Right 1, DownRight 2, Down 3 and so on, ending at UpRight 8.
/// </summary>
public enum EightWayDirection
{
    None,
    Right,
    DownRight,
    Down,
    DownLeft,
    Left,
    UpLeft,
    Up,
    UpRight
}

public enum CharacterSelectSlotState
{
    NotSelected,
    Selected,
    Locked,
    UnavailableForDemo,
}

public enum CharacterTypeIndex
{
    Human,
    Slug,
    Robot,
    Fire,
    Mushroom,
    Snowman,
    Dog,
    Bee,
    Reaper,
}

/// <summary>
/// The same settings value is passed to both IAvatarBody.ApplySettings and
/// IAvatarHead.ApplySettings.
/// </summary>
public struct AvatarSettings
{
    public Godot.Color HairColor;
    public Godot.Color SkinColor;
    public Godot.Color HelmetColor;
    public Godot.Color SpacesuitColor;
    public int HairId;
    public CharacterTypeIndex CharacterTypeIndex;
}

public interface IAvatarBody
{
    void ApplySettings(AvatarSettings settings);
    /// <summary>
    /// Init returns the interface itself, so a body can be set up and assigned in one expression.
    /// </summary>
    IAvatarBody Init();
    void Process(float elapsed);
    void PlayEightWayAnimOnSpacesuit(EightWayDirection direction);
    void PlayEightWayAnim(EightWayDirection direction);
    void PlayWalkAnim(bool isRight, float distAlongLateralAccelerationCurve);
    void PlayAndStopWalkAnim(bool isRight, float distAlongLateralAccelerationCurve);
    void PlayJumpAnim(bool isRight);
    void StopWalkAnim();
    void SetVisible(bool isVisible);
}

public interface IAvatarTool
{
    /// <summary>
    /// Unlike body and head, a tool is initialized against an Avatar. After that, SetOrientation
    /// takes the aim angle together with the current ToolState.
    /// </summary>
    IAvatarTool Init(Avatar avatar);
    void SetOrientation(float angle, ToolState state);
    void SetVisible(bool visible);
    void Use(Vector2I targetTile);
    void Process(float delta);
}

public interface IAvatarHead
{
    void ApplySettings(AvatarSettings settings);
    IAvatarHead Init();
    void Process(float elapsed);
    void SetFacingDirection(EightWayDirection direction);
    void SetHeadgear(HatType hatType);
    void SetVisible(bool isVisible);
}

public interface IToolSlot
{
    /// <summary>
    /// ToolType and SlotId are read-only here. Changes go through ClearToolType and the pick-up and
    /// put-down hooks.
    /// </summary>
    ToolType ToolType { get; }
    ToolboxSlotId SlotId { get; }
    EquipmentSlotType EquipmentSlotType { get; }
    void OnPickUp();
    void OnPutDown();
    void ClearToolType();
    string GetTooltipString();
}

public enum GhostEyeState
{
    Up,
    Down,
    Left,
    Right,
    Shades,
}

public interface IHubTabWindow
{
    void OnOpen();
    void OnLocalizationChanged();
    void Show();
    void Hide();
}

public enum HubTab
{
    Upgrades,
    Inventory,
    Cooking,
    Toolbox,
    Crafting,
    Spaceship,
    Guide,
    Achievements,
    PeriodicTable,
    Blueprint,
    Progression,
    Map,
    NuclideChart,
    Social,
    Help,
}

public struct InventorySlotContents
{
    public short MaterialTypeId;
    public int Amount;
    /// <summary>
    /// The stack weight is stored in daltons beside the amount, so the slot keeps it without
    /// looking it up again.
    /// </summary>
    public int WeightOfStackInDaltons;
}

public enum SelectMaterialWindowMode
{
    None,
    MatchFilter,
    NonMatchFilter,
    Sensor,
	Multiple
}

public delegate void DelegateVoid();
public delegate void DelegateCollectArtifact(int playerId);

/// <summary>
/// Returned by ToolCanUseDelegate. SpecialCase lets an answer also flag a case such as ConsumeFood,
/// and LocIdResponse holds the text id to show.
/// </summary>
public struct CanUseResponse
{
    public bool CanUse;
    public string LocIdResponse;
    public CanUseSpecialCase SpecialCase;
}

public enum CanUseSpecialCase
{
    None,
    ConsumeFood
}

public interface IStatusEffect
{
    void Process(float delta);
    Texture2D GetIconTexture();
    string GetLabelText();
    string GetDescriptionLocId();
    bool ShouldUpdateDisplay();
    bool IsFinished();
}

/// <summary>
/// The values are backed by ulong and each is a single bit, so effects can be OR-ed into one 64-bit
/// mask. For example, HeatField | Peace = 1 | 4 = 5. None (0) is the empty set.
/// </summary>
public enum StatusEffectEnum : ulong
{
    None = 0,
    HeatField = 1,
    ColdField = 2,
    Peace = 4,
    HeatImmunity = 8,
    Drunkenness = 16,
    Light = 32,
	Antislow = 64,
	WalkThroughWalls = 128
    // must be power of twos up to 2^63!
}

public interface INpcTabWindow
{
    void OnOpen();
    void Show();
    void Hide();
    void Process(float delta);
}

public enum NpcTab
{
    Chat,
    Trading,
    Spaceship
}

public enum NpcEmote
{
    Default,
    Angry,
    Cry,
    Laugh,
    Smile
}

public enum SeasonState
{
    Spring,
    Summer,
    Autumn,
    Winter
}

public struct SpaceshipSystemData
{
    public string LocIdTitle;
    public string LocIdFixed;
    public string LocIdInFullGame;
    public bool OnlyAllowedInFullGame;
    public int CostsRequired;
    /// <summary>
    /// As a struct, a default instance has a null list. It has to be assigned before anyone
    /// iterates it.
    /// </summary>
    public System.Collections.Generic.List<MaterialCost> CostMaterialTypeIds;
}

public enum FlightMode
{
    None,
    Flying,
    Hovering,
}

public enum WeatherState
{
    Sunny,
    Rainstorm,
    Snowstorm,
    Foggy,
    Firestorm,
    AcidRain,
}

public enum HelpGuideNodeId
{
    Basics,
    Hammer,
    SimpleFood,
    SourceOres,
    ForgeDesign,
    Heat,
    Crops,
    Animals,
    PixelCrafting,
    SimpleWiring,
    Blending,
    AdvancedSmelting,
    Fuels,
    Nuclear,
    Brewing,
    Baking,
    Cooking,
    AdvancedWiring,
    Computing,
    Explosives,
    Reclamation,
    Petrochemistry,
    ParticlePhysics,
    MiscEndgame,
    Cake,
}

public enum HelpGuideNodeState
{
    Unavailable,
    Available,
    Purchased
}

public enum UpgradeTreeNodeState
{
    Unavailable,
    Available,
    Purchased
}

public struct HelpCategory
{
    public string Name;
    public string TitleLocId;
    public string[] PageNames;
    public bool DisplayAlphabetically;
}

public enum HelpPageSectionType
{
    Text,
    Image,
    Buffer
}

public struct HelpPageSection
{
    public HelpPageSectionType Type;
    public string Content_0;
    public string Content_1;
    public string Content_2;
}

public struct HelpPage
{
    public string TitleLocId;
    public Texture2D Image;
    public string TextLocId;
}

public interface IEntity
{
    public int Id { get; }
    /// <summary>
    /// Bounds uses System.Drawing.RectangleF rather than a Godot rectangle type. HasMoved is
    /// settable so other code can reset it.
    /// </summary>
    public System.Drawing.RectangleF Bounds { get; }
    public bool HasMoved { get; set; }
    public void Process(float delta);
}

public interface IHoverable
{
    public void OnMouseEntered();
    public void OnMouseExited();
}

public enum NpcMessageType
{
    Greeting,
    Bought,
    Sold,
    ThankYou
}

public enum UIBlueprintEntryStatus
{
    Local,
    FullyLoaded,
    Downloading,
    WorkshopBrowsing
}

public struct BlueprintResult
{
    public Blueprint Blueprint;
    public UIBlueprintEntryStatus Status;
    /// <summary>
    /// The item is nullable, so an entry that has no workshop item can leave it empty.
    /// </summary>
    public Steamworks.Ugc.Item? WorkshopItem;
}

public enum PickupLogTarget
{
    Avatar,
    Mouse,
}

public enum PickupLogSetting
{
    Normal,
    Side,
    DoNotShow,
}

public enum ProjectileType
{
    Rocket,
    Nuke,
    WaterBalloon
}

public enum LowerToolBarType
{
    Materials,
    Blueprints,
    ParticleAccelerator
}

public enum HammerShape
{
    Line,
    UnfilledSquare,
    FilledSquare,
    UnfilledOval,
    FilledOval
}

public enum HammerStyle
{
    Solid,
    Dotted
}

public enum BlueprintCloudStatus
{
    NotInCloud,
    InCloud,
    Uploading
}

public enum BlueprintStatus
{
    LocalOnly,
    OnDisk,
    OnDiskUnsavedChanges,
    BuiltIn
}

public enum EditorToolBrushType
{
    OnePixel,
    Square,
    Circle
}

public enum EditorToolType
{
    Paintbrush,
    Line,
    Rectangle,
    Circle,
    Fill,
    Blueprint,
    Bluehammer
}

public struct ElectrolysisEvent
{
    public int StartX, StartY;
    public int EndX, EndY;
    public int PlayerId;
}

public enum ChickenState
{
    Idle,
    WalkLeft,
    Eating,
    WalkRight
}

public enum BatState
{
    Hovering,
    Swooping,
    Returning
}

public enum CowState
{
    Idle,
    WalkLeft,
    Eating,
    WalkRight
}

public enum GrowthMediumType
{
    Soil,
    Water,
    Air,
    Rock,
    Seawater
}

public enum JetpackMode
{
    None,
    Impulse,
    Hover
}

public enum ConsoleCommandGiveType
{
    Material,
    Equipment
}

public struct ConsoleCommandResult
{
    public ConsoleCommandResultType Type;
    public string Message;
}

public enum ConsoleCommandResultType
{
    Success,
    Failure_UnknownCommand,
    Error
}

public enum ConsoleState
{
    Hidden,
    SlidingIn,
    Open,
    SlidingOut
}

/// <summary>
/// SubgoalOrder picks AnyOrder or Sequential. ReplacementFunc produces a string through the
/// delegate declared below.
/// </summary>
public struct TutorialSubgoalSettings
{
    public TutorialSubgoalId Id;
    public TutorialSubgoalOrder SubgoalOrder;
    public string LocId;
    public bool CompletesGoal;
    public TutorialReplacementFunc ReplacementFunc;
}

public delegate string TutorialReplacementFunc();

public enum TutorialGoalId
{
    BasicMovement,
    MoreControls,
    HandTool,
    Firestarter,
    CopperDrill,
    Hammer,
    HelpGuideSystem
}

public enum TutorialSubgoalId
{
    None,
    PickUp,
    Drop,
    CtrlPickup,
    Eyedropper,
    ToggleHoverMode,
    PressUp,
    PressLeft,
    PressDown,
    PressRight,
    PressNextTool,
    PressPrevTool,
    PressNextMaterial,
    PressPrevMaterial,
    OpenPlayerMenu,
    GetFlint,
    GetPyrite,
    OpenUpgradesTab,
    UpgradeFirestarter,
    DrillCuprite,
    DropWood,
    SetWoodOnFire,
    GetCopper,
    UpgradeCopperDrill,
    DrillHematite,
    GetIron,
    UpgradeHammer,
    FreeBuildWithHammer,
    LineDrawWithHammer,
    OpenHelp,
    UnlockHelpForgeDesign,
    AccessHelpForgeDesign,
}

public enum TutorialSubgoalOrder
{
    AnyOrder,
    Sequential
}

public enum QuestStep
{
    None,
    GotArtifactDetector,
    RepairedComputer,
    RepairedMap,
    LaunchShip
}

/// <summary>
/// Given a seed, the task produces, all at once, map save data, two short arrays, named positions
/// that may be null, and the NPC states.
/// </summary>
public delegate Task<(SaveData_Map, short[], short[], Dictionary<string, Vector2I?>, List<SaveData_NPCState>)> WorldGenerationDelegate(int seed);

public struct ToolboxSlotAddResult
{
    public ToolboxSlotAddResultType Type;
    public int AmountAdded;
    /// <summary>
    /// This slot id is a plain int, while IToolSlot.SlotId uses the ToolboxSlotId type.
    /// </summary>
    public int ToolboxSlotId;
}

public enum ToolboxSlotAddResultType
{
    Success,
    Failed_ToolboxSlotFull,
    Failed_ToolboxSlotContainsDifferentMaterial,
}

public enum ToolboxSlotAppearance
{
    Normal,
    Light,
    Yellow
}

public enum ToolTargetingType
{
    Angle,
    Position
}

public enum CanBuyTestResult
{
    CanBuy,
    NotEnoughResources,
    MaxLevelReached,
    ToolboxFull,
}

public enum CraftingLockedScreenState
{
    CannotAfford,
    CanAfford,
    Unlocked
}

public enum NuclearDecayMode
{
    Alpha,
    BetaMinus, // Electron Emission
    BetaPlus,  // Positron Emission
    Gamma,
    NeutronEmission,
    ProtonEmission,
    SpontaneousFission
}

public enum PeriodicTableElementStatus
{
    Undiscovered,
    Discovered,
    Restored
}

public enum PeriodicTableSeries
{
    TransitionMetals,
    AlkaliMetals,
    AlkalineEarthMetals,
    Metalloids,
    ReactiveNonmetals,
    PostTransitionMetals,
    NobleGases,
    Lanthanides,
    Actinides,
    Unknown,
}

public enum SavingGameMessageType
{
    AboutToSaveGame,
    Saved
}

public enum EndingAsteroidState
{
    Intact,
    Broken,
    Vanished
}

public enum InputDevice
{
    MouseAndKeyboard,
    Gamepad
}

public enum ShipInventorySortTarget
{
	Player,
	Ship,
	All
}

public enum InventorySortMethod
{
    /// <summary>
    /// InventorySortMethod includes CombineStacks. InventorySortStyle instead adds the weight
    /// orders. Their shared names have different numbers: SizeAscending is 2 here and 1 in
    /// InventorySortStyle.
    /// </summary>
    CombineStacks,
    Alphabetical,
    SizeAscending,
    SizeDescending
}

public enum InventorySortStyle
{
	Alphabetical, // A to Z
	SizeAscending, // smaller piles of material first
	SizeDescending, // bigger piles of material first
	WeightAscending, // weight lower to higher
	WeightDescending // weight higher to lower
}

public enum GameVersion
{
    SteamRelease,
    SteamBeta,
    SteamDemo,
    ItchioRelease,
    ItchioBeta,
    ItchioDemo,
}

public enum ReactionSearchMode
{
    MaterialOrFormula,
    FormulaOnly,
    MaterialOnly
}

public enum MaterialSearchUIElementType
{
    Material,
    Recipe
}

public enum DragonBodySegmentSize
{
    SMALL,
    MEDIUM,
    LARGE
}

public enum MouseCommand
{
    None,
    Get,
    Put
}

public enum AudioCueCategory { SoundEffect, NPC, Ambient }

public struct MaterialAudioType
{
    public int LoopBigAudioCueTypeId;
    public int LoopSmallAudioCueTypeId;
    public int[] SingleAudioCueTypeIds;
}

public struct LaserInfo
{
    public Node2D SourceControl;
    public Control TargetControl;
    public Color Color;
    public float TimeRemaining;
}

public enum NPCDealInputType
{
    Material,
    Tool
}

public enum NPCDealOutputType
{
    Material,
    Tool
}

public enum NPCTransactionType
{
    Buy,
    Sell,
    RepairShip
}

public enum NPCBuyItemState
{
    Open,
    OnCooldown,
    OutOfStock
}
