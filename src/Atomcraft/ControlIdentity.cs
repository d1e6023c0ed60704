/*
 * Pairs an action name with the localization ID of its display name, with no bound input.
 */
using Godot;

namespace Atomcraft;

public struct ControlIdentity
{
    public string ActionName;
    public string LocID_DisplayName;

    public ControlIdentity(string actionName, string locID_DisplayName)
    {
        ActionName = actionName;
        LocID_DisplayName = locID_DisplayName;
    }
}
