/*
 * Holds one ambient spawn configuration. When asked to spawn, it picks a random valid tile from
 * its delegate and queues a spawn request for its actor type at that tile's world position.
 */
using System;

namespace Atomcraft;

public class AmbientSpawnRule
{
	public string ActorTypeName;
	public float MinY;
	public float MaxY;
	public int MaxSimultaneous;
	public float MinSpawnInterval;
	public float MaxSpawnInterval;
	public bool OnlySpawnAtNight;
	public GetValidSpawnPositionsDelegate SpawnPositionsDelegate;
	public bool IsMonster;

	/// <summary>
	/// The constructor sets SpawnTimer to zero, and CurrentSpawnInterval stays zero until
	/// ResetSpawnInterval runs.
	/// </summary>
	public float SpawnTimer;
	public float CurrentSpawnInterval { get; private set; }

	public void ResetSpawnInterval()
	{
		var random = new Random();
		// Draws uniformly from [MinSpawnInterval, MaxSpawnInterval): with 10 and 30 and a
		// NextDouble of 0.5, the interval is 10 + 0.5 × 20 = 20.
		CurrentSpawnInterval = (float)(MinSpawnInterval + random.NextDouble() * (MaxSpawnInterval - MinSpawnInterval));
	}

	// Constructor
	public AmbientSpawnRule(
		string actorTypeName,
		float minY,
		float maxY,
		int maxSimultaneous,
		float minSpawnInterval,
		float maxSpawnInterval,
		bool onlySpawnAtNight,
		GetValidSpawnPositionsDelegate spawnPositionsDelegate,
		bool isMonster = false)
	{
		ActorTypeName = actorTypeName;
		MinY = minY;
		MaxY = maxY;
		MaxSimultaneous = maxSimultaneous;
		MinSpawnInterval = minSpawnInterval;
		MaxSpawnInterval = maxSpawnInterval;
		OnlySpawnAtNight = onlySpawnAtNight;
		SpawnPositionsDelegate = spawnPositionsDelegate;
		IsMonster = isMonster;
		SpawnTimer = 0;
	}

	public void TryAmbientSpawn()
	{
		var validTiles = SpawnPositionsDelegate?.Invoke();
		// A null delegate and an empty tile list take the same path: one log line and no request.
		if (validTiles == null || validTiles.Count == 0)
		{
			GD.Print("SpawnManager: No valid spawn positions found for ambient spawn.");
			return;
		}

		// Choose a random tile and convert it to a world position.
		var random = new Random();
		int index = random.Next(validTiles.Count);
		Vector2I tilePos = validTiles[index];
		Vector2 spawnPos = Utils.TileposToGlobal(tilePos);

		// Enqueue the spawn request.
		SpawnManager.AddSpawnRequest(new SpawnRequest(spawnPos, ActorTypeName, false));
	}
}
