/*
 * Describes toggleable tools and drives the six icon slots of the tool bar that show them.
 * ToggleableTools.Init fetches child nodes ToggleableToolIcon_1 to _6 into a static list that
 * every static method reads, so Init must run first. Refresh hides every slot and stops if there
 * is no local avatar. Otherwise it always shows the jetpack slot, shows each other slot only when
 * its upgrade is owned, and dims a tool to half opacity while it is off.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft {
	public class ToggleableTool {
		public Texture2D Icon_On;
		public Texture2D Icon_Off;
		public string UpgradeName;
		public string LabelText;
		public string TooltipLocId;
		/// <summary>
		/// Icons indexed by upgrade level, used for tools whose look changes with level.
		/// </summary>
		public Texture2D[] LevelIcons;

		public Texture2D GetIconForLevel(int level) {
			// Levels past the end of the table fall back to the off icon: with three level icons,
			// levels 0 to 2 pick from the table and level 3 returns Icon_Off.
			if(level >= LevelIcons.Length) {
				return Icon_Off;
			}

			return LevelIcons[level];
		}
	}

	public partial class ToggleableTools : Control {
		/// <summary>
		/// Static so that hover checks and Refresh can reach the slots without an instance; slot
		/// order is fixed, index 0 being the node with suffix 1.
		/// </summary>
		public static List<ToggleableToolIcon> ToolIcons = null;

		public ToggleableTools Init() {
			ToolIcons = new List<ToggleableToolIcon>();

			const int toolCount = 6;
			for(int i = 1; i <= toolCount; i++) {
				ToggleableToolIcon icon = GetNode<ToggleableToolIcon>("ToggleableToolIcon_" + i);
				icon.Init();
				ToolIcons.Add(icon);
			}

			return this;
		}

		public static bool IsAnyToolIconHovered() {
			foreach(ToggleableToolIcon icon in ToolIcons) {
				if(Utils.IsHovered(icon)) {
					return true;
				}
			}

			return false;
		}

		public void OnLocalizationChanged() {
			foreach(ToggleableToolIcon icon in ToolIcons) {
				icon.OnLocalizationChanged();
			}
		}

		public static void Refresh() {
			foreach(ToggleableToolIcon icon in ToolIcons) {
				icon.Hide();
			}

			Avatar localAvatar = Avatars.LocalAvatar;
			if(localAvatar == null) {
				return;
			}

			if(Utils.HasUpgrade("Helmet")) {
				ToggleableTool tool = Data.ToggleableTools.Get("Helmet");
				Texture2D icon = localAvatar != null && localAvatar.IsHelmetOn ? tool.Icon_On : tool.Icon_Off;
				// Each Show passes the slot's own Position back, so slots keep their scene
				// placement; opacity is 1 when the tool is on and 0.5 when off.
				ToolIcons[0].Show(icon, tool.LabelText, ToolIcons[0].Position, localAvatar != null && localAvatar.IsHelmetOn ? 1.0f : 0.5f, "TOOLTIP_TOGGLE_HELMET", InputManager.ToggleHelmet);
			}

			ToggleableTool jetpackTool = Data.ToggleableTools.Get("Jetpack");
			// The jetpack icon follows the level read for JetpackSpeed, with 0 given as the
			// default.
			int jetpackLevel = Utils.GetUpgradeLevelOrDefault("JetpackSpeed", 0);
			ToolIcons[1].Show(jetpackTool.GetIconForLevel(jetpackLevel), jetpackTool.LabelText, ToolIcons[1].Position, localAvatar.CurrentJetpackMode == JetpackMode.Hover ? 1.0f : 0.5f, "TOOLTIP_TOGGLE_JETPACK", InputManager.ToggleJetpack);

			if(Utils.HasUpgrade("Flashlight")) {
				ToggleableTool tool = Data.ToggleableTools.Get("Flashlight");
				int flashlightLevel = Utils.GetUpgradeLevelOrDefault("Flashlight", 0);
				ToolIcons[2].Show(tool.GetIconForLevel(flashlightLevel), tool.LabelText, ToolIcons[2].Position, InputManager.IsFlashlightOn ? 1.0f : 0.5f, "TOOLTIP_TOGGLE_FLASHLIGHT", InputManager.ToggleFlashlight);
			}

			if(Utils.HasUpgrade("Compass")) {
				ToggleableTool tool = Data.ToggleableTools.Get("Compass");
				Texture2D icon = InputManager.IsCompassOn ? tool.Icon_On : tool.Icon_Off;
				ToolIcons[3].Show(icon, tool.LabelText, ToolIcons[3].Position, InputManager.IsCompassOn ? 1.0f : 0.5f, "TOOLTIP_TOGGLE_COMPASS", InputManager.ToggleCompass);
			}

			if(Utils.HasUpgrade("HeatVision")) {
				ToggleableTool tool = Data.ToggleableTools.Get("HeatVision");
				Texture2D icon = Gameplay.CurrentVisionMode == VisionMode.HeatVision ? tool.Icon_On : tool.Icon_Off;
				ToolIcons[4].Show(icon, tool.LabelText, ToolIcons[4].Position, Gameplay.CurrentVisionMode == VisionMode.HeatVision ? 1.0f : 0.5f, "TOOLTIP_TOGGLE_HEAT_VISION", InputManager.ToggleVisionMode);
			}

			if(Utils.HasUpgrade("RadiationResist")) {
				ToggleableTool tool = Data.ToggleableTools.Get("RadiationResist");
				Texture2D icon = InputManager.IsRadiationResistOn ? tool.Icon_On : tool.Icon_Off;
				ToolIcons[5].Show(icon, tool.LabelText, ToolIcons[5].Position, InputManager.IsRadiationResistOn ? 1.0f : 0.5f, "TOOLTIP_TOGGLE_RADIATION_RESIST", InputManager.ToggleRadSuit);
			}
		}

		public static void Process(float elapsed) {
			foreach(ToggleableToolIcon toolIcon in ToolIcons) {
				toolIcon.Process(elapsed);
			}
		}
	}
}
