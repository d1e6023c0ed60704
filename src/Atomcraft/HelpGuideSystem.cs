/*
 * Runs the help window: Init fetches the child controls, registers each help guide node under its
 * upgrade name, flags some topics as coming soon and then refreshes them. All state is static, so
 * the static methods rely on Init having run first. Refresh grants the basics help upgrade to the
 * local save and updates every node that has an upgrade. Each frame, Process advances the help
 * screens and hides the tips while a screen is open. Otherwise it processes the visible nodes and
 * places the tooltip for the hovered one. Escape closes an open help screen first, and only
 * otherwise the window.
 */
using Godot;
using System.Collections.Generic;

namespace Atomcraft;

public partial class HelpGuideSystem : UIWindow
{
	static HelpScreens  HelpScreens;
	static BasicButton  ButtonEscape;
	static LocalizedLabel LabelTitle;
	static TipsAndTricks TipsAndTricks;
	
	// Registers nodes by their upgrade name so they can be retrieved when needed to add help data
	static Dictionary<string, HelpGuideNode> NodesByUpgradeName;

	public override WindowId ID => WindowId.HelpGuideSystem;

	public override HelpGuideSystem Init()
	{
		HelpScreens = GetNode<HelpScreens>("HelpScreens").Init();

		ButtonEscape = GetNode<BasicButton>("ButtonEscape");
		ButtonEscape.Pressed += OnButtonEscapePressed;

		LabelTitle =  GetNode<LocalizedLabel>("LabelTitle").Init("HELP_TITLE");

		TipsAndTricks = GetNode<TipsAndTricks>("TipsAndTricks").Init();

		// Created before the AddHelpGuideNode calls below, which fill it.
		NodesByUpgradeName = new Dictionary<string, HelpGuideNode>();

		// The dictionary is still empty here, so only the title, screens and tips get text now;
		// nodes are updated by the call in OnOpen.
		OnLocalizationChanged();

		AddHelpGuideNode("Help_Basics",           "HelpGuideNodes/HelpGuideNode_Basics",           HelpGuideNodeId.Basics);
		AddHelpGuideNode("Help_ForgeDesign",      "HelpGuideNodes/HelpGuideNode_ForgeDesign",      HelpGuideNodeId.ForgeDesign);
		AddHelpGuideNode("Help_SimpleFood",       "HelpGuideNodes/HelpGuideNode_SimpleFood",       HelpGuideNodeId.SimpleFood);
		AddHelpGuideNode("Help_SourceOres",       "HelpGuideNodes/HelpGuideNode_SourceOres",       HelpGuideNodeId.SourceOres);
		AddHelpGuideNode("Help_Crops",            "HelpGuideNodes/HelpGuideNode_Crops",            HelpGuideNodeId.Crops);
		AddHelpGuideNode("Help_Animals",          "HelpGuideNodes/HelpGuideNode_Animals",          HelpGuideNodeId.Animals);
		AddHelpGuideNode("Help_Blending",         "HelpGuideNodes/HelpGuideNode_Blending",         HelpGuideNodeId.Blending);
		AddHelpGuideNode("Help_AdvancedSmelting", "HelpGuideNodes/HelpGuideNode_AdvancedSmelting", HelpGuideNodeId.AdvancedSmelting);
		AddHelpGuideNode("Help_Fuels",            "HelpGuideNodes/HelpGuideNode_Fuels",            HelpGuideNodeId.Fuels);
		AddHelpGuideNode("Help_Nuclear",          "HelpGuideNodes/HelpGuideNode_Nuclear",          HelpGuideNodeId.Nuclear);
		AddHelpGuideNode("Help_Brewing",          "HelpGuideNodes/HelpGuideNode_Brewing",          HelpGuideNodeId.Brewing);
		AddHelpGuideNode("Help_Baking",           "HelpGuideNodes/HelpGuideNode_Baking",           HelpGuideNodeId.Baking);
		AddHelpGuideNode("Help_Cake",             "HelpGuideNodes/HelpGuideNode_Cake",             HelpGuideNodeId.Cake);
		AddHelpGuideNode("Help_Cooking",          "HelpGuideNodes/HelpGuideNode_Cooking",          HelpGuideNodeId.Cooking);
		AddHelpGuideNode("Help_PixelCrafting",    "HelpGuideNodes/HelpGuideNode_PixelCrafting",    HelpGuideNodeId.PixelCrafting);
		AddHelpGuideNode("Help_SimpleWiring",     "HelpGuideNodes/HelpGuideNode_SimpleWiring",     HelpGuideNodeId.SimpleWiring);
		AddHelpGuideNode("Help_Computing",        "HelpGuideNodes/HelpGuideNode_Computing",        HelpGuideNodeId.Computing);
		AddHelpGuideNode("Help_Reclamation",      "HelpGuideNodes/HelpGuideNode_Reclamation",      HelpGuideNodeId.Reclamation);
		AddHelpGuideNode("Help_Petrochemistry",   "HelpGuideNodes/HelpGuideNode_Petrochemistry",   HelpGuideNodeId.Petrochemistry);
		AddHelpGuideNode("Help_ParticlePhysics",  "HelpGuideNodes/HelpGuideNode_ParticlePhysics",  HelpGuideNodeId.ParticlePhysics);

		// SetIsComingSoon finds nodes through the dictionary, so these calls must follow the
		// registrations above, or the lookup returns null and the assignment throws.
		SetIsComingSoon(HelpGuideNodeId.Computing);
		SetIsComingSoon(HelpGuideNodeId.Fuels);
		SetIsComingSoon(HelpGuideNodeId.Petrochemistry);
		SetIsComingSoon(HelpGuideNodeId.ParticlePhysics);

		Refresh();

		return this;
	}

