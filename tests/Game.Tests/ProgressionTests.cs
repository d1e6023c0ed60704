/*
 * Tests the in-process game's progression: each test sets the local player's save, world or
 * profile data directly, drives the game through input and console commands via game.Run and the
 * Play helpers, and then asserts on that data and on the UI nodes it updates. All tests share one
 * running session, so each begins with Play.CloseWindows and, where it changes upgrades, restored
 * elements, pins or tutorial state, puts them back afterwards (often in a finally block) so that
 * later tests see the state they expect.
 */
using Atomcraft;
using Godot;
using Xunit;

namespace Game.Tests;

/// <summary>Upgrades, elements, discoveries, the guide, help, achievements and the tutorial.</summary>
[Collection("Game")]
public class ProgressionTests(GameFixture game)
{
    /// <summary>
    /// Both properties read the game's current local player on every access; discovery is kept in
    /// each of them, which is why the lithium test checks both.
    /// </summary>
    private static SaveData_Player Save => Atomcraft.Game.LocalPlayerSaveData;
    private static SimPlayerSnapshot Snapshot => Atomcraft.Game.LocalPlayerSnapshot;

    /// <summary>
    /// Finds the Firestarter node in the tools tree and moves it and its BG control to screen point
    /// 600,500, so a click lands on it no matter how the scrolled tree is laid out.
    /// </summary>
    private static UpgradeTreeNode FirestarterNode()
    {
        var node = Play.Node<UpgradeTreeNode>(Play.Hub + "UpgradeTree/ScrollContainerTools/HBoxContainer/Panel/Misc/Firestarter");
        node.GlobalPosition = new Vector2(600, 500);
        Play.Place(node.GetNode<Control>("BG"), 600, 500, 64);
        return node;
    }

    // Job 34
    [Fact]
    public void BuyingAnUpgradeInTheTreeTakesItsCostRaisesItsLevelAndGivesItsTool()
    {
        Play.CloseWindows(game);
        // Level 0 and a removed achievement let the purchase and its achievement be observed; the
        // console then gives the two materials it costs.
        Save.SetUpgradeLevel("Firestarter", 0);
        Save.Achievements.Remove(Achievements.FIRESTARTER);
        Play.Console(game, "give Pyrite", "give Flint");
        int tool = Data.ToolTypes.GetIDFromName("Firestarter");
        // Amounts are recorded first, so the cost is checked as a difference: with 200 Pyrite
        // before, 150 must remain.
        int pyrite = Play.Amount("Pyrite"), flint = Play.Amount("Flint"), tools = Snapshot.GetCountOfEquipmentType(tool);

        // This key opens the hub straight on its Upgrades tab.
        game.Run("tap KB_Upgrades");
        Assert.Equal(HubTab.Upgrades, HubWindow.CurrentTab);
        var node = FirestarterNode();
        Play.Click(game, node.GetNode<Control>("BG"));

        Assert.Equal(1, Save.GetUpgradeLevel("Firestarter"));
        Assert.Equal(pyrite - 50, Play.Amount("Pyrite"));
        Assert.Equal(flint - 50, Play.Amount("Flint"));
        Assert.Equal(tools + 1, Snapshot.GetCountOfEquipmentType(tool));
        Assert.Contains(Achievements.FIRESTARTER, Save.Achievements);

        // Bought out: another click changes nothing.
        game.Run("tap LMB");
        // The second click at the same point must leave level, materials and tool count as they
        // were, because level 1 is the highest.
        Assert.Equal(1, Save.GetUpgradeLevel("Firestarter"));
        Assert.Equal(pyrite - 50, Play.Amount("Pyrite"));
        Assert.Equal(tools + 1, Snapshot.GetCountOfEquipmentType(tool));
        Play.CloseWindows(game);
    }

