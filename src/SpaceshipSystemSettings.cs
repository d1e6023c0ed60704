/*
 * Plain data describing one ship system: its name, repair message and offset, target page, and
 * repair costs.
 */
using Godot;
using System.Collections.Generic;

public class SpaceshipSystemSettings {
	public string SystemName;
	public string LocIdRepairMsg;
	public Vector2 RepairMsgOffset;
	public PageId TargetPage;
	public Dictionary<short, int> RepairCosts = new();
}
