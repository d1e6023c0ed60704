/*
 * Describes one healing occurrence: its cause, amount, optional instigating actor and material
 * index, which defaults to -1 when none is given.
 */
using Godot;

namespace Atomcraft;

public struct HealingEvent
{
	public CauseOfHealthChange Cause;
	public int Amount;
	public Actor Instigator;
	public short MaterialIndex;
	public HealingEvent(CauseOfHealthChange cause, int amount, Actor instigator = null, short materialIndex = -1)
	{
		Cause = cause;
		Amount = amount;
		Instigator = instigator;
		MaterialIndex = materialIndex;
	}
}
