/*
 * Holds a lower and an upper strata index and a factor for interpolating between them; ToString
 * prints all three.
 */
namespace Atomcraft;

public struct StrataInterpolationValue
{
	public int LowerStrataIndex;
	public int UpperStrataIndex;
	public float InterpolationFactor;

	public override string ToString()
	{
		return $"LowerStrataIndex: {LowerStrataIndex}, UpperStrataIndex: {UpperStrataIndex}, InterpolationFactor: {InterpolationFactor}";
	}
}
