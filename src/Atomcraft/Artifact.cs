/*
 * Places a collectible artifact in the world and bobs its sprite up and down. Spawn runs Init
 * before setting the position. Init must also precede Process, which uses the sprite that Init
 * fetches.
 */
namespace Atomcraft;

public partial class Artifact : Entity
{
	Sprite2D Sprite2D;
	public ArtifactType Type;
	public Vector2 SpriteOffset;

	public static void Spawn(ArtifactType type, Vector2 globalPosition)
	{
		var obj = Prefabs.Artifact.Instantiate<Artifact>().Init(type);
		obj.GlobalPosition = globalPosition;
		Game.World.Entities.AddArtifact(obj);
	}

	public Artifact Init(ArtifactType type)
	{
		Sprite2D = GetNode<Sprite2D>("Sprite2D");
		Type = type;
		SpriteOffset = new(0, 0);
		Sprite2D.Texture = Type.Texture2D;
		return this;
	}

	public override void Process(float deltaTime)
	{
		float amplitude = 2;
		float speed = 2;
		// The sprite completes two cycles per unit of Game.Time; at 0.125 the angle is π/2, which
		// gives the peak offset of 2.
		float angle = speed * Game.Time * Mathf.Pi * 2f;
		float sineValue = amplitude * Mathf.Sin(angle);

		SpriteOffset.Y = sineValue;
		Sprite2D.Position = SpriteOffset;
	}
}
