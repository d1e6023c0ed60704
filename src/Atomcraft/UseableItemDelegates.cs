/*
 * Holds the static callbacks behind usable toolbar items: checks that return a CanUseResponse
 * saying whether an avatar may use an item, and actions run when it is used. Most actions read the
 * selected slot from ToolbarHUD and send a client message with the player's id and Game.Tick. The
 * hat and food actions are thin wrappers that pass a fixed type name to WearHat or ConsumeFood.
 * The weather seeds instead start a storm in Simulation and remove the item from the local player
 * snapshot directly.
 */
namespace Atomcraft;

/// <summary>
/// These are actions that occur when trying to use the equipment, either via keyboard shortcut or clicking on toolbar
/// </summary>
public static class UseableItemDelegates
{
    /// <summary>
    /// Used where an item has no condition, and by the fire-type food check to approve without any
    /// HP test.
    /// </summary>
    public static CanUseResponse AlwaysTrue(Avatar avatar) => new() { CanUse = true };

    /// <summary>
    /// Allowed only for a non-null avatar below full health, so HP 10 of MaxHP 10 is refused; the
    /// message key and ConsumeFood special case are set whether or not use is allowed.
    /// </summary>
    public static CanUseResponse CanConsumeFood(Avatar avatar)
    {
        return new()
        {
            CanUse = avatar is not null && avatar.HP < avatar.MaxHP,
            LocIdResponse = "USE_RESPONSE_CANNOT_CONSUME_FOOD",
            SpecialCase = CanUseSpecialCase.ConsumeFood
        };
    }
    /// <summary>
    /// Fire-type characters get AlwaysTrue, so they can eat this food even at full HP; every other
    /// type is refused with its own message key.
    /// </summary>
    public static CanUseResponse CanConsumeFood_FireguyOnly(Avatar avatar)
    {
        if (avatar.GetCharacterTypeIndex() == CharacterTypeIndex.Fire)
            return AlwaysTrue(avatar);
        else
            return new()
            {
                CanUse = false,
                LocIdResponse = "USE_RESPONSE_CANNOT_CONSUME_TYPE_OF_FOOD",
                SpecialCase = CanUseSpecialCase.ConsumeFood
            };
    }
    /// <summary>
    /// Refused only while a rainstorm is already running; any other weather, a snowstorm included,
    /// allows it.
    /// </summary>
    public static CanUseResponse CanUseRainSeed(Avatar avatar)
    {
        return new()
        {
            CanUse = Weather.CurrentWeatherState != WeatherState.Rainstorm,
            LocIdResponse = "USE_RESPONSE_CANNOT_USE_RAIN_SEED"
        };
    }
    public static CanUseResponse CanUseSnowSeed(Avatar avatar)
    {
        return new()
        {
            CanUse = Weather.CurrentWeatherState != WeatherState.Snowstorm,
            LocIdResponse = "USE_RESPONSE_CANNOT_USE_SNOW_SEED"
        };
    }

    /// <summary>
    /// Each string must match a key in Data.HatTypes exactly, or WearHat logs an error and sends
    /// nothing.
    /// </summary>
    public static void WearCowboyHat(Player player) => WearHat(player, "Cowboy Hat");
    public static void WearCrown(Player player) => WearHat(player, "Crown");
    public static void WearJesterCap(Player player) => WearHat(player, "Jester Cap");
    public static void WearMinerHat(Player player) => WearHat(player, "Miner Hat");
    public static void WearSantaHat(Player player) => WearHat(player, "Santa Hat");
    public static void WearSunglasses(Player player) => WearHat(player, "Sunglasses");
    public static void WearTopHat(Player player) => WearHat(player, "Top Hat");
    public static void WearWizardHat(Player player) => WearHat(player, "Wizard Hat");

    public static void WearHat(Player player, string hatTypeName)
    {
        if (Data.HatTypes.Get(hatTypeName) is null)
        {
            Godot.GD.PrintErr($"WearHat: hatType '{hatTypeName}' not found in Data.HatTypes");
            return;
        }
        ClientMsg_WearHat.SendMessage(hatTypeName, ToolbarHUD.CurrentSlotIndex, player.PlayerId, Game.Tick);
    }

