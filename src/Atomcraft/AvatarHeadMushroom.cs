/*
 * Mushroom head whose face keeps the skin tint, which is set again after the base settings are
 * applied.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHeadMushroom : AvatarHead, IAvatarHead
{
	public new IAvatarHead Init()
	{
		base.Init();
		return this;
	}
	public new void ApplySettings(AvatarSettings settings)
	{
		base.ApplySettings(settings);
		Face.Modulate = Settings.SkinColor;
	}
	void IAvatarHead.SetVisible(bool isVisible)
	{
		SetVisible(isVisible);
	}
}
