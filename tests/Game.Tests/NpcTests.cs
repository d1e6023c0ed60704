using Atomcraft;
using Godot;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Game.Tests;

/// <summary>NPCs: talking, deals, repairing their ships; artifacts and the detector.</summary>
[Collection("Game")]
public class NpcTests(GameFixture game) : IDisposable
{
    /// <summary>The player's inventory and tools and the avatar's place, put back after each test.</summary>
    private readonly (SimCommandTests.SavedPlayer Player, Vector2 Place) _saved = Start(game);

    /// <summary>
    /// Runs from the field initializer, so once per test; the session must exist before the
    /// avatar's position is read.
    /// </summary>
    private static (SimCommandTests.SavedPlayer, Vector2) Start(GameFixture game)
    {
        game.EnsureSession();
        return (new SimCommandTests.SavedPlayer(), Avatars.LocalAvatar.GlobalPosition);
    }

    /// <summary>
    /// xUnit calls this after each test, so inventory, tools and the avatar's place never leak into
    /// the next test.
    /// </summary>
    public void Dispose()
    {
        _saved.Player.Dispose();
        Avatars.LocalAvatar.GlobalPosition = _saved.Place;
    }

    private const string Window = "CanvasLayer/UI/Gameplay/NpcWindow";

    private static SimPlayerSnapshot Player => Atomcraft.Game.LocalPlayerSnapshot;

    private static int Amount(short materialTypeId) => Player.GetAmountOfMaterial(materialTypeId);

    private static int ToolId(string name) => Data.ToolTypes.GetIDFromName(name);

    /// <summary>A session on the gameplay page with no window open.</summary>
    private void InGameplay()
    {
        game.EnsureSession();
        if (UI.CurrentPageId != PageId.Gameplay) Atomcraft.Game.UI.SetUIPage(PageId.Gameplay);
        Gameplay.SetCurrentWindowId(WindowId.None);
    }

