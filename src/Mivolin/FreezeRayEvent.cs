/*
 * Carries one freeze-ray shot as a value: start and end cells, power, width and the firing
 * player's id.
 */
namespace Atomcraft;

public struct FreezeRayEvent
{
    public int StartX, StartY;
    public int EndX, EndY;
    public int Power;
    public int Width;
    public int PlayerId;
}
