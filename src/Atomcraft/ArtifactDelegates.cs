/*
 * Handles an artifact pickup: the player's simulation snapshot gains the artifact type's tool, the
 * world copy is freed, and the save entry keyed by the type's Name is set to null. The
 * per-artifact OnCollect handlers only log.
 */
namespace Atomcraft;

public static class ArtifactDelegates
{
	public static void GiveArtifactToPlayer(int playerId, int artifactTypeId)
	{
		// If the snapshot lookup fails, nothing is given, removed or saved.
		if (!Simulation.CurrentState.GetPlayerSnapshot(playerId, out SimPlayerSnapshot snapshot))
		{
			GD.PrintErr("ArtifactDelegates->GiveArtifactToPlayer: failed to get local player snapshot!");
			return;
		}

		var entity = Data.ArtifactTypes.Get(artifactTypeId);

		// Equipment goes to the snapshot before the world object is touched, so the grant happens
		// even when no artifact node is found.
		snapshot.GiveEquipment(entity.ToolTypeId);

		// Remove artifact from world
		var artifact = Game.World.Entities.GetArtifact(artifactTypeId);
		artifact?.QueueFree();

		// Set the artifact position to diseapeared
		Game.SaveData_World.ArtifactLocations[entity.Name] = null;
	}

	/// <summary>
	/// Each handler takes the player id but only prints a fixed message.
	/// </summary>
	public static void OnCollect_BalloonHead(int playerId) { GD.Print("Collected Balloon Head!"); }
	public static void OnCollect_BubbleHelmet(int playerId) { GD.Print("Collected Bubble Helmet!"); }
	public static void OnCollect_ColdRing(int playerId) { GD.Print("Collected Cold Ring!"); }
	public static void OnCollect_Crown(int playerId) { GD.Print("Collected Crown!"); }
	public static void OnCollect_DayNightDisc(int playerId) { GD.Print("Collected Day-Night Disc!"); }
	public static void OnCollect_FireBoots(int playerId) { GD.Print("Collected Fire Boots!"); }
	public static void OnCollect_GrowthRing(int playerId) { GD.Print("Collected Growth Ring!"); }
	public static void OnCollect_HappyCloud(int playerId) { GD.Print("Collected Happy Cloud!"); }
	public static void OnCollect_HeatRing(int playerId) { GD.Print("Collected Heat Ring!"); }
	public static void OnCollect_HomeStar(int playerId) { GD.Print("Collected Home Star!"); }
	public static void OnCollect_Hoverboard(int playerId) { GD.Print("Collected Hoverboard!"); }
	public static void OnCollect_IceBoots(int playerId) { GD.Print("Collected Ice Boots!"); }
	public static void OnCollect_Musicbox(int playerId) { GD.Print("Collected Musicbox!"); }
	public static void OnCollect_PeaceRing(int playerId) { GD.Print("Collected Peace Ring!"); }
	public static void OnCollect_SpikeShoes(int playerId) { GD.Print("Collected Spike Shoes!"); }
	public static void OnCollect_Umbrella(int playerId) { GD.Print("Collected Umbrella!"); }
	public static void OnCollect_WardingHelmet(int playerId) { GD.Print("Collected Warding Helmet!"); }
}