    /// <summary>Gives a material (1000) or a tool with the console's give command.</summary>
    private void Give(string name)
    {
        // Opens the console only when it is shut and shuts it only when it is open, so the console
        // ends closed whatever state it started in.
        if (!Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        game.Run("type CanvasLayer/UI/Console/Panel/LineEdit give " + name);
        if (Atomcraft.Console.IsOpen) game.Run("tap ToggleConsole");
        // Gives the command time to land before a test reads amounts.
        game.Run("wait 2");
    }

    /// <summary>
    /// The console's give command takes names, so a material id goes by its name.
    /// </summary>
    private void Give(short materialTypeId) => Give(materialTypeId.ToMaterial().Name);

    /// <summary>
    /// Stands the avatar beside the NPC (walking there is not what these tests are about) and
    /// opens its window with the interact key, as a player next to it does.
    /// </summary>
    private SaveData_NPCState TalkTo(string npcName)
    {
        InGameplay();
        var npc = NPCs.GetNPC(npcName);
        // Ten units to the side is close enough for the interact key to reach the NPC.
        Avatars.LocalAvatar.GlobalPosition = npc.GlobalPosition + new Vector2(10, 0);
        // The first wait lets the hover register; the last lets the window open.
        game.Run("wait 2", "tap KB_InteractWithBackground", "wait 2");
        Assert.Equal(WindowId.NpcWindow, Gameplay.CurrentWindowId);
        // This is the live state object, so reading it after a deal or repair shows what changed.
        return Atomcraft.Game.SaveData_World.GetNPCState(npcName);
    }

    private void Close() => game.Run($"press {Window}/CloseButton", "wait 1");

    private static bool Disabled(string path) => Atomcraft.Game.Instance.GetNode<BaseButton>(path).Disabled;

    private JObject SavedWorld()
    {
        // Saves first so the file holds the current world; the path needs the session's world to
        // be named Testworld.
        FileManager.SaveGame(Simulation.CurrentState);
        return JObject.Parse(File.ReadAllText(Path.Combine(game.UserDir, "Worlds", "Testworld", "Testworld.world")));
    }

    [Fact]
    public void TalkingToAnNpcWalksItsDialogueTreeAndGoodbyeClosesTheWindow()
    {
        InGameplay();
        Avatars.LocalAvatar.GlobalPosition = NPCs.GetNPC("Slug NPC").GlobalPosition + new Vector2(10, 0);
        // The hover banner shows before any key is pressed.
        Assert.Contains("HoveringNPC/Label", game.Run("wait 2", "screen CanvasLayer/UI/Gameplay/Banner"));
        game.Run("tap KB_InteractWithBackground", "wait 2");
        Assert.Equal(WindowId.NpcWindow, Gameplay.CurrentWindowId);

        // The screen is read only after a long wait, so the greeting and its options are there to
        // check.
        string screen = game.Run("wait 65", $"screen {Window}");
        Assert.Contains("NPCResponse/TextCrawlPortrait: NPC_SLUG_GREETING\n", screen);
        Assert.Contains("Chat/Button1/Label: NPC_SLUG_OPTION_1\n", screen);
        Assert.Contains("Chat/Button4/Label: NPC_DIALOGUE_GOODBYE\n", screen);

        screen = game.Run($"press {Window}/Chat/Button1", $"screen {Window}/Chat");
        Assert.Contains("Button1/Label: NPC_SLUG_1_OPTION_1\n", screen);
        Assert.Contains("Button2/Label: NPC_SLUG_1_OPTION_2\n", screen);
        // This node has two options, so no third button is shown.
        Assert.DoesNotContain("Button3", screen);

        screen = game.Run($"press {Window}/Chat/Button1", $"screen {Window}/Chat");
        Assert.Contains("Button1/Label: NPC_SLUG_1_1_OPTION_1\n", screen);
        screen = game.Run($"press {Window}/Chat/Button1", $"screen {Window}/Chat");
        Assert.Contains("Button4/Label: NPC_DIALOGUE_GOODBYE\n", screen);

        game.Run($"press {Window}/Chat/Button4", "wait 1");
        Assert.Equal(WindowId.None, Gameplay.CurrentWindowId);
        Assert.False(Gameplay.WindowIsOpen);
    }

    [Fact]
    public void EveryNpcOnThePlanetHasADialogueTreeWhoseOptionsLeadToItsOwnNodes()
    {
        game.EnsureSession();
        Assert.NotEmpty(Atomcraft.Game.SaveData_World.NPCStates);
        foreach (var state in Atomcraft.Game.SaveData_World.NPCStates)
        {
            var tree = Data.GetNPCTypeFromName(state.NPCTypeName).DialogueTree;
            Assert.True(tree.Nodes.ContainsKey("Start"), state.NPCTypeName);
            foreach (var (name, node) in tree.Nodes)
            {
                // The chat page has four option buttons.
                Assert.InRange(node.Options.Count, 1, 4);
                foreach (var option in node.Options)
                    Assert.True(option.NextNode == null || tree.Nodes.ContainsKey(option.NextNode), $"{state.NPCTypeName} {name} -> {option.NextNode}");
            }
            // Start must offer an option with no next node, so every talk can end from its first
            // page.
            Assert.Contains(tree.Nodes["Start"].Options, option => option.NextNode == null);
        }
    }

    [Fact]
    public void AMaterialDealTradesMaterialsRaisesTheStarsAndGoesOutOfStockUntilItsCooldownEnds()
    {
        InGameplay();
        // Deal lists are looked up from the NPC type, and the window shows the first entry of
        // each.
        var deal = Data.GetNPCTypeFromName("Slug NPC").Deal2[0];
        Give(deal.InputMaterialCost.MaterialTypeId);
        // Read after the give, so the checks below measure only the trade.
        int paid = Amount(deal.InputMaterialCost.MaterialTypeId), got = Amount(deal.OutputMaterialCost.MaterialTypeId);
        var state = TalkTo("Slug NPC");
        int items = state.ItemsBought, stars = state.StarRating;

        game.Run($"press {Window}/Tabs/Tab_Trade/Button", $"press {Window}/Deals/Deal2/Button", "wait 3");

        Assert.Equal(paid - deal.InputMaterialCost.Amount, Amount(deal.InputMaterialCost.MaterialTypeId));
        Assert.Equal(got + deal.OutputMaterialCost.Amount, Amount(deal.OutputMaterialCost.MaterialTypeId));
        Assert.Equal(items + 1, state.ItemsBought);
        // Stars stop at 5: 3 becomes 4, and 5 stays 5.
        Assert.Equal(Math.Min(stars + 1, 5), state.StarRating);
        // Deal2 in the window is deal state 1, since the deal index counts from zero.
        Assert.True(state.GetNPCDealState(1).TimeUntilDealIsSet > 0);
        Assert.True(Disabled($"{Window}/Deals/Deal2/Button"));

        // The world's clock runs the cooldown down; the trade tab then offers the deal again.
        state.GetNPCDealState(1).TimeUntilDealIsSet = 0.05f;
        // The wait lets the 0.05 left run out. Leaving the trade tab and coming back makes the
        // deal buttons show their new state.
        game.Run("wait 5", $"press {Window}/Tabs/Tab_Chat/Button", $"press {Window}/Tabs/Tab_Trade/Button");
        Assert.False(Disabled($"{Window}/Deals/Deal2/Button"));
        Close();
    }

    [Fact]
    public void ADealThePlayerCannotPayForChangesNothing()
    {
        InGameplay();
        var npcType = Data.GetNPCTypeFromName("Slug NPC");
        var deal = npcType.Deal4[0];
        // With none of the input, the deal cannot be paid.
        Player.RemoveAllOfMaterial(deal.InputMaterialCost.MaterialTypeId);
        var state = TalkTo("Slug NPC");
        int items = state.ItemsBought;
        int output = ToolId(deal.OutputToolTypeName);

        // Pressed in the window, and asked of the host directly as a peer could.
        game.Run($"press {Window}/Tabs/Tab_Trade/Button", $"press {Window}/Deals/Deal4/Button", "wait 3");
        // Deal index 3 is Deal4, counted from zero. The host must refuse a request that skips the
        // disabled button.
        ClientMsg_NpcDeal.SendMessage(3, 0, npcType.NPCActorTypeName, false, Atomcraft.Game.LocalPlayerId, Atomcraft.Game.Tick);
        game.Run("wait 3");

        Assert.Equal(items, state.ItemsBought);
        Assert.False(Player.HasEquipment(output));
        // A refused deal starts no cooldown, so the button stays usable.
        Assert.False(Disabled($"{Window}/Deals/Deal4/Button"));
        Close();
    }

    [Fact]
    public void ToolDealsTakeAndGiveEquipmentAndTheSuperDealIsOutOfStockOnceItsToolIsOwned()
    {
        InGameplay();
        var npcType = Data.GetNPCTypeFromName("Robot NPC");
        var toolDeal = npcType.Deal1[0];
        // The checks below rely on Deal1 taking a tool and giving a material.
        Assert.Equal(NPCDealInputType.Tool, toolDeal.InputType);
        Assert.Equal(NPCDealOutputType.Material, toolDeal.OutputType);
        var super = npcType.SuperDeal;
        // Without its tool the super deal starts in stock.
        Player.RemoveEquipmentType(ToolId(super.OutputToolTypeName));
        foreach (var cost in super.InputMaterialCosts) Give(cost.MaterialTypeId);
        if (!Player.HasEquipment(ToolId(toolDeal.InputToolTypeName))) Give(toolDeal.InputToolTypeName);
        // Kept in the order of InputMaterialCosts, so index i below matches cost i.
        var costsBefore = super.InputMaterialCosts.Select(cost => Amount(cost.MaterialTypeId)).ToList();
        int outputBefore = Amount(toolDeal.OutputMaterialCost.MaterialTypeId);
        TalkTo("Robot NPC");

        game.Run($"press {Window}/Tabs/Tab_Trade/Button", $"press {Window}/Deals/Deal1/Button", "wait 3");
        Assert.False(Player.HasEquipment(ToolId(toolDeal.InputToolTypeName)));
        Assert.Equal(outputBefore + toolDeal.OutputMaterialCost.Amount, Amount(toolDeal.OutputMaterialCost.MaterialTypeId));

        Assert.False(Disabled($"{Window}/Deals/SuperDeal/Button"));
        game.Run($"press {Window}/Deals/SuperDeal/Button", "wait 3");
        Assert.True(Player.HasEquipment(ToolId(super.OutputToolTypeName)));
        for (int i = 0; i < super.InputMaterialCosts.Count; i++)
            Assert.Equal(costsBefore[i] - super.InputMaterialCosts[i].Amount, Amount(super.InputMaterialCosts[i].MaterialTypeId));
        Assert.True(Disabled($"{Window}/Deals/SuperDeal/Button"));
        Close();
    }

    [Fact]
    public void GivingAnNpcItsShipsRepairCostRepairsTheShipInTheSave()
    {
        InGameplay();
        var npcType = Data.GetNPCTypeFromName("Fire NPC");
        var cost = Data.NPCSpaceshipTypes.Get(npcType.NPCSpaceshipTypeName).RepairCost;
        // The ship is forced broken, whatever earlier runs left in the world.
        Atomcraft.Game.SaveData_World.GetNPCState("Fire NPC").IsShipRepaired = false;
        // Each give adds 1000, which has to cover that material's share of the repair.
        foreach (var id in cost.Keys) Give(id);
        var before = cost.ToDictionary(c => c.Key, c => Amount(c.Key));
        var state = TalkTo("Fire NPC");
        int stars = state.StarRating;

        string screen = game.Run($"press {Window}/Tabs/Tab_Spaceship/Button", $"screen {Window}/Spaceship");
        Assert.Contains("BrokenPanel/ButtonGive", screen);
        game.Run($"press {Window}/Spaceship/BrokenPanel/ButtonGive", "wait 3");

        Assert.True(state.IsShipRepaired);
        // A repair adds 3 stars, up to 5: 1 becomes 4, and 3 becomes 5.
        Assert.Equal(Math.Min(stars + 3, 5), state.StarRating);
        foreach (var (id, amount) in cost) Assert.Equal(before[id] - amount, Amount(id));
        screen = game.Run($"screen {Window}/Spaceship");
        Assert.Contains("FixedPanel/LabelShipRepaired: NPC_SPACESHIP_LABEL_SHIP_REPAIRED", screen);
        Assert.DoesNotContain("BrokenPanel", screen);
        Close();
        // A repaired ship is not paid for again.
        ClientMsg_RepairNPCShip.SendMessage("Fire NPC", Atomcraft.Game.LocalPlayerId, Simulation.CurrentState.Tick);
        game.Run("wait 3");
        foreach (var (id, amount) in cost) Assert.Equal(before[id] - amount, Amount(id));

        // The save keeps NPC states as an array of objects, found by type name.
        var saved = SavedWorld()["NPCStates"]!.First(npc => (string)npc["NPCTypeName"]! == "Fire NPC");
        Assert.True((bool)saved["IsShipRepaired"]!);
    }

    [Fact]
    public void AShipRepairNeedsTheWholeCost()
    {
        InGameplay();
        var npcType = Data.GetNPCTypeFromName("Snowman NPC");
        var cost = Data.NPCSpaceshipTypes.Get(npcType.NPCSpaceshipTypeName).RepairCost;
        var state = Atomcraft.Game.SaveData_World.GetNPCState("Snowman NPC");
        state.IsShipRepaired = false;
        // The player is left with 1000 of the first cost material and none of the rest. When the
        // cost holds more than one material, that is only part of the cost.
        foreach (var id in cost.Keys) Player.RemoveAllOfMaterial(id);
        Give(cost.Keys.First());
        TalkTo("Snowman NPC");

        game.Run($"press {Window}/Tabs/Tab_Spaceship/Button");
        Assert.True(Disabled($"{Window}/Spaceship/BrokenPanel/ButtonGive"));
        // Asked of the host directly, past the disabled button.
        ClientMsg_RepairNPCShip.SendMessage("Snowman NPC", Atomcraft.Game.LocalPlayerId, Simulation.CurrentState.Tick);
        game.Run("wait 3");
        Assert.False(state.IsShipRepaired);
        // Nothing is taken, so the full 1000 given is still there.
        Assert.Equal(1000, Amount(cost.Keys.First()));
        Close();

    }

    [Fact]
    public void TheArtifactDetectorPulsesAtTheAvatarThenPingsTheNearestNpc()
    {
        InGameplay();
        if (!Player.HasEquipment(ToolId("Artifact Detector"))) Give("Artifact Detector");
        // At most eight steps back through the tool slots, so the loop ends even if the detector
        // is never reached.
        for (int i = 0; i < 8 && ToolbarHUD.CurrentToolType.Name != "Artifact Detector"; i++) game.Run("tap KB_PrevToolSlot");
        Assert.Equal("Artifact Detector", ToolbarHUD.CurrentToolType.Name);
        // Beside the slug, whose ping is yellow.
        Avatars.LocalAvatar.GlobalPosition = NPCs.GetNPC("Slug NPC").GlobalPosition + new Vector2(200, 0);
        var ping = Colors.Yellow;
        // Particles already on the grid are counted first, so only new ones are measured.
        int pings = GridFX.GridParticles.Count(p => p.Color == ping);

        int pulses = GridFX.GridParticles.Count(p => p.Color == Colors.Green);

        game.Run("tap LMB");
        // The pulse appears at once, with at least 256 green particles, while the ping has not yet
        // fully arrived.
        Assert.True(GridFX.GridParticles.Count(p => p.Color == Colors.Green) >= pulses + 256);
        Assert.True(GridFX.GridParticles.Count(p => p.Color == ping) < pings + 256);
        // The ping follows later.
        game.Run("wait 62");
        Assert.True(GridFX.GridParticles.Count(p => p.Color == ping) >= pings + 256);
    }

    [Fact]
    public void InteractingBesideAnArtifactPicksItUpForGood()
    {
        InGameplay();
        var artifact = Atomcraft.Game.World.Entities.GetNearestArtifact(Avatars.LocalAvatar.GlobalPosition);
        Assert.NotNull(artifact);
        var type = artifact.Type;
        // Without the artifact's tool, picking the artifact up can be seen.
        Player.RemoveEquipmentType(type.ToolTypeId);

        // Out of reach (beyond 150 units) the key does nothing, even right after touching it.
        Avatars.LocalAvatar.GlobalPosition = artifact.GlobalPosition - new Vector2(20, 20);
        // This is the touch that must not count later.
        game.Run("wait 2");
        // 400 units away is beyond reach.
        Avatars.LocalAvatar.GlobalPosition = artifact.GlobalPosition - new Vector2(400, 0);
        game.Run("tap KB_InteractWithBackground", "wait 2");
        // The node has not been freed, so the artifact is still in the world.
        Assert.True(GodotObject.IsInstanceValid(artifact));
        Assert.False(Player.HasEquipment(type.ToolTypeId));

        // At (20, 20) the avatar is about 28 units away, well within reach.
        Avatars.LocalAvatar.GlobalPosition = artifact.GlobalPosition - new Vector2(20, 20);
        Assert.Contains("PickUpArtifact/Label: BANNER_PICK_UP_ARTIFACT", game.Run("wait 2", "screen CanvasLayer/UI/Gameplay/Banner"));
        game.Run("tap KB_InteractWithBackground", "wait 2");

        Assert.True(Player.HasEquipment(type.ToolTypeId));
        Assert.False(GodotObject.IsInstanceValid(artifact));
        // The artifact's entry stays in the world data with a null location.
        Assert.Null(Atomcraft.Game.SaveData_World.ArtifactLocations[type.Name]);
        // The saved file also keeps the artifact's key, with a null value.
        Assert.Equal(JTokenType.Null, SavedWorld()["ArtifactLocations"]![type.Name]!.Type);
    }
}
