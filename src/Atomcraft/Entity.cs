using System.Drawing;

namespace Atomcraft;

using Godot;

public abstract partial class Entity : Node2D, IEntity {
	/// <summary>
	/// Unique identifier for the entity.
	/// </summary>
	public int Id { get; set; }
	/// <summary>
	/// Size in px.
	/// </summary>
	public SizeF Size { get; set; }
	public bool HasMoved { get; set; } = false;
	/// <summary>
	/// Bounds is rebuilt from the current Position on every read, with Position taken as the
	/// top-left corner.
	/// </summary>
	public RectangleF Bounds => new(new PointF(Position.X, Position.Y), Size);

	public abstract void Process(float elapsed);

	/// <summary>
	/// Does nothing by default; subclasses override it to react to a collision.
	/// </summary>
	public virtual void OnCollideWithEntity(Entity other) { }
}
