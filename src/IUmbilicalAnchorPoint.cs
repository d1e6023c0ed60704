/*
 * A point an umbilical attaches to, with its position and umbilical length.
 */
using Godot;
using static Atomcraft.Game;
public interface IUmbilicalAnchorPoint {
	Vector2 GetPosition();
	float UmbilicalLength { get; }
}
