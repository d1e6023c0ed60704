/*
 * Keeps a row of UIStatusEffect slots inside an HBoxContainer. Slots are reused rather than
 * removed, so the list only grows. Process forwards only to visible slots, which hide themselves
 * when their effect finishes.
 */
using Godot;
using System.Collections.Generic;
using System.Diagnostics;


namespace Atomcraft;


public partial class UIStatusEffects : Control
{
	HBoxContainer HBoxContainer;


	List<UIStatusEffect> StatusEffectDisplays = new List<UIStatusEffect>();


	public UIStatusEffects Init()
	{
		HBoxContainer = GetNode<HBoxContainer>("HBoxContainer");
		return this;
	}


	public void AddStatusEffect(IStatusEffect statusEffect)
	{
		// The first hidden slot is rebound. A new slot is made only when every existing slot is
		// visible.
		foreach (UIStatusEffect disp in StatusEffectDisplays)
		{
			if (!disp.Visible)
			{
				disp.SetStatusEffect(statusEffect);
				return;
			}
		}
		UIStatusEffect statusEffectDisp = Prefabs.UIStatusEffect.Instantiate<UIStatusEffect>();
		statusEffectDisp.Init();
		statusEffectDisp.SetStatusEffect(statusEffect);
		HBoxContainer.AddChild(statusEffectDisp);
		StatusEffectDisplays.Add(statusEffectDisp);
	}


	public void OnLocalizationChanged()
	{
		foreach (UIStatusEffect disp in StatusEffectDisplays)
		{
			disp.OnLocalizationChanged();
		}
	}


	public void Process(float delta)
	{
		foreach (UIStatusEffect disp in StatusEffectDisplays)
		{
			// Hidden slots are skipped, so they stay hidden until AddStatusEffect rebinds them.
			if (disp.Visible) disp.Process(delta);
		}
	}
}
