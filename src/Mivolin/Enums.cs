/*
 * Declares enums for pages, session and transport kinds, settings pages, simulation commands,
 * units, windows, wire signals and world options, plus two small settings structs. Only
 * CraftableCategoryIndex sits inside the Atomcraft namespace block. Everything after that block is
 * in the global namespace.
 */
namespace Atomcraft
{
    public enum CraftableCategoryIndex
    {
        Movement,
        Temperature,
        Filters,
        Electronics,
        Computers,
        Lasers,
        Experimental
    }
}

public enum NetworkSide
{
    Client,
    Server
}

public enum PageId
{
    Gameplay,
    DemoCompletionScreen,
    InGameMenu,
    JoinGameMenu,
    LocalizationMenu,
    MainMenu,
    MultiplayerMenu,
    NewPlayerMenu,
    NewWorldMenu,
    PopUpMenu,
    QuestNPCScreen,
    SelectPlayerMenu,
    SelectWorldMenu,
    ServerSettingsMenu,
    SessionStatusScreen,
    SettingsMenu,
    DeletePlayerConfirmation,
    DeleteWorldConfirmation,
    SpaceshipInterior,
    SpaceshipNavigation,
    SpaceshipInventory,
    InterplanetaryTravel,
    Encyclopedia,
    Loading,
    CreditsScreen,
    SafetyNotice,
    LocalizationIntro,
}

public enum PlayerPlatform
{
    PC,
    Steam,
}

public enum SessionType
{
    Host,
    Client,
    HeadlessServer
}

public enum SettingsPageId
{
    Display,
    Audio,
    Controls,
    Simulation,
    Gameplay,
    Localization
}

/// <summary>
/// The values are implicit in declaration order, from GetSingle 0 to NpcDeal 39. Inserting a member
/// in the middle shifts every later value.
/// </summary>
public enum SimCommand
{
    GetSingle,
    GetMultiple,
    PutSingle,
    PutMultiple,
    DrawLine,
    GetLine,
    Eat,
    BuyPixels,
    ConsoleCommand_GiveMaterial,
    ConsoleCommand_GiveTool,
    Craft,
    Interact,
    Remove,
    Add,
    Spend,
    Mine,
    Build,
    Explode,
    Laser,
    Upgrade,
    LaunchRocket,
    EditorPaintbrush,
    EditorLineTool,
    EditorRectangleTool,
    EditorCircleTool,
    EditorFillTool,
    Firestarter,
    Crowbar,
    Electrolyzer,
    QuestStep,
    Recipe,
    BlenderGun,
    FreezeRay,
    Buy,
    Sell,
    RepairNPCShip,
    WearHat,
    Chisel,
    ParticleAccelerator,
    NpcDeal
}

public enum TemperatureUnits
{
    Kelvin,
    Celsius,
    Fahrenheit
}

public enum TransportLayer
{
    Telepathy,
    SteamWorks,
    Offline
}

public enum VisionMode
{
    Normal,
    HeatVision,
    Hardness
}

public enum WeightUnits
{
    Kilograms,
    Pounds
}

public enum WindowId
{
    None,
    HubWindow,
    FeedbackWindow,
    FeedbackPopUp,
    HelpGuideSystem,
    NpcWindow,
    WelcomeWindow,
    SelectMaterialWindow,
    SelectHeatingElementTemperatureWindow,
    SelectCoolingElementTemperatureWindow,
    SelectBitsOfHeatingElementTemperatureWindow,
    SelectBitsOfCoolingElementTemperatureWindow
}

/// <summary>
/// The order is Off 0, Falling2 1, Falling1 2, On 3, so numeric comparisons place both falling
/// states between off and on.
/// </summary>
public enum WireSignalState
{
    Off,
    Falling2,
    Falling1,
    On
}

/// <summary>
/// Some is 0, so a default value means Some, not None.
/// </summary>
public enum WorldEnemySetting
{
    Some,
    None,
    ALot,
}

public enum WorldMode
{
    Survival,
    Creative
}

public enum ToolboxSlotType
{
    Tool,
    Gear,
    Equipment
}

/// <summary>
/// Separate X and Y radii allow an elliptical orbit. Equal radii give a circle.
/// </summary>
public struct PlanetOrbitSettings
{
    public float Radius_X;
    public float Radius_Y;
    public float Speed;
}

public struct ScreenshakeSettings
{
    public float Intensity;
    public float Duration;

    /// <summary>
    /// These two fields go with Intensity and Duration. One switches displacing static pixels on,
    /// and the other sets how many to displace per frame.
    /// </summary>
    public bool DislodgeStaticPixels;
    public float DislodgePixelsPerFrame;
}
