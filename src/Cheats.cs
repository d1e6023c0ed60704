/*
 * Holds global cheat switches as static fields, and FreeMode alone drives both the free-upgrade
 * and free-craftable flags.
 */
using Godot;

public static class Cheats
{
    public static bool FreeMode = false;
    public static bool God = false;
    public static bool Energy = false;
    public static bool EditorEnabled = false;

    public static bool FreeUpgrades => FreeMode;
    public static bool FreeCraftables => FreeMode;
}
