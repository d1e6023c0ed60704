/*
 * Pages of the in-game encyclopedia, grouped by table and material category.
 */
using Godot;

public enum EncyclopediaPageId {
	PeriodicTable,
	Solids,
	Liquids,
	Gases,
	Particles,
	Anomalies,
}
