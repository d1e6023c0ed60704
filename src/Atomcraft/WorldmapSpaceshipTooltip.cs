/*
 * Shows a world-map tooltip for one NPC spaceship, hidden until asked. Init must run first: it
 * caches the child panel, labels and texture, then hides the control. Show looks up the NPC and
 * spaceship data for the character index and checks whether the ship is repaired. That one flag
 * picks both the description key and the broken or repaired texture. The tooltip is then placed at
 * the given global position and shown. Localization changes are passed on to both labels.
 */
using Godot;
using System;
using System.Diagnostics;
using static Atomcraft.Game;
using static InputHelpers;
using static CursorManager;

namespace Atomcraft;

public partial class WorldmapSpaceshipTooltip : Control
{
	private Panel Panel;
	private LocalizedLabel LabelSpaceshipName;
	private LocalizedLabel LabelDescription;
	private TextureRect TextureRect;

	CharacterTypeIndex Index;
	NPCType NPCType;
	NPCSpaceshipType SpaceshipType;
	
	public WorldmapSpaceshipTooltip Init()
	{
		Panel = GetNode<Panel>("Panel");
		LabelSpaceshipName = GetNode<LocalizedLabel>("LabelSpaceshipName").Init();
		LabelDescription = GetNode<LocalizedLabel>("LabelDescription").Init();
		TextureRect = GetNode<TextureRect>("TextureRect");

		Visible = false;

		return this;
	}
	
	public void OnLocalizationChanged()
	{
		LabelSpaceshipName.OnLocalizationChanged();
		LabelDescription.OnLocalizationChanged();
	}
	
	public void Show(CharacterTypeIndex index, Vector2 position)
	{
		Index = index;
		NPCType = Data.NPCTypes[Index];
		// The spaceship table is indexed by the enum's integer value, while the NPC table takes
		// the enum itself.
		SpaceshipType = Data.NPCSpaceshipTypes.Get((int)index);
		bool repaired = Utils.IsSpaceshipRepaired(index);
		LabelSpaceshipName.SetText(Utils.GetNPCSpaceshipLocalizedName(index));
		LabelDescription.SetText(repaired ? "WORLDMAP_SPACESHIP_REPAIRED_TIP" : "WORLDMAP_SPACESHIP_BROKEN_TIP");
		TextureRect.Texture = repaired ? SpaceshipType.Repaired : SpaceshipType.Broken;
		GlobalPosition = position;
		Visible = true;
	}

	/// <summary>
	/// `new` hides Control.Hide rather than overriding it, so a call made through a Control
	/// reference runs the base method instead.
	/// </summary>
	public new void Hide()
	{
		Visible = false;
	}

	public void Process(float delta)
	{
	}
}