    [Fact]
    public void AnUpgradeThePlayerCannotFullyPayTakesNothing()
    {
        Play.CloseWindows(game);
        Save.SetUpgradeLevel("Firestarter", 0);
        // All Flint is removed and only Pyrite is given, so the player can pay only part of the
        // cost.
        Snapshot.Remove(Play.Id("Flint"), Play.Amount("Flint"));
        Play.Console(game, "give Pyrite");
        int pyrite = Play.Amount("Pyrite");

        game.Run("tap KB_Upgrades");
        Play.Click(game, FirestarterNode().GetNode<Control>("BG"));

        Assert.Equal(0, Save.GetUpgradeLevel("Firestarter"));
        Assert.Equal(pyrite, Play.Amount("Pyrite"));
        // Level 1 is set back so that later tests find the Firestarter owned, as the first test
        // leaves it.
        Save.SetUpgradeLevel("Firestarter", 1);
        Play.CloseWindows(game);
    }

    // Job 35
    [Fact]
    public void AnElementIsRestoredOneAtATimeTenWithShiftAndTheShortfallWithCtrl()
    {
        Play.CloseWindows(game);
        var world = Atomcraft.Game.SaveData_World;
        var gold = new AtomicNumber(79);
        // Gold (atomic number 79) is made unrestored, so its restored amount counts up from zero.
        world.RestoredElements.Remove(79);
        Play.Console(game, "give Gold");
        int held = Play.Amount("Gold"), restoredCount = world.GetRestoredElementCount();

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Progression/Button");
        Assert.Equal(HubTab.Progression, HubWindow.CurrentTab);
        var element = Play.Node<PeriodicTableElement>(Play.Hub + "Progression/BG/Elements/79");
        Assert.Equal(PeriodicTableElementStatus.Discovered, element.Status);
        Play.Place(element, 600, 500);
        Play.Point(game, element);

        // A plain hold spanning "wait 3" restores 3 gold and takes 3 from the inventory.
        game.Run("hold LMB", "wait 3", "release LMB", "wait");
        Assert.Equal(3, world.GetRestoredElementAmount(gold));
        Assert.Equal(held - 3, Play.Amount("Gold"));

        // With Shift held, one short hold adds 10: the amount goes from 3 to 13.
        Key(Godot.Key.Shift, true);
        game.Run("hold LMB", "wait", "release LMB", "wait");
        Key(Godot.Key.Shift, false);
        Assert.Equal(13, world.GetRestoredElementAmount(gold));

        // With Ctrl held, one hold pays the whole shortfall, so the amount equals the element's
        // repair requirement R, and the inventory drops by R in total since the test began.
        Key(Godot.Key.Ctrl, true);
        game.Run("hold LMB", "wait", "release LMB", "wait");
        Key(Godot.Key.Ctrl, false);
        Assert.Equal(Tunables.RepairRequirements[79], world.GetRestoredElementAmount(gold));
        Assert.Equal(held - Tunables.RepairRequirements[79], Play.Amount("Gold"));
        Assert.True(world.IsElementRestored(gold));
        Assert.Equal(PeriodicTableElementStatus.Restored, element.Status);
        Assert.Equal(restoredCount + 1, world.GetRestoredElementCount());

        // A restored element takes no more.
        game.Run("hold LMB", "wait 2", "release LMB", "wait");
        Assert.Equal(held - Tunables.RepairRequirements[79], Play.Amount("Gold"));
        // Gold is unrestored again to leave the world's restored count as it was.
        world.RestoredElements.Remove(79);
        Play.CloseWindows(game);
    }

    /// <summary>
    /// Pushes a key event into Godot's input, so the next click sees the modifier as held; each
    /// press has a matching release, or the modifier would stay down for later tests.
    /// </summary>
    private static void Key(Godot.Key key, bool pressed) => Input.ParseInputEvent(new InputEventKey { Keycode = key, Pressed = pressed });

