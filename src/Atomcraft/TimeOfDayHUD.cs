/*
 * Shows the simulation's time of day as hours and minutes, in 24-hour form or in 12-hour AM/PM
 * form, and recomputes it on every Process call.
 */
using Godot;

namespace Atomcraft;

public partial class TimeOfDayHUD : Godot.Control
{
	private LocalizedLabel Label;
	private bool Is24HourFormat;

	public TimeOfDayHUD Init()
	{
		Label = GetNode<LocalizedLabel>("Label").Init("");
		return this;
	}

	public void OnLocalizationChanged()
	{
		Label.OnLocalizationChanged();
	}

	public void Process(float delta)
	{
		var timeOfDay = Simulation.FracOfDay * 24;
		int hour = (int)Mathf.Floor(timeOfDay);
		float min = Mathf.Floor((timeOfDay - Mathf.Floor(timeOfDay)) * 60f);
		if(Is24HourFormat)
		{
			Label.Text = $"{hour}:{min:00}";
		}
		else
		{
			// With FracOfDay 0.5625, this gives 13.5 hours, so hour 13 and 30 minutes, shown as
			// 1:30 PM; hour 0 becomes 12.
			hour = hour % 12;
			if (hour == 0) hour = 12;
			string amPm = Simulation.FracOfDay < 0.5f ? "AM" : "PM";
			Label.Text = $"{hour}:{min:00} {amPm}";
		}
	}
}
