/*
 * Off half of a pulsing source. Unless it conducts a signal first, it switches to its on form on
 * ticks divisible by its TickRate.
 */
using Godot;

namespace Atomcraft;

public class PulsarOffMaterial : StaticMaterial {

	private int TickRate;

	public PulsarOffMaterial(short materialIndex, MaterialType materialType, int tickRate) :
		base(materialIndex, materialType) {
		TickRate = tickRate;
	}

	/// <summary>
	/// Tick rates of 120, 180, 240 and 300 map to the matching oscillator on pixel; any other rate
	/// uses the plain pulsar on pixel.
	/// </summary>
	private short GetMaterialTypeIdForTickRate(int tickRate) {
		return tickRate switch {
			120  => Materials.OSCILLATOR_2_STEP_ON,
			180  => Materials.OSCILLATOR_3_STEP_ON,
			240  => Materials.OSCILLATOR_4_STEP_ON,
			300  => Materials.OSCILLATOR_5_STEP_ON,
			_ => Materials.PULSAR_ON
		};
	}

	public override bool Step(int posX, int posY, SimField field, int tick) {
		if (TryConductSignal(false, posX, posY, field, tick)) return true;

		// For example, with TickRate 180 it turns on at ticks 0, 180, 360 and so on.
		if (tick % TickRate == 0) {
			field.Set(posX, posY, GetMaterialTypeIdForTickRate(TickRate));
			field.SetUpdatedWithinCurrentTick(posX, posY);
		}

		return base.Step(posX, posY, field, tick);
	}
}
