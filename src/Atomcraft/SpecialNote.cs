/*
 * Shows a note, hidden at first, that names the zoom key bindings; its cancel button hides it and
 * sets a static flag shared by every instance. Init caches the child nodes that
 * OnLocalizationChanged uses, so it must run first.
 */
using Godot;
using Godot.Bridge;
using System;

namespace Atomcraft;

public partial class SpecialNote : Control
{
	public static bool IsDispelled { get; private set; } = false;

	private TextureRect Background;
	private LocalizedLabel Label;
	private Button ButtonCancel;

	private static readonly Vector2 Centerpoint = new (800, 653);

	public SpecialNote Init()
	{
		Background = GetNode<TextureRect>("Background");
		Label = GetNode<LocalizedLabel>("Label").Init();
		ButtonCancel = Label.GetNode<Button>("ButtonCancel/Button");

		OnLocalizationChanged();
		ButtonCancel.Pressed += OnButtonCancelPressed;

		Visible = false;
		return this;
	}

	private void OnButtonCancelPressed()
	{
		Visible = false;
		IsDispelled = true;
	}

	public void OnLocalizationChanged()
	{
		Label.OnLocalizationChanged();
		Label.Text = Tr("NOTE_ZOOM").Replace("%1", Game.DeviceSettings.GetKeyBindingString("KB_ZoomIncrease"))
			.Replace("%2", Game.DeviceSettings.GetKeyBindingString("KB_ZoomDecrease"));

		var labelSize = Label.GetRect().Size;
		Background.Size = labelSize + new Vector2(16, 8);
		// A 200x40 label puts the note's origin at (700, 633), so the label's centre sits on
		// Centerpoint.
		Position = Centerpoint - labelSize / 2;
	}
}
