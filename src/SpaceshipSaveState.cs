/*
 * Save record of which spaceship systems are fixed; a new instance lists five named systems, all
 * starting unfixed.
 */
using Godot;
using System;
using System.Collections.Generic;

[Serializable]
public class SpaceshipSaveState
{
    public Dictionary<string, bool> FixedSystems;

    public SpaceshipSaveState()
    {
        FixedSystems = new Dictionary<string, bool>()
        {
            {"Navigation", false},
            {"Engine", false},
            {"MaterialsScience", false},
            {"GunUpgrades", false},
            {"SpacesuitUpgrades", false},
        };
    }
}
