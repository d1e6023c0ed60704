/*
 * Slug head with the base behavior, whose Init returns the head as an IAvatarHead for callers.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHeadSlug : AvatarHead, IAvatarHead
{
	AnimatedSprite2D Face;
	AnimatedSprite2D Hat;

	private AvatarSettings Settings;

	public new IAvatarHead Init()
	{
		base.Init();
		return this;
	}
	void IAvatarHead.SetVisible(bool isVisible)
	{
		SetVisible(isVisible);
	}
}
