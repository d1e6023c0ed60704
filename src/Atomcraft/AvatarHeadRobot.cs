/*
 * Robot head that behaves like the base, except that hats are drawn 7 pixels lower.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHeadRobot : AvatarHead, IAvatarHead
{
	public new IAvatarHead Init()
	{
		base.Init();
		HatOffset = new Vector2(0, 7);
		return this;
	}
	void IAvatarHead.SetVisible(bool isVisible)
	{
		SetVisible(isVisible);
	}
}
