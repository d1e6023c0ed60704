/*
 * Moves an animated sprite in a straight line along one of eight directions at a fixed speed
 * scaled by the frame delta, and starts its animation when initialised.
 */
using Godot;

namespace Atomcraft;

public partial class FXBurstParticle : AnimatedSprite2D
{
	EightWayDirection								MyDirection;
	float											Speed;

	public void Init(EightWayDirection direction, float speed)
	{
		MyDirection = direction;
		Speed = speed;

		Play();
	}

	public void Process(float delta)
	{
		Position += Utils.ToNormalizedVector2(MyDirection) * delta * Speed;
	}
}
