/*
 * Human head whose ApplySettings sets the hair and skin tints again after the base call, which
 * also sets them when the sprites exist.
 */
using Godot;

namespace Atomcraft;

public partial class AvatarHeadHuman : AvatarHead, IAvatarHead
{
	public new IAvatarHead Init()
	{
		base.Init();
		return this;
	}
	public new void ApplySettings(AvatarSettings settings)
	{
		base.ApplySettings(settings);
		Hair.Modulate = Settings.HairColor;
		Face.Modulate = Settings.SkinColor;
	}
	void IAvatarHead.SetVisible(bool isVisible)
	{
		SetVisible(isVisible);
	}
}
