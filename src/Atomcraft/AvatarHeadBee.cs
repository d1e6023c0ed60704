/*
 * Bee head that resets the face tint to white after the base applies settings, which undoes the
 * skin color.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHeadBee : AvatarHead, IAvatarHead
{
	public new IAvatarHead Init()
	{
		base.Init();
		return this;
	}
	public new void ApplySettings(AvatarSettings settings)
	{
		base.ApplySettings(settings);
		Face.Modulate = Colors.White;
	}
	void IAvatarHead.SetVisible(bool isVisible)
	{
		SetVisible(isVisible);
	}
}