    [Fact]
    public void TheMilestonesOpenAt33_66And100RestoredElementsAnd100OpensTheEnding()
    {
        Play.CloseWindows(game);
        var world = Atomcraft.Game.SaveData_World;
        // The restored elements and the first milestone flag are copied here and restored in the
        // finally block.
        var saved = new Dictionary<int, int>(world.RestoredElements);
        bool completed = world.Milestone1Completed;
        world.Milestone1Completed = false;
        const string milestones = Play.Hub + "Progression/BG/ProgressionMilestones/ProgressionMilestone";
        try
        {
            // The counts sit just under and exactly on the thresholds 33, 66 and 100.
            foreach (int restored in new[] { 32, 33, 66, 100 })
            {
                world.RestoredElements.Clear();
                // Elements 1 to restored are each filled to their repair requirement, so exactly
                // that many count as restored.
                for (int i = 1; i <= restored; i++) world.RestoredElements[i] = Tunables.RepairRequirements[i];
                game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Progression/Button");
                // A milestone's Off overlay is hidden once its threshold is reached; at 66, for
                // example, milestones 1 and 2 are open and 3 is not.
                Assert.Equal(restored >= 33, Play.Node<Control>(milestones + "1/Off").Visible == false);
                Assert.Equal(restored >= 66, Play.Node<Control>(milestones + "2/Off").Visible == false);
                Assert.Equal(restored >= 100, Play.Node<Control>(milestones + "3/Off").Visible == false);
                Assert.Equal(restored, Play.Node<Godot.Range>(Play.Hub + "Progression/BG/TextureProgressBarRepaired").Value);
                Assert.Equal(restored >= 100, world.CanTriggerEnding());
                // Pressing milestone 1 is tried only at 32, where nothing changes, and at 33,
                // where it completes; the flag set at 33 is not reset in later rounds.
                if (restored <= 33)
                {
                    // Pressing a reached milestone completes it; one not reached stays as it is.
                    game.Run("press " + milestones + "1/Button");
                    Assert.Equal(restored >= 33, world.Milestone1Completed);
                    Assert.Equal(restored >= 33, Play.Node<Control>(milestones + "1/Check").Visible);
                }
                Play.CloseWindows(game);
            }
        }
        finally
        {
            world.Milestone1Completed = completed;
            world.RestoredElements.Clear();
            foreach (var entry in saved) world.RestoredElements[entry.Key] = entry.Value;
            Play.CloseWindows(game);
        }
    }

    // Job 36
    [Fact]
    public void AnElementPickedUpIsDiscoveredAndCountedOnThePeriodicTable()
    {
        Play.CloseWindows(game);
        const int lithium = 3;
        // Lithium is taken out of both discovery sets, so the console give below is a first
        // pickup.
        Snapshot.ElementDiscovery.Remove(lithium);
        Save.ElementDiscovery.Remove(lithium);

        Play.Console(game, "give Lithium");
        Assert.Contains(lithium, Snapshot.ElementDiscovery);
        Assert.Contains(lithium, Save.ElementDiscovery);

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_PeriodicTable/Button");
        // The periodic table's label shows the save's discovery count over 118.
        Assert.Equal($"{Save.ElementDiscovery.Count} / 118", Play.Node<Label>(Play.Hub + "PeriodicTable/LabelCount").Text);
        game.Run("press " + Play.Tabs + "Tab_Progression/Button");
        Assert.Equal(PeriodicTableElementStatus.Discovered, Play.Node<PeriodicTableElement>(Play.Hub + "Progression/BG/Elements/3").Status);
        Play.CloseWindows(game);
    }

