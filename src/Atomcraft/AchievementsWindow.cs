/*
 * Builds the achievements tab. Init binds each named medal node under the "Demo" and "FullGame"
 * panels to an achievement id, then gathers every AchievementMedal child of each panel into a
 * list. OnOpen shows only the full-game panel and sets each full-game medal from whether the local
 * player's save data holds its id, then refreshes it and starts its sway. Process then advances,
 * frame by frame, only the medals that are on. Init must run before OnOpen, Process or
 * OnLocalizationChanged, since they use the nodes and lists it sets up.
 */
using Godot;
using System;
using System.Collections.Generic;

namespace Atomcraft;

public partial class AchievementsWindow : Control, IHubTabWindow
{
	/// <summary>
	/// Title label of the demo panel, and the only text that OnLocalizationChanged refreshes.
	/// </summary>
	private LocalizedLabel LabelDemoTitle;
	private Control FullGameAchievementsPanel;
	private Control DemoAchievementsPanel;

	/// <summary>
	/// Filled by Init from the direct children of the full-game panel that are AchievementMedal
	/// nodes, in scene-tree order; other child nodes are skipped.
	/// </summary>
	private List<AchievementMedal> FullGameAchievementMedals;
	/// <summary>
	/// Filled the same way from the demo panel, where the title label is a child but not a medal,
	/// so it is left out.
	/// </summary>
	private List<AchievementMedal> DemoAchievementMedals;
	/// <summary>
	/// The set of medals that OnOpen and Process work on; it returns the full-game list, so those
	/// methods never set, refresh or process the demo medals.
	/// </summary>
	private List<AchievementMedal> Medals
	{
		get => FullGameAchievementMedals;
	}

