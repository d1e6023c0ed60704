/*
 * Starts twenty star sprites animating, each from a random frame of its default animation, which
 * offsets their animations from one another.
 */
using System.Collections.Generic;
using Godot;

namespace Atomcraft;

public partial class FrontendStars : Control
{
	List<AnimatedSprite2D>							Stars;

	public FrontendStars Init()
	{
		Stars = new List<AnimatedSprite2D>();

		for(int i = 1; i <= 20; i += 1)
		{
			AnimatedSprite2D star = GetNode<AnimatedSprite2D>($"Star{i}");
			Stars.Add(star);
			star.Frame = GD.RandRange(0, star.SpriteFrames.GetFrameCount("default"));
			star.Play();
		}

		return this;
	}
}
