namespace Atomcraft;

/// <summary>
/// Upgrade keys of SaveData_Player.UpgradeLevels, by component.
/// </summary>
public static class UpgradeComponentType
{
	public const string Drill = Upgrades.DRILL;
}
