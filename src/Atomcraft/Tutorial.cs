/*
 * Supplies the values inserted into tutorial text. The key methods return the display string for
 * one named action binding, read from DeviceSettings. The cost methods read the first cost tier of
 * a named upgrade and return the amount of one material as text. They return "?" when that tier
 * does not list the material.
 */
namespace Atomcraft;

public static class Tutorial
{
	/// <summary>
	/// The hover-mode toggle is read from the binding named "ToggleJetpack".
	/// </summary>
	public static string ToggleHoverMode() => Game.DeviceSettings.GetKeyBindingString("ToggleJetpack");

	public static string PressUp() => Game.DeviceSettings.GetKeyBindingString("KB_Up");
	public static string PressDown() => Game.DeviceSettings.GetKeyBindingString("KB_Down");
	public static string PressLeft() => Game.DeviceSettings.GetKeyBindingString("KB_Left");
	public static string PressRight() => Game.DeviceSettings.GetKeyBindingString("KB_Right");
	public static string PressNextTool() => Game.DeviceSettings.GetKeyBindingString("KB_NextToolSlot");
	public static string PressPrevTool() => Game.DeviceSettings.GetKeyBindingString("KB_PrevToolSlot");
	public static string PressNextMaterial() => Game.DeviceSettings.GetKeyBindingString("KB_NextSlot");
	public static string PressPrevMaterial() => Game.DeviceSettings.GetKeyBindingString("KB_PrevSlot");

	public static string OpenPlayerMenu() => Game.DeviceSettings.GetKeyBindingString("ToggleHubWindow");

	public static string PickUp() => Game.DeviceSettings.GetKeyBindingString("KB_Grab");
	public static string Drop() => Game.DeviceSettings.GetKeyBindingString("KB_Put");

	public static string GetFlint()
	{
		// UpgradeCosts[0] is the first tier; if Firestarter's first tier lacks flint, TryGetValue
		// fails and "?" is shown instead of a number.
		if (Upgrades.GetUpgrade("Firestarter").UpgradeCosts[0].Costs.TryGetValue(Materials.FLINT, out int amount))
			return amount.ToString();
		return "?";
	}
	public static string GetPyrite()
	{
		if (Upgrades.GetUpgrade("Firestarter").UpgradeCosts[0].Costs.TryGetValue(Materials.PYRITE, out int amount))
			return amount.ToString();
		return "?";
	}
	public static string OpenUpgradesTab() => Game.DeviceSettings.GetKeyBindingString("KB_Upgrades");

	public static string GetCopper()
	{
		// Same lookup pattern, applied to the Drill upgrade and copper.
		if (Upgrades.GetUpgrade("Drill").UpgradeCosts[0].Costs.TryGetValue(Materials.COPPER, out int amount))
			return amount.ToString();
		return "?";
	}
	public static string GetIron()
	{
		// Same lookup pattern, applied to the Hammer upgrade and iron.
		if (Upgrades.GetUpgrade("Hammer").UpgradeCosts[0].Costs.TryGetValue(Materials.IRON, out int amount))
			return amount.ToString();
		return "?";
	}

	/// <summary>
	/// Returns the same "?" the cost methods use as their fallback.
	/// </summary>
	public static string Placeholder() => "?";
}
