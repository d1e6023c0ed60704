/// <summary>
/// Outcome of a crafting attempt, with each failure cause listed before success.
/// </summary>
public enum CraftResultType
{
	Failed_NotEnoughRoom,
	Failed_TargetMaterialDoesNotExist,
	Failed_InsufficientMaterialsForCost,
	Success
}