    [Fact]
    public void ATrackedMaterialAndAPinnedReactionAreKeptInTheSave()
    {
        Play.CloseWindows(game);
        // These levels unlock the guide and the pin and track buttons used below.
        Save.SetUpgradeLevel("MaterialGuide", 1);
        Save.SetUpgradeLevel("ReactionPin", 1);
        GiveThePinPanelItsSlots();
        short water = Play.Id("Water");
        var pins = Gameplay.PinnedReactions;
        // Calling the setter while water is tracked clears it here, so the button press below
        // tracks water instead of untracking it.
        if (pins.IsTracked(water)) pins.SetTrackedMaterialTypeId(water);

        GuideWindow.OpenToMaterial(water);
        Assert.Equal(HubTab.Guide, HubWindow.CurrentTab);
        // Its small icons have a liquid's shape: a drop, clear at the corner, not a full square.
        var icon = Play.Descendants(Play.Node<Node>(Play.Hub + "Guide/MaterialInfoPanel")).OfType<MaterialIconSmall>().First(i => i.BaseMaterialTypeId == water);
        // A transparent corner pixel next to an opaque pixel in the top row tells the drop shape
        // apart from a full square.
        var drop = icon.GetNode<Sprite2D>("Icon").Texture.GetImage();
        Assert.Equal(0f, drop.GetPixel(0, 0).A);
        Assert.NotEqual(0f, drop.GetPixel(3, 0).A);
        game.Run("press " + Play.Hub + "Guide/MaterialInfoPanel/InfoIcons/TextureButtonTrackMaterial");
        Assert.Contains(water, PinnedReactions.TrackedMaterialTypeIds);

        var reaction = Play.Descendants(Play.Node<Node>(Play.Hub + "Guide/MaterialInfoPanel")).OfType<ReactionTypeUIElement>().First(element => element.IsVisibleInTree() && element.ReactionType != null);
        // The same clearing step as for water, so the pin press adds the reaction.
        if (pins.IsPinned(reaction.ReactionType)) pins.SetPinnedReactionType(reaction.ReactionType);
        Play.Press(game, reaction.GetNode("HBoxContainer/TextureButtonPin"));
        Assert.Contains(reaction.ReactionType, PinnedReactions.PinnedReactionTypes);
        Play.CloseWindows(game);

        // Saving writes the tracked and pinned names into the player's save data and the world
        // header file, which is read back as text.
        FileManager.SaveGame(Simulation.CurrentState);
        Assert.Contains("Water", Save.TrackedMaterialTypeNames);
        Assert.Contains(reaction.ReactionType.Name, Save.PinnedReactionTypeNames);
        var header = File.ReadAllText(Path.Combine(game.UserDir, "Worlds", Atomcraft.Game.SaveData_World.Name, Atomcraft.Game.SaveData_World.Name + ".world"));
        Assert.Contains(reaction.ReactionType.Name, header);

        // The same setters are called again to unpin and untrack, leaving the session as it was.
        pins.SetPinnedReactionType(reaction.ReactionType);
        pins.SetTrackedMaterialTypeId(water);
    }

    /// <summary>The HUD's pin panel holds three pinned reactions and three tracked materials in its scene.</summary>
    private static void GiveThePinPanelItsSlots()
    {
        var box = Play.Node<Node>("CanvasLayer/UI/Gameplay/PinnedReactions/VBoxContainer");
        // Returns at once if the box already has children, so repeated calls add no second set;
        // Init then makes the pin panel pick up the new elements.
        if (box.GetChildCount() > 0) return;
        for (int i = 0; i < 3; i++)
        {
            box.AddChild(Prefabs.ReactionTypeUIElement.Instantiate<ReactionTypeUIElement>());
            box.AddChild(new TrackedMaterialUIElement());
        }
        Gameplay.PinnedReactions.Init();
    }

    // Job 37
    [Fact]
    public void TheGuideFindsAMaterialShowsItAndGoesBackThroughItsHistory()
    {
        Play.CloseWindows(game);
        Save.SetUpgradeLevel("MaterialGuide", 1);
        const string guide = Play.Hub + "Guide/";
        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Guide/Button");
        Assert.Equal(HubTab.Guide, HubWindow.CurrentTab);

        game.Run("type " + guide + "SearchLineEdit water");
        // Only visible rows with a real material id (not -1) count as results, and every one must
        // have "water" in its name.
        var results = Play.Node<Node>(guide + "ScrollContainer/VBoxContainer").GetChildren().OfType<MaterialSearchUIElement>()
            .Where(element => element.Visible && element.MaterialId != -1).ToList();
        Assert.NotEmpty(results);
        Assert.All(results, element => Assert.Contains("water", Materials.TryGetBaseMaterial(element.MaterialId).Name.ToLower()));

        var chosen = results.First(element => element.MaterialId == Play.Id("Water"));
        Play.Press(game, chosen.GetNode("Button"));
        Assert.Equal(Play.Id("Water"), MaterialInfoPanel.CurrentMaterialTypeId);

        // Following a material from a reaction keeps the way back.
        GuideWindow.SwitchToMaterial(Play.Id("Sand"));
        Assert.Equal(Play.Id("Sand"), MaterialInfoPanel.CurrentMaterialTypeId);
        game.Run("press " + guide + "MaterialInfoPanel/ButtonBack");
        Assert.Equal(Play.Id("Water"), MaterialInfoPanel.CurrentMaterialTypeId);
        Assert.Equal("water", Play.Node<LineEdit>(guide + "SearchLineEdit").Text);
        Play.CloseWindows(game);
    }

