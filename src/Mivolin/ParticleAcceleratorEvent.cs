/*
 * Carries one particle-accelerator beam as start and end cells, width, player id and beam type.
 * Unlike the laser and freeze-ray events, it has no power field. The beam type enum is declared
 * alongside.
 */
namespace Atomcraft;

public struct ParticleAcceleratorEvent
{
    public int StartX, StartY;
    public int EndX, EndY;
    public int Width;
    public int PlayerId;
    public ParticleAcceleratorBeamType BeamType;
}

public enum ParticleAcceleratorBeamType
{
    Proton,
    Neutron,
    AlphaParticle
}