    /// <summary>
    /// These strings are the food names sent in the Eat command; unlike hat names, they are passed
    /// on without a lookup.
    /// </summary>
    public static void ConsumeBeer(Player player) => ConsumeFood(player, "Beer");
    public static void ConsumeBerries(Player player) => ConsumeFood(player, "Berries");
    public static void ConsumeHamburger(Player player) => ConsumeFood(player, "Hamburger");
    public static void ConsumeHamburgerSteak(Player player) => ConsumeFood(player, "Hamburger Steak");
    public static void ConsumeChickenSteak(Player player) => ConsumeFood(player, "Chicken Steak");
    public static void ConsumeScrambledEggs(Player player) => ConsumeFood(player, "Scrambled Eggs");
    public static void ConsumeIceCream(Player player) => ConsumeFood(player, "Ice Cream");
    public static void ConsumeNuts(Player player) => ConsumeFood(player, "Nuts");
    public static void ConsumeSlimeCake(Player player) => ConsumeFood(player, "Slime Cake");
    public static void ConsumeSlimeShake(Player player) => ConsumeFood(player, "Slime Shake");
    public static void ConsumeTrailMix(Player player) => ConsumeFood(player, "Trail Mix");
    public static void ConsumeWine(Player player) => ConsumeFood(player, "Wine");
    public static void ConsumeBowlOfCoal(Player player) => ConsumeFood(player, "Bowl of Coal");
    public static void ConsumeBiscuit(Player player) => ConsumeFood(player, "Biscuit");
    public static void ConsumeCake(Player player) => ConsumeFood(player, "Cake");
    public static void ConsumeNutCake(Player player) => ConsumeFood(player, "Nut Cake");
    public static void ConsumePancakes(Player player) => ConsumeFood(player, "Pancakes");
    public static void ConsumeFriedChicken(Player player) => ConsumeFood(player, "Fried Chicken");
    public static void ConsumeChickenSandwich(Player player) => ConsumeFood(player, "Chicken Sandwich");
    public static void ConsumeCheese(Player player) => ConsumeFood(player, "Cheese");
    public static void ConsumeCheeseburger(Player player) => ConsumeFood(player, "Cheeseburger");
    /// <summary>
    /// The method name and the sent name differ here; the string is what reaches ConsumeFood.
    /// </summary>
    public static void ConsumeCheeseSandwich(Player player) => ConsumeFood(player, "Grilled Cheese Sandwich");
    public static void ConsumeFood(Player player, string foodName)
    {
        // Slot and toolbelt row together locate the item used, read from ToolbarHUD and the local
        // save data at the moment of use.
        ClientMsg_Eat.SendMessage(new() { Command = SimCommand.Eat, Name = foodName, InventorySlotId = ToolbarHUD.CurrentSlotIndex, Row = Game.LocalPlayerSaveData.CurrentToolbeltRow, PlayerID = player.PlayerId, Tick = Game.Tick});
    }
    public static void ConsumeRainSeed(Player player)
    {
        // Starts the storm first and then clears the used slot in the local snapshot; no client
        // message is sent for seeds.
        Simulation.StartRainstorm();
        Game.LocalPlayerSnapshot.RemoveEquipment(ToolbarHUD.CurrentSlotIndex, Game.LocalPlayerSaveData.CurrentToolbeltRow);
    }
    public static void ConsumeSnowSeed(Player player)
    {
        Simulation.StartSnowstorm();
        Game.LocalPlayerSnapshot.RemoveEquipment(ToolbarHUD.CurrentSlotIndex, Game.LocalPlayerSaveData.CurrentToolbeltRow);
    }
    /// <summary>
    /// The player argument is unused and only matches the shape shared by the other actions.
    /// </summary>
    public static void PlayNextMusicTrack(Player player) => Audio.PlayNextMusicTrack();
    public static void ToggleDayNight(Player player) => Simulation.ToggleDayNight();
}