	public void AddHelpGuideNode(string upgradeName, string nodePath, HelpGuideNodeId helpGuideNodeId)
	{
		// The path is relative to this window, and Init returns the node it was called on so it
		// can be stored directly.
		HelpGuideNode node = GetNode<HelpGuideNode>(nodePath).Init(upgradeName, helpGuideNodeId);
		// Dictionary.Add throws ArgumentException if the same upgrade name is registered twice.
		NodesByUpgradeName.Add(upgradeName, node);
	}

	/// <summary>
	/// Linear scan over the registered nodes that returns the first match by id; logs an error and
	/// returns null when none matches.
	/// </summary>
	private static HelpGuideNode GetHelpGuideNode(HelpGuideNodeId id)
	{
		foreach (HelpGuideNode node in NodesByUpgradeName.Values)
		{
			if (node.HelpGuideNodeId == id)
			{
				return node;
			}
		}
		GD.PrintErr("HelpGuideSystem: GetHelpGuideNode - No node found with id " + id);
		return null;
	}

	private static void SetIsComingSoon(HelpGuideNodeId id)
	{
		HelpGuideNode node = GetHelpGuideNode(id);
		node.IsComingSoon = true;
	}

	public static void Refresh()
	{
		// Sets the basics help upgrade to level 1 on every refresh once save data exists, so that
		// topic is always unlocked; with no save data the step is skipped.
		if (Game.LocalPlayerSaveData != null)
		{
			Game.LocalPlayerSaveData.SetUpgradeLevel("Help_Basics", 1);
		}

		foreach (HelpGuideNode node in NodesByUpgradeName.Values)
		{
			// Nodes with no Upgrade are left as they are.
			if (node.Upgrade != null)
			{
				node.RefreshState();
			}
		}
	}

	public override void OnOpen()
	{
		Refresh();
		OnLocalizationChanged();

		// Completes the open-help subgoal only while the tutorial is unfinished and on step 6.
		if (!Game.LocalProfile.TutorialComplete && Game.LocalProfile.TutorialStep == 6)
		{
			TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.OpenHelp);
		}

		TutorialGoal.Refresh();
	}

	public override void OnClose()
	{
		// Reuses the escape logic, so closing while a help screen is open only closes that screen
		// and leaves the window open.
		OnButtonEscapePressed();
	}

	public static void OnButtonEscapePressed()
	{
		// If a help screen is open, close it first
		if (CloseHelpScreen())
		{
			// A help screen was closed, so the window stays open.
			return;
		}

		Gameplay.CloseCurrentWindow();
		TutorialGoal.Refresh();
	}

	public static void OpenHelpScreen(HelpGuideNodeId id)
	{
		HelpScreens.ShowScreen(id);
	}

	public static void CloseHelpScreen(HelpGuideNodeId id)
	{
		HelpScreens.CloseScreen(id);
	}

	public static bool CloseHelpScreen()
	{
		return HelpScreens.CloseHelpScreen();
	}

	public override void OnLocalizationChanged()
	{
		GD.Print("HelpGuideSystem: OnLocalizationChanged called. Updating localized text for all help guide nodes and screens.");

		// Update all localized text
		LabelTitle.OnLocalizationChanged();
		HelpScreens.OnLocalizationChanged();

		GD.Print("HelpGuideSystem: Updating localized text for TipsAndTricks.");
		TipsAndTricks.OnLocalizationChanged();
		if (HelpScreens.ActiveScreen != null)
		{
			HelpScreens.ActiveScreen.OnLocalizationChanged();
		}
		foreach (HelpGuideNode node in NodesByUpgradeName.Values)
		{
			node.OnLocalizationChanged();
		}
	}

	// Updates labels, shows tooltips, etc.
	public override void Process(float elapsed)
	{
		// Nothing runs until the save's upgrade levels exist.
		if (Game.LocalPlayerSaveData.UpgradeLevels == null)
		{
			return;
		}

		HelpScreens.Process(elapsed);
		// Tips show only when no help screen is active.
		TipsAndTricks.Visible = HelpScreens.ActiveScreen == null;

		if (Utils.HasUpgrade("Help_ForgeDesign"))
		{
			TutorialGoal.TryCompleteSubgoal(TutorialSubgoalId.UnlockHelpForgeDesign);
		}

		// Only process help guide nodes if no window is open
		if (HelpScreens.ActiveScreen == null)
		{
			// Nodes are skipped while a help screen is open, so no hover tooltip appears under it.
			foreach (KeyValuePair<string, HelpGuideNode> kvp in NodesByUpgradeName)
			{
				HelpGuideNode node = kvp.Value;
				if (node.Visible)
				{
					node.Process(elapsed);
					if (node.IsHovered)
					{
						Vector2 offset = HubWindow.TOOLTIP_OFFSET;
						// Flips the tooltip to the left of the cursor if it would overflow.
						// Example: viewport 1920, mouse X 1700, tooltip width 300, offset X 20
						// gives 2020 > 1920, so offset X becomes -320 and the tooltip starts at
						// 1380. The Y offset stays the same.
						if (GetGlobalMousePosition().X + Gameplay.HelpGuideTooltip.Width.X + offset.X > GetViewportRect().Size.X) // If near right edge
						{
							offset.X = -Gameplay.HelpGuideTooltip.Width.X - HubWindow.TOOLTIP_OFFSET.X;
						}
						Gameplay.HelpGuideTooltip.Show(node, GetGlobalMousePosition() + offset);
					}
				}
			}
		}
	}
}
