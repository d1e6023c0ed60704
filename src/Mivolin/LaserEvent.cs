/*
 * Carries one laser shot as a value: start and end cells, power, width and the id of the player
 * who fired it.
 */
namespace Atomcraft;

public struct LaserEvent
{
    public int StartX, StartY;
    public int EndX, EndY;
    public int Power;
    public int Width;
    public int PlayerId;
}
