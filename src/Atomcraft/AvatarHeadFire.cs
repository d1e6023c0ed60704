/*
 * Fire head that draws hats 7 pixels lower and starts the face's single default animation.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHeadFire : AvatarHead, IAvatarHead
{
	public new IAvatarHead Init()
	{
		base.Init();
		HatOffset = new Vector2(0, 7);
		Face?.Play("default");
		return this;
	}
	void IAvatarHead.SetVisible(bool isVisible)
	{
		SetVisible(isVisible);
	}
}
