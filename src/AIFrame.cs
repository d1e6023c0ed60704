/// <summary>
/// Pixel grid and the number of ticks it is displayed for.
/// </summary>
public struct AIFrame
{
	public int[,] Pixels;
	public int DurationInTicks;
}
