/*
 * Switches a part between a fixed and a broken texture. Init caches both child TextureRects, then
 * Refresh makes exactly one of them visible according to the flag.
 */
using Godot;

namespace Atomcraft;

public partial class SpaceshipPartCentralDisplay : Control
{
	private TextureRect Fixed;
	private TextureRect Broken;
	
	public SpaceshipPartCentralDisplay Init()
	{
		Fixed = GetNode<TextureRect>("Fixed");
		Broken = GetNode<TextureRect>("Broken");

		return this;
	}

	// -----------------------
	// Refresh the display based on whether this part is functional.
	public void Refresh(bool isFunctional)
	{
		Fixed.Visible = isFunctional;
		Broken.Visible = !isFunctional;
	}

	public void Process(float delta)
	{
	}

}
