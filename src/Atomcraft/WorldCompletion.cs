/*
 * Reports a completion value for saved world data, returning zero for any input.
 */
namespace Atomcraft;

public static class WorldCompletion
{
    public static int GetWorldCompletion(SaveData_World data)
    {
        return 0;
    }
}
