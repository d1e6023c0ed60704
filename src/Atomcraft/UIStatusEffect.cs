/*
 * A single icon-and-label slot bound to one status effect. SetStatusEffect binds and shows the
 * slot. Process hides it once the effect is null or finished, and redraws the icon and text only
 * when the effect asks.
 */
using Godot;
using System.Diagnostics;


namespace Atomcraft;


public partial class UIStatusEffect : Control
{
	TextureRect Icon;
	LocalizedLabel Label;

	IStatusEffect StatusEffect;


	public UIStatusEffect Init()
	{
		Icon = GetNode<TextureRect>("Icon");
		Label = GetNode<LocalizedLabel>("Label").Init("");
		return this;
	}


	public void OnLocalizationChanged()
	{
		Label.OnLocalizationChanged([]);
	}


	public void SetStatusEffect(IStatusEffect statusEffect)
	{
		StatusEffect = statusEffect;
		Show();
	}


	public void Process(float delta)
	{
		if (StatusEffect == null || StatusEffect.IsFinished())
		{
			// A hidden slot counts as free and is reused by UIStatusEffects.AddStatusEffect.
			Hide();
			return;
		}
		if (StatusEffect.ShouldUpdateDisplay())
		{
			Icon.Texture = StatusEffect.GetIconTexture();
			Label.Text = StatusEffect.GetLabelText();
		}
		Show();
	}
}
