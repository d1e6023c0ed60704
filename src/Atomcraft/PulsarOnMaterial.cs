/*
 * On half of a pulsing source. After trying to conduct, it reverts on every even tick to the off
 * form matching its TickRate, so it stays on only briefly.
 */
using Godot;

namespace Atomcraft;

public class PulsarOnMaterial : StaticMaterial {

	private int TickRate;

	public PulsarOnMaterial(short materialTypeId, MaterialType materialType, int tickRate) : base(materialTypeId,
		materialType) {
		TickRate = tickRate;
	}

	/// <summary>
	/// The inverse of the off form's table: 120 to 300 map to the oscillator off pixels, and
	/// anything else maps to the plain pulsar off pixel.
	/// </summary>
	private short GetMaterialTypeIdForTickRate(int tickRate) {
		return tickRate switch {
			120  => Materials.OSCILLATOR_2_STEP_OFF,
			180  => Materials.OSCILLATOR_3_STEP_OFF,
			240  => Materials.OSCILLATOR_4_STEP_OFF,
			300  => Materials.OSCILLATOR_5_STEP_OFF,
			_ => Materials.PULSAR_OFF
		};
	}

	public override bool Step(int posX, int posY, SimField field, int tick) {
		if (TryConductSignal(true, posX, posY, field, tick)) return true;

		// For example, turned on at tick 180, it reverts on the next even tick on which it steps.
		if (tick % 2 == 0) {
			field.Set(posX, posY, GetMaterialTypeIdForTickRate(TickRate));
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		return base.Step(posX, posY, field, tick);
	}
}
