/*
 * Contract for anything that carries a tick number.
 */
using Godot;

public interface IHasTick {
	public int Tick { get; }
}
