/*
 * Reads an input action's default binding from the project settings and returns the first event in
 * its list. It returns null if the setting, its events key or any event is missing.
 */
using Godot;

namespace Atomcraft;

public static class InputDefaults
{
	public static InputEvent GetDefaultEvent(string actionName)
	{
		string settingKey = "input/" + actionName;
		
		if (!ProjectSettings.HasSetting(settingKey))
		{
			GD.PrintErr("No project setting found for action: " + actionName);
			return null;
		}

		var setting = ProjectSettings.GetSetting(settingKey).AsGodotDictionary();

		if (!setting.ContainsKey("events"))
		{
			return null;
		}

		var events = setting["events"].AsGodotArray<InputEvent>();
		if (events.Count > 0)
		{
			return events[0];
		}

		return null;
	}
}
