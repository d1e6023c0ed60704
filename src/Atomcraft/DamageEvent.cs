/*
 * Bundles one health change: its cause, its amount, an optional instigating actor, and a material
 * index that is -1 when none is given.
 */
using MessagePack;

namespace Atomcraft;

public struct DamageEvent
{
    public CauseOfHealthChange Cause;
    public int Amount;
    public Actor Instigator;
    
    public short MaterialIndex;

    public DamageEvent(CauseOfHealthChange cause, int amount, Actor instigator = null, short materialIndex = -1)
    {
        Cause = cause;
        Amount = amount;
        Instigator = instigator;
        MaterialIndex = materialIndex;
    }
}
