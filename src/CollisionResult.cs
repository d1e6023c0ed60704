/*
 * Ref struct holding a span of tile coordinates, so it lives only on the stack.
 */
using System;
using Godot;

public ref struct CollisionResult
{
	public Span<Vector2I> Coords;
	public int MaterialTypeId;
}
