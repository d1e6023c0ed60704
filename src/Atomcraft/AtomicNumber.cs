namespace Atomcraft;

/// <summary>
/// An element's atomic number (1 to 118), typed so it is not mixed up with a material type id.
/// </summary>
public struct AtomicNumber(int value)
{
	public int Value = value;

	public static explicit operator AtomicNumber(int value) => new(value);
}
