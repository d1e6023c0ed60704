/*
 * Holds a fixed list of three particle types, proton, neutron and electron, each with a colour.
 * Init must run before Count or Get, because the list is only created there.
 */
using Godot;
using System;

public static class Particles
{
    private static string PROTON = "Proton";
    private static string NEUTRON = "Neutron";
    private static string ELECTRON = "Electron";

    static System.Collections.Generic.List<ParticleType> ParticleTypes;
    static public int Count { get { return ParticleTypes.Count; } }
    static public ParticleType Get(int index)
    {
        // An out-of-range index logs an error and returns null instead of throwing, so callers
        // must check the result.
        if (index < 0 || index >= ParticleTypes.Count)
        {
            GD.PrintErr($"Particles->GetParticleType: index {index} is out of range");
            return null;
        }

        return ParticleTypes[index];
    }

    static public void Init()
    {
        // Each call builds a new list, so calling Init again discards earlier instances. Indices
        // follow the Add order: 0 proton, 1 neutron, 2 electron.
        ParticleTypes = new System.Collections.Generic.List<ParticleType>();
        ParticleTypes.Add(new ParticleType()
        {
            Name = PROTON,
            Color = new Color("ff0000")
        });
        ParticleTypes.Add(new ParticleType()
        {
            Name = NEUTRON,
            Color = new Color("00ff00")
        });
        ParticleTypes.Add(new ParticleType()
        {
            Name = ELECTRON,
            Color = new Color("00ffff")
        });
    }
}
