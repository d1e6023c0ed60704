/*
 * Pairs a particle name with its colour.
 */
using Godot;
using System.Runtime.CompilerServices;

public class ParticleType
{
    public string Name;
    public Color Color;
}
