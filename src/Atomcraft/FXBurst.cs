/*
 * Plays a two-second burst effect in which eight outer particles and four inner ones fly out from
 * the centre. Init fetches the particles and gives each a direction and speed, StartBurst moves
 * them back to the centre and shows the effect, and Process moves them each frame until the effect
 * hides itself again.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class FXBurst : Control
{
	List<FXBurstParticle>							OuterParticles;
	List<FXBurstParticle>							InnerParticles;
	/// <summary>
	/// Seconds the burst stays visible; at speeds 50 and 25, an outer particle travels about 100
	/// units and an inner one about 50, if its direction vector has unit length.
	/// </summary>
	const	float									BURST_DURATION = 2;
	float											DurationRemaining;

	public FXBurst Init()
	{
		OuterParticles = new List<FXBurstParticle>();
		InnerParticles = new List<FXBurstParticle>();
		for(int i = 0; i < 8; i += 1)
		{
			FXBurstParticle outerParticle = GetNode<FXBurstParticle>($"Outer_Particle_{i}");
			// Adds one so the outer particles take enum values 1 through 8 instead of starting at
			// 0.
			EightWayDirection direction = (EightWayDirection)(i + 1);
			outerParticle.Init(direction, 50);
			OuterParticles.Add(outerParticle);
		}

		for(int i = 0; i < 4; i += 1)
		{
			FXBurstParticle innerParticle = GetNode<FXBurstParticle>($"Inner_Particle_{i}");
			// Inner particles take only the four cardinal directions.
			EightWayDirection direction = Utils.ToEightWayDirection((CardinalDirection)i);
			innerParticle.Init(direction, 25);
			InnerParticles.Add(innerParticle);
		}

		Visible = false;

		return this;
	}

	public void StartBurst()
	{
		DurationRemaining = BURST_DURATION;
		foreach(FXBurstParticle outerParticle in OuterParticles)
		{
			outerParticle.Position = Vector2.Zero;
		}
		foreach(FXBurstParticle innerParticle in InnerParticles)
		{
			innerParticle.Position = Vector2.Zero;
		}

		Visible = true;
	}

	public void Process(float delta)
	{
		// DurationRemaining starts at 0, so calls made before StartBurst, or after the burst ends,
		// do nothing.
		if(DurationRemaining <= 0)
		{
			return;
		}

		foreach(FXBurstParticle outerParticle in OuterParticles)
		{
			outerParticle.Process(delta);
		}
		foreach(FXBurstParticle innerParticle in InnerParticles)
		{
			innerParticle.Process(delta);
		}

		DurationRemaining -= delta;
		if(DurationRemaining <= 0)
		{
			Visible = false;
		}
	}
}
