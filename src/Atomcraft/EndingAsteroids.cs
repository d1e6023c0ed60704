using Godot;
using System.Collections.Generic;

namespace Atomcraft;

/*
 * EndingAsteroids class used to group all EndingAsteroid instances
 */
public partial class EndingAsteroids : Node
{
	// Set when this class is instanced.
	private List<EndingAsteroid> AsteroidRow;
	// Set when this class is instanced.
	private List<EndingAsteroid> AsteroidAttacks;

	private int SpawnedAsteroidCount;


	// Gather references to all the EndingAsteroid instances
	public EndingAsteroids Init() 
	{	
		AsteroidRow = new List<EndingAsteroid>();
		AsteroidAttacks = new List<EndingAsteroid>();

		// Initialize all the EndingAsteroid instances in the Row group
		foreach (Node node in GetNode<Control>("Row").GetChildren())
		{
			if (node is EndingAsteroid asteroid)
			{
				AsteroidRow.Add(asteroid.Init());
				asteroid.Show();
			}
			
		}

		foreach (EndingAsteroid asteroid in AsteroidRow)
		{
			// Direction comes from the asteroid's local position, so each one drifts straight away
			// from the Row node's origin; an asteroid sitting exactly at the origin gets a zero
			// direction and does not move.
			Vector2 direction = asteroid.Position.Normalized();
			float speed = (float)GD.RandRange(2.0, 5.0);
			float timeToLive = (float)GD.RandRange(0.05, 0.15);

			asteroid.SetTrajectory(direction, speed, timeToLive);
		}
		

		// Initialize all the EndingAsteroid instances in the Attacks group
		foreach (Node node in GetNode<Control>("Attacks").GetChildren())
		{
			if (node is EndingAsteroid asteroid)
			{
				AsteroidAttacks.Add(asteroid.Init());
				asteroid.Hide();
			}
		}

		
		
		return this;
	}

	//Resets all the asteroids ready for restart
	public void Reset()
	{
		foreach (EndingAsteroid asteroid in AsteroidRow)
		{
			asteroid.Reset();
			asteroid.SetTrajectory(asteroid.Position.Normalized(), (float)GD.RandRange(2.0, 5.0), (float)GD.RandRange(0.05, 0.15));
			asteroid.Show();
		}
		foreach (EndingAsteroid asteroid in AsteroidAttacks)
		{
			asteroid.Reset();
			asteroid.Hide();
		}
		// Restarts spawning from the first attack asteroid.
		SpawnedAsteroidCount = 0;
	}

	public void PartOffscreen()
	{
		foreach (EndingAsteroid asteroid in AsteroidRow)
		{
			// Same outward direction as the initial drift, but roughly forty times faster so the
			// row clears the screen.
			Vector2 direction = asteroid.Position.Normalized();
			float speed = (float)GD.RandRange(100.0, 200.0);
			float timeToLive = 0.2f;

			asteroid.SetTrajectory(direction, speed, timeToLive);
		}
	}

	// Gets Asteroid from list, unhides it and prepares it for the attack.
	public void SpawnAsteroid(float timeBeforeDestroyed, bool isFinalAsteroid)
	{
		// Attack asteroids are used in child order and never reused until Reset; each call
		// consumes the next one, so calling more times than there are Attacks children indexes
		// past the list.
		EndingAsteroid asteroid = AsteroidAttacks[SpawnedAsteroidCount];
		asteroid.Show();

		// Aims at the spaceship's current global position, then rotates by up to half a radian
		// either way so attacks do not all converge on one point.
		Vector2 direction = (InterplanetaryTravel.Spaceship.GlobalPosition - asteroid.GlobalPosition).Normalized();
		direction = direction.Rotated((float)GD.RandRange(-0.5f, 0.5f));
		
		float speed = 100;
		float timeToLive = 5f;

		asteroid.SetTrajectory(direction, speed, timeToLive);
		asteroid.SetDestructionTimer(timeBeforeDestroyed);
		// The laser starts half a second before destruction, so a timeBeforeDestroyed under 0.5
		// gives it a negative start time.
		asteroid.SetLaserTimer(timeBeforeDestroyed - 0.5f, timeBeforeDestroyed, isFinalAsteroid);


		SpawnedAsteroidCount++;
	}

	public void Process(float delta)
	{
		foreach (EndingAsteroid asteroid in AsteroidRow)
		{
			asteroid.Process(delta);
		}
		foreach (EndingAsteroid asteroid in AsteroidAttacks)
		{
			asteroid.Process(delta);
		}
	}

}
