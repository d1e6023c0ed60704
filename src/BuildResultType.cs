/// <summary>
/// Outcome of a build attempt, with each failure cause listed before success.
/// </summary>
public enum BuildResultType
{
	Failed_NoPlayer,
	Failed_OutOfBounds,
	Failed_TargetIsOccupied,
	Failed_NoMaterialToPutDown,
	Success
}