	/// <summary>
	/// Returns this so the call can be chained where the window is created. Each name passed to
	/// GetNode here must match a child of that panel in the scene, or the chained Init call has
	/// nothing valid to work on.
	/// </summary>
	public AchievementsWindow Init()
	{
		DemoAchievementsPanel = GetNode<Control>("Demo");
		// Init on the label takes the localization key and returns the label, which is kept for
		// later refreshes.
		LabelDemoTitle = DemoAchievementsPanel.GetNode<LocalizedLabel>("LabelTitle").Init("HUB_ACHIEVEMENTS_DEMO_TITLE");
		// Each medal gets the same achievement id as both of its first two arguments and false as
		// the third, the pattern every medal below repeats.
		DemoAchievementsPanel.GetNode<AchievementMedal>("Crafting").Init(Achievements.DEMO_CRAFTING, Achievements.DEMO_CRAFTING, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Drill_1").Init(Achievements.DEMO_DRILL_1, Achievements.DEMO_DRILL_1, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Drill_2").Init(Achievements.DEMO_DRILL_2, Achievements.DEMO_DRILL_2, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Laser").Init(Achievements.DEMO_LASER, Achievements.DEMO_LASER, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Star").Init(Achievements.DEMO_STAR, Achievements.DEMO_STAR, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Slug").Init(Achievements.DEMO_SLUG, Achievements.DEMO_SLUG, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Robot").Init(Achievements.DEMO_ROBOT, Achievements.DEMO_ROBOT, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Fireguy").Init(Achievements.DEMO_FIREGUY, Achievements.DEMO_FIREGUY, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Snowman").Init(Achievements.DEMO_SNOWMAN, Achievements.DEMO_SNOWMAN, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Bee").Init(Achievements.DEMO_BEE, Achievements.DEMO_BEE, false);
		DemoAchievementsPanel.GetNode<AchievementMedal>("Dog").Init(Achievements.DEMO_DOG, Achievements.DEMO_DOG, false);

		// The list is built after the named Init calls, so a medal child that is not named above
		// still joins the list, but without its own Init call.
		DemoAchievementMedals = new List<AchievementMedal>();
		foreach (Node child in DemoAchievementsPanel.GetChildren())
		{
			if (child is AchievementMedal medal)
				DemoAchievementMedals.Add(medal);
		}

		// Names such as Drill_1 and Drill_2 also exist under the demo panel, but here they resolve
		// to different nodes because GetNode is relative to the panel it is called on.
		FullGameAchievementsPanel = GetNode<Control>("FullGame");
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_Alkali").Init(Achievements.ALKALI_METALS, Achievements.ALKALI_METALS, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_AlkalineEarthMetals").Init(Achievements.ALKALINE_EARTH_METALS, Achievements.ALKALINE_EARTH_METALS, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_TransitionMetals").Init(Achievements.TRANSITION_METALS, Achievements.TRANSITION_METALS, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_PostTransitionMetals").Init(Achievements.POST_TRANSITION_METALS, Achievements.POST_TRANSITION_METALS, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_Metalloids").Init(Achievements.METALLOIDS, Achievements.METALLOIDS, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_ReactiveNonMetals").Init(Achievements.REACTIVE_NONMETALS, Achievements.REACTIVE_NONMETALS, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_NobleGases").Init(Achievements.NOBLE_GASES, Achievements.NOBLE_GASES, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_Lanthanides").Init(Achievements.LANTHANIDES, Achievements.LANTHANIDES, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_Actinides").Init(Achievements.ACTINIDES, Achievements.ACTINIDES, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Group_Synthetic").Init(Achievements.SYNTHETIC, Achievements.SYNTHETIC, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Backpack_2").Init(Achievements.BACKPACK_2, Achievements.BACKPACK_2, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Backpack_3").Init(Achievements.BACKPACK_3, Achievements.BACKPACK_3, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Backpack_4").Init(Achievements.BACKPACK_4, Achievements.BACKPACK_4, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Backpack_5").Init(Achievements.BACKPACK_5, Achievements.BACKPACK_5, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Blender").Init(Achievements.BLENDER, Achievements.BLENDER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Crowbar").Init(Achievements.CROWBAR, Achievements.CROWBAR, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Electrolyzer").Init(Achievements.ELECTROLYZER, Achievements.ELECTROLYZER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Firestarter").Init(Achievements.FIRESTARTER, Achievements.FIRESTARTER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Hammer").Init(Achievements.HAMMER, Achievements.HAMMER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("RocketLauncher").Init(Achievements.ROCKET_LAUNCHER, Achievements.ROCKET_LAUNCHER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("ParticleAccelerator").Init(Achievements.PARTICLE_ACCELERATOR, Achievements.PARTICLE_ACCELERATOR, false);
		// The node names number the drills 1 to 8 while the ids name a material, so this is the
		// only place that maps each slot to its id.
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_1").Init(Achievements.DRILL_COPPER, Achievements.DRILL_COPPER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_2").Init(Achievements.DRILL_IRON, Achievements.DRILL_IRON, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_3").Init(Achievements.DRILL_STEEL, Achievements.DRILL_STEEL, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_4").Init(Achievements.DRILL_COBALT, Achievements.DRILL_COBALT, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_5").Init(Achievements.DRILL_VANADIUM, Achievements.DRILL_VANADIUM, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_6").Init(Achievements.DRILL_TUNGSTEN, Achievements.DRILL_TUNGSTEN, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_7").Init(Achievements.DRILL_SILICON, Achievements.DRILL_SILICON, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Drill_8").Init(Achievements.DRILL_DIAMOND, Achievements.DRILL_DIAMOND, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_1").Init(Achievements.LASER_RUBY, Achievements.LASER_RUBY, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_2").Init(Achievements.LASER_BERYL, Achievements.LASER_BERYL, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_3").Init(Achievements.LASER_TOPAZ, Achievements.LASER_TOPAZ, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_4").Init(Achievements.LASER_EMERALD, Achievements.LASER_EMERALD, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_5").Init(Achievements.LASER_SAPPHIRE, Achievements.LASER_SAPPHIRE, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_6").Init(Achievements.LASER_AMETHYST, Achievements.LASER_AMETHYST, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Laser_7").Init(Achievements.LASER_DIAMOND, Achievements.LASER_DIAMOND, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("HelpAll").Init(Achievements.HELP_ALL, Achievements.HELP_ALL, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("HelpSingle").Init(Achievements.HELP_SINGLE, Achievements.HELP_SINGLE, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Cooking").Init(Achievements.COOKING, Achievements.COOKING, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("MaterialGuide").Init(Achievements.MATERIAL_GUIDE, Achievements.MATERIAL_GUIDE, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("PixelCrafting").Init(Achievements.PIXEL_CRAFTING, Achievements.PIXEL_CRAFTING, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Electricity_1").Init(Achievements.ELECTRICITY_1, Achievements.ELECTRICITY_1, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Electricity_2").Init(Achievements.ELECTRICITY_2, Achievements.ELECTRICITY_2, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Electricity_3").Init(Achievements.ELECTRICITY_3, Achievements.ELECTRICITY_3, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Recipe_Cake").Init(Achievements.RECIPE_CAKE, Achievements.RECIPE_CAKE, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Recipe_Pancakes").Init(Achievements.RECIPE_PANCAKES, Achievements.RECIPE_PANCAKES, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Recipe_Hamburger").Init(Achievements.RECIPE_HAMBURGER, Achievements.RECIPE_HAMBURGER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Recipe_IceCream").Init(Achievements.RECIPE_ICE_CREAM, Achievements.RECIPE_ICE_CREAM, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Recipe_FriedChicken").Init(Achievements.RECIPE_FRIED_CHICKEN, Achievements.RECIPE_FRIED_CHICKEN, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Slug").Init(Achievements.FRIEND_SLUG, Achievements.FRIEND_SLUG, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Bee").Init(Achievements.FRIEND_BEE, Achievements.FRIEND_BEE, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Fireguy").Init(Achievements.FRIEND_FIRE, Achievements.FRIEND_FIRE, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Snowman").Init(Achievements.FRIEND_SNOWMAN, Achievements.FRIEND_SNOWMAN, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Mushroom").Init(Achievements.FRIEND_MUSHROOM, Achievements.FRIEND_MUSHROOM, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Robot").Init(Achievements.FRIEND_ROBOT, Achievements.FRIEND_ROBOT, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Dog").Init(Achievements.FRIEND_DOG, Achievements.FRIEND_DOG, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_Reaper").Init(Achievements.FRIEND_REAPER, Achievements.FRIEND_REAPER, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Friend_All_Friends").Init(Achievements.FRIEND_ALL, Achievements.FRIEND_ALL, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_1").Init(Achievements.ROW_1, Achievements.ROW_1, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_2").Init(Achievements.ROW_2, Achievements.ROW_2, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_3").Init(Achievements.ROW_3, Achievements.ROW_3, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_4").Init(Achievements.ROW_4, Achievements.ROW_4, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_5").Init(Achievements.ROW_5, Achievements.ROW_5, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_6").Init(Achievements.ROW_6, Achievements.ROW_6, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Row_7").Init(Achievements.ROW_7, Achievements.ROW_7, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Ending_BlastOff").Init(Achievements.ENDING_BLAST_OFF, Achievements.ENDING_BLAST_OFF, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Ending_1").Init(Achievements.ENDING_1, Achievements.ENDING_1, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Ending_2").Init(Achievements.ENDING_2, Achievements.ENDING_2, false);
		FullGameAchievementsPanel.GetNode<AchievementMedal>("Ending_3").Init(Achievements.ENDING_3, Achievements.ENDING_3, false);

		// Same collection step as for the demo panel, and this is the list that Medals returns.
		FullGameAchievementMedals = new List<AchievementMedal>();
		foreach (Node child in FullGameAchievementsPanel.GetChildren())
		{
			if (child is AchievementMedal medal)
				FullGameAchievementMedals.Add(medal);
		}

		// Sets the demo title text once at startup so it holds a localized value before the tab is
		// first opened.
		OnLocalizationChanged();
		return this;
	}

	/// <summary>
	/// Public entry point for a language change. Only the demo title label is refreshed; the medals
	/// are not touched.
	/// </summary>
	public void OnLocalizationChanged()
	{
		LabelDemoTitle.OnLocalizationChanged();
	}

	/// <summary>
	/// Runs every time the tab opens, so the medal states pick up any achievements saved since the
	/// last opening.
	/// </summary>
	public void OnOpen()
	{
		// Only the full-game panel is shown; the demo panel stays hidden.
		DemoAchievementsPanel.Visible = false;
		FullGameAchievementsPanel.Visible = true;
		foreach (var medalNode in Medals)
		{
			// Membership test against the local player's saved achievement ids; a medal whose id
			// is absent is set off, so a medal that was on earlier can turn off again.
			if (Game.LocalPlayerSaveData.Achievements.Contains(medalNode.AchievementId))
			{
				medalNode.Set(true);
			}
			else
			{
				medalNode.Set(false);
			}

			// Refresh comes after Set so the medal redraws with its new state, and StartSway
			// restarts its animation on every opening.
			medalNode.Refresh();
			medalNode.StartSway();
		}
		// Repeats the localization refresh so the label matches the current language each time the
		// tab opens.
		OnLocalizationChanged();
	}

	/// <summary>
	/// Takes delta from its caller rather than overriding Godot's _Process, and passes it unchanged
	/// to each medal.
	/// </summary>
	public void Process(float delta)
	{
		foreach (var medalNode in Medals)
		{
			// Medals whose isOn is false are skipped and get no per-frame update.
			if (medalNode.isOn)
				medalNode.Process(delta);
		}
	}

	/// <summary>
	/// These explicit interface members forward to the inherited Show and Hide. Inside them the
	/// unqualified call binds to the public inherited method, not back to the interface member, so
	/// there is no recursion.
	/// </summary>
	void IHubTabWindow.Show()
	{
		Show();
	}

	void IHubTabWindow.Hide()
	{
		Hide();
	}
}