    [Fact]
    public void TheEncyclopediaOpensFromTheGameAndReturnsToIt()
    {
        Play.CloseWindows(game);
        // The same call opens the encyclopedia page and, pressed again, returns to gameplay.
        Gameplay.Instance.OnPressedDiscovered();
        Assert.Equal(PageId.Encyclopedia, UI.CurrentPageId);
        game.Run("press CanvasLayer/UI/Encyclopedia/ButtonSolids");
        Assert.True(Play.Node<Control>("CanvasLayer/UI/Encyclopedia/Solids").Visible);
        Gameplay.Instance.OnPressedDiscovered();
        Assert.Equal(PageId.Gameplay, UI.CurrentPageId);
    }

    // Job 38
    [Fact]
    public void TheHelpGuidePausesTheWorldAndItsNodesAreBoughtAndTheHelpTabShowsPages()
    {
        Play.CloseWindows(game);
        // The node is made unbought and Charcoal is given; buying it costs one Charcoal, as the
        // assert shows.
        Save.SetUpgradeLevel("Help_ForgeDesign", 0);
        Play.Console(game, "give Charcoal");
        int charcoal = Play.Amount("Charcoal");

        // The help book pauses the server while it is open, and closing it unpauses.
        game.Run("tap ToggleHelpBook");
        Assert.Equal(WindowId.HelpGuideSystem, Gameplay.CurrentWindowId);
        Assert.True(Atomcraft.Game.Server.IsPaused);
        game.Run("press CanvasLayer/UI/Gameplay/HelpGuideSystem/HelpGuideNodes/HelpGuideNode_ForgeDesign/Button");
        Assert.Equal(1, Save.GetUpgradeLevel("Help_ForgeDesign"));
        Assert.Equal(charcoal - 1, Play.Amount("Charcoal"));
        Assert.Contains(Achievements.HELP_SINGLE, Save.Achievements);

        game.Run("tap ToggleHelpBook");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
        Assert.False(Atomcraft.Game.Server.IsPaused);

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Help/Button");
        Assert.Equal(HubTab.Help, HubWindow.CurrentTab);
        // The second topic button is taken and its title must appear on the page panel.
        var topic = Play.Node<Node>(Play.Hub + "Help/HelpSearchPanel/ScrollContainer/VBoxContainer").GetChildren().OfType<HelpTopicButton>().ElementAt(1);
        Play.Press(game, topic.GetNode("Button"));
        Assert.Equal(topic.GetNode<Label>("LabelTitle").Text, Play.Node<Label>(Play.Hub + "Help/HelpPagePanel/LabelTitle").Text);
        Play.CloseWindows(game);
    }

    // Job 39
    [Fact]
    public void AnAchievementIsGrantedOnceShownInItsTabAndUnlockedOnSteam()
    {
        Play.CloseWindows(game);
        Save.SetUpgradeLevel("Hammer", 0);
        Save.Achievements.Remove(Achievements.HAMMER);
        // The achievement is cleared in the save and in the Steam stats, so both can be seen being
        // set again.
        new Steamworks.Data.Achievement(Achievements.HAMMER).Clear();

        // "free" is issued again in the finally block, so the send runs between the two calls even
        // if it throws.
        Play.Console(game, "free");
        try
        {
            ClientMsg_Upgrade.SendMessage("Hammer", Atomcraft.Game.LocalPlayerId, Simulation.CurrentState.Tick);
        }
        finally
        {
            Play.Console(game, "free");
        }
        // Granting again after the upgrade must not add a duplicate: the save holds the id exactly
        // once.
        Achievements.Grant(Achievements.HAMMER);
        Assert.Single(Save.Achievements, id => id == Achievements.HAMMER);
        Assert.Contains(Steamworks.SteamUserStats.Achievements, achievement => achievement.Identifier == Achievements.HAMMER && achievement.State);

        game.Run("tap ToggleHubWindow", "press " + Play.Tabs + "Tab_Achievements/Button");
        var medal = Play.Descendants(Play.Node<Node>(Play.Hub + "Achievements")).OfType<AchievementMedal>().First(m => m.AchievementId == Achievements.HAMMER);
        Assert.True(medal.isOn);
        Play.CloseWindows(game);
    }

