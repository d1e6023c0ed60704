/*
 * Serializable set of five flags, one for each spaceship system, all false by default.
 * MessagePackObject(true) keys the members by name. The copy constructor copies every flag.
 */
using System;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(true)]
public class SpaceshipSystemsState
{
    public bool IsCockpitFunctional;
    public bool IsCraftingFunctional;
    public bool IsEngineFunctional;
    public bool IsNavigationFunctional;
    public bool IsStorageFunctional;

    public SpaceshipSystemsState()
    {
    }

    public SpaceshipSystemsState(SpaceshipSystemsState other)
    {
        IsCockpitFunctional = other.IsCockpitFunctional;
        IsCraftingFunctional = other.IsCraftingFunctional;
        IsEngineFunctional = other.IsEngineFunctional;
        IsNavigationFunctional = other.IsNavigationFunctional;
        IsStorageFunctional = other.IsStorageFunctional;
    }
}
