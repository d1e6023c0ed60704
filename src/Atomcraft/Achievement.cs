/*
 * Holds an achievement's identifier, the localization keys for its name and description, and its
 * icon path, as plain public fields.
 */
using Godot;
using static Godot.TextServer;

namespace Atomcraft;
public class Achievement
{
    public string ID;
    public string LocId_Name;
    public string LocId_Desc;
    public string IconPath;
    public Achievement(string locId_Name, string locId_Desc, string iconPath)
    {
        LocId_Name = locId_Name;
        LocId_Desc = locId_Desc;
        IconPath = iconPath;
    }
}