    [Fact]
    public void TheFreeHelpBasicsEarnNoHelpAchievementAndAWholeRowOfElementsEarnsItsOwn()
    {
        Play.CloseWindows(game);
        // All help upgrade levels are recorded and restored in finally, since the test sets every
        // one of them.
        var helpLevels = Upgrades.AllHelpUpgradeNames.ToDictionary(name => name, name => Save.GetUpgradeLevel(name));
        try
        {
            // With only the basics node bought, no help achievement is earned; buying one more
            // node, crops, earns it.
            foreach (var name in Upgrades.AllHelpUpgradeNames) Save.SetUpgradeLevel(name, name == Upgrades.HELP_BASICS ? 1 : 0);
            Save.Achievements.Remove(Achievements.HELP_SINGLE);
            Client.EnsureProperAchievements();
            Assert.DoesNotContain(Achievements.HELP_SINGLE, Save.Achievements);
            Save.SetUpgradeLevel(Upgrades.HELP_CROPS, 1);
            Client.EnsureProperAchievements();
            Assert.Contains(Achievements.HELP_SINGLE, Save.Achievements);
        }
        finally
        {
            foreach (var entry in helpLevels) Save.SetUpgradeLevel(entry.Key, entry.Value);
        }

        // Row 1 is hydrogen and helium, as the periodic table shows them discovered.
        Save.Achievements.Remove(Achievements.ROW_1);
        // Without helium the row 1 achievement is withheld; once hydrogen and helium are both
        // discovered, the check grants it.
        Save.ElementDiscovery.Remove(2);
        Client.EnsureProperAchievements();
        Assert.DoesNotContain(Achievements.ROW_1, Save.Achievements);
        Save.ElementDiscovery.Add(1);
        Save.ElementDiscovery.Add(2);
        Client.EnsureProperAchievements();
        Assert.Contains(Achievements.ROW_1, Save.Achievements);
    }

    // Job 41
    [Fact]
    public void TheTutorialStartsAtTheWelcomeWindowAndItsGoalsFollowThePlayer()
    {
        Play.CloseWindows(game);
        var profile = Atomcraft.Game.LocalProfile;
        try
        {
            // What joining with a fresh player does.
            Gameplay.SetCurrentWindowId(WindowId.WelcomeWindow);
            profile.TutorialComplete = false;
            profile.TutorialStep = 0;
            TutorialGoal.SetGoal(Data.TutorialGoals[0].Item2);

            game.Run("press CanvasLayer/UI/Gameplay/WelcomeWindow/ButtonLetsGo");
            Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
            Assert.True(Play.Node<Control>("CanvasLayer/UI/Gameplay/TutorialGoal").Visible);

            // The movement keys finish step 0; the slot keys and the hub key finish step 1.
            game.Run("tap ToggleJetpack", "tap KB_Up", "tap KB_Down", "tap KB_Left", "tap KB_Right", "tap ToggleJetpack");
            Assert.Equal(1, profile.TutorialStep);
            Assert.Equal(TutorialGoalId.MoreControls, TutorialGoal.CurrentGoal.Id);

            game.Run("tap KB_NextToolSlot", "tap KB_PrevToolSlot", "tap KB_NextSlot", "tap KB_PrevSlot", "tap ToggleHubWindow");
            Assert.Equal(2, profile.TutorialStep);
            Assert.Equal(TutorialGoalId.HandTool, TutorialGoal.CurrentGoal.Id);
        }
        finally
        {
            // The tutorial is marked complete again so its goals stay out of later tests.
            profile.TutorialComplete = true;
            Play.CloseWindows(game);
        }
    }
}
