namespace Atomcraft;

/// <summary>
/// Upgrades named with nameof(PlayerUpgrades.X) where an upgrade key is needed, so each member's name is
/// its key in Upgrades (COOKING_TAB, MATERIAL_CRAFTING_TAB, MATERIAL_GUIDE) and in SaveData_Player.UpgradeLevels.
/// </summary>
public enum PlayerUpgrades
{
	Cooking,
	PixelCraftingTab,
	MaterialGuide,
}
