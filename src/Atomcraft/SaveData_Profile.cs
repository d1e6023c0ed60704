using Godot;
using System;

namespace Atomcraft;

/// <summary>
/// Per-profile settings and tutorial progress, kept apart from player save data.
/// </summary>
[System.Serializable]
public class SaveData_Profile
{
	// general profile data
	public string PlayerName;
	public AvatarSettings AvatarSettings;

	// tutorial tracking
	public int TutorialStep;
	public bool TutorialComplete;

	// inventory sorting styles
	public InventorySortStyle PlayerInventorySortStyle;
	public InventorySortStyle SpaceshipInventorySortStyle;
}
