/*
 * Draws one row of the pickup log. SetData writes an entry's text; if the entry is marked changed,
 * it starts a short pulse timer and clears the mark, so each change pulses once. Process counts
 * the timer down to zero and, when the device setting allows, scales the row from it.
 */
using Godot;
using System;

namespace Atomcraft
{
//==========================================================================================================================================
// PickupLogMessage.
//==========================================================================================================================================

// Pickup log message.
public partial class PickupLogMessage : Control
{
	// Constants.
	public const float PULSE_DURATION = 0.185f;

	// Data.
	private Control Centerpoint;
	private LocalizedLabel Label;
	public PickupLogMessageData Data;
	public float Timer = 0f;

	// Initialize.
	public PickupLogMessage Init ()
	{
		Centerpoint = GetNode<Control>("Centerpoint");
		Label = Centerpoint.GetNode<LocalizedLabel>("Label").Init("");
		return this;
	}

	// Localization.
	public void OnLocalizationChanged ()
	{
		Label.OnLocalizationChanged();
	}

	// Set data.
	public void SetData (PickupLogMessageData data)
	{
		// Set data.
		Data = data;
		Label.Text = Data.GetFullLocalizedString(); // To update text.

		// Anim.
		if (data.HasChanged)
		{
			Timer = PULSE_DURATION;
			data.HasChanged = false;
		}
	}

	// Clear.
	public void Clear ()
	{
		Data = null;
		Label.Text = "";
	}

	// Process.
	public void Process (float delta)
	{
		// Anim.
		Timer -= delta;
		if (Timer <= 0f)
			Timer = 0f;

		// Anim.
		if (Game.DeviceSettings.PickupLogVisualPulse)
		{
			float x = (Timer / PULSE_DURATION);
			// x runs from 1 down to 0, so the scale starts near 1.17 (1 + 0.2 × sin 1) and eases
			// back to 1.
			float mag = 1f + 0.2f * (float)System.Math.Sin(x);
			Centerpoint.Scale = new Vector2(mag, mag);
		}
	}
}
}
