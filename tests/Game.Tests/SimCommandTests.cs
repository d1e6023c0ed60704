using Atomcraft;
using Godot;
using Newtonsoft.Json;
using Xunit;
using AGame = Atomcraft.Game;

namespace Game.Tests;

/// <summary>
/// Simulation.ApplySimInput hands each player act (a SimInput) to the worker for its command. Each
/// case sets up a patch of open air beside the player in the running world, applies one input as
/// the editor tools do (Simulation.ApplySimInputImmediate) and checks the worker's effect on the
/// field, the player's inventory or the save. The patch, the player and the world are put back
/// afterwards.
/// </summary>
[Collection("Game")]
public class SimCommandTests(GameFixture game)
{
    private const string SAND = "Sand";
    private const string BITS_OF_SWITCH = "Bits of Switch";
    private const string NPC = "Slug NPC";

    /// <summary>
    /// Input is built only after Arrange has run, so p.Slot finds the slot that Arrange filled.
    /// </summary>
    private sealed record Case(Action<Patch> Arrange, Func<Patch, SimInput> Input, Action<Patch> Check);

    private static readonly Dictionary<string, Case> Cases = new()
    {
        ["GetMultiple: the hand picks up the pixels around the target"] = new(
            p => p.Fill(-1, -1, 1, 1, SAND),
            p => p.Input(SimCommand.GetMultiple, bulkSize: 1),
            p =>
            {
                Assert.Equal(Materials.EMPTY, p.Get(0, 0));
                Assert.True(p.Amount(SAND) >= 5);
                // With bulkSize 1 the hand reaches the 3 by 3 square, 9 pixels. Each one is either
                // in the hand or still in the field, so none is lost or doubled.
                Assert.Equal(9, p.Amount(SAND) + p.Count(-1, -1, 1, 1, SAND));
            }),
        ["PutMultiple: the hand puts down a pixel from its slot"] = new(
            p => p.Give(SAND, 5),
            p => p.Input(SimCommand.PutMultiple, slot: p.Slot(SAND), precision: true),
            p =>
            {
                Assert.Equal(SAND, p.Get(0, 0).ToMaterialName());
                // 5 were given and one was put down, leaving 4.
                Assert.Equal(4, p.Amount(SAND));
            }),
        ["Mine: the drill breaks a pixel and picks up what it leaves"] = new(
            p => p.Set(0, 0, "Granite"),
            p => p.Input(SimCommand.Mine),
            p =>
            {
                Assert.Equal(Materials.EMPTY, p.Get(0, 0));
                // Granite may leave either gravel or flint. Exactly one pixel of the two must come
                // in.
                Assert.Equal(1, p.Amount("Granite Gravel") + p.Amount("Flint"));
            }),
        ["Build: the hammer builds what the slot's material builds into"] = new(
            p => p.Give(BITS_OF_SWITCH, 3),
            p => p.Input(SimCommand.Build, slot: p.Slot(BITS_OF_SWITCH), material: BITS_OF_SWITCH),
            p =>
            {
                Assert.Equal("Switch Off", p.Get(0, 0).ToMaterialName());
                // 3 were given and one was built, leaving 2.
                Assert.Equal(2, p.Amount(BITS_OF_SWITCH));
            }),
        ["Crowbar: a built pixel breaks back into its bits, which are picked up"] = new(
            p => p.Set(0, 0, "Switch Off"),
            p => p.Input(SimCommand.Crowbar),
            p =>
            {
                Assert.Equal(Materials.EMPTY, p.Get(0, 0));
                // Breaking the switch gives back exactly one bit.
                Assert.Equal(1, p.Amount(BITS_OF_SWITCH));
            }),
        ["Interact: a switch is flipped"] = new(
            p => p.Set(0, 0, "Switch Off"),
            p => p.Input(SimCommand.Interact),
            p => Assert.Equal("Switch On", p.Get(0, 0).ToMaterialName())),
        ["Firestarter: what can burn at the target is lit"] = new(
            p => p.Set(0, 0, "Wood"),
            p => p.Input(SimCommand.Firestarter),
            p => Assert.True(Utils.IsOnFire(p.Get(0, 0)))),
        ["Explode: the pixels around the target are broken and heated"] = new(
            p => p.Fill(-3, -3, 3, 3, "Granite"),
            p => p.Input(SimCommand.Explode, bulkSize: 2),
            p =>
            {
                // bulkSize 2 on 7 by 7 granite breaks the whole inner 3 by 3. The corner 3 tiles
                // out on both axes keeps its granite and stays over 1000 cooler than the centre.
                Assert.Equal(0, p.Count(-1, -1, 1, 1, "Granite"));
                Assert.Equal(1, p.Count(-3, -3, -3, -3, "Granite"));
                Assert.True(p.Heat(0, 0) > p.Heat(-3, -3) + 1000);
            }),
        ["Add: a pixel is put at the target"] = new(
            p => { },
            p => p.Input(SimCommand.Add, material: SAND),
            p => Assert.Equal(SAND, p.Get(0, 0).ToMaterialName())),
        ["Spend: the amount is taken from the slot"] = new(
            p => p.Give(SAND, 10),
            p => p.Input(SimCommand.Spend, slot: p.Slot(SAND), material: SAND, bulkSize: 4),
            p => Assert.Equal(6, p.Amount(SAND))),
        ["Laser: a beam is fired, paid for from the charge by strength and width"] = new(
            p => p.Charge(100),
            p => p.Input(SimCommand.Laser, target: (10, 0), bulkSize: 5, rotations: 2),
            p =>
            {
                // The charge is read only after the laser events have run. It drops from 100 to
                // 90, a cost of 10 for strength 5 (bulkSize) and width 2 (rotations).
                Simulation.DoLaserEvents();
                Assert.Equal(90, Simulation.ElectricityCurrentCharge);
            }),
        ["FreezeRay: a ray is fired, paid for from the charge by strength"] = new(
            p => p.Charge(100),
            p => p.Input(SimCommand.FreezeRay, target: (10, 0), bulkSize: 3),
            p =>
            {
                // 100 to 97 is a cost of 3 for strength 3.
                Simulation.DoFreezeRayEvents();
                Assert.Equal(97, Simulation.ElectricityCurrentCharge);
            }),
        ["ParticleAccelerator: a beam is fired for a fixed charge"] = new(
            p => p.Charge(100),
            p => p.Input(SimCommand.ParticleAccelerator, target: (10, 0)),
            p =>
            {
                // 100 to 84 is a fixed cost of 16, set by no bulkSize.
                Simulation.DoAcceleratorEvents();
                Assert.Equal(84, Simulation.ElectricityCurrentCharge);
            }),
        ["Electrolyzer: the target is under electrolysis"] = new(
            p => p.Charge(100),
            p => p.Input(SimCommand.Electrolyzer, target: (3, 0)),
            p =>
            {
                // Electrolysis is registered 3 tiles right of the centre before any events run.
                // Running them spends 0.5 of the 100.
                Assert.True(Simulation.IsElectrolysisAtPosition(p.X + 3, p.Y));
                Simulation.DoElectrolysisEvents();
                Assert.Equal(99.5f, Simulation.ElectricityCurrentCharge);
            }),
        ["EditorPaintbrush: the brush paints at the target"] = new(
            p => { },
            p => p.Input(SimCommand.EditorPaintbrush, material: SAND, slot: (int)EditorToolBrushType.OnePixel, bulkSize: 1),
            p =>
            {
                // The brush type travels in the slot field. With OnePixel only the target is
                // painted and its neighbour stays empty.
                Assert.Equal(SAND, p.Get(0, 0).ToMaterialName());
                Assert.Equal(Materials.EMPTY, p.Get(1, 0));
            }),
        ["Craft: the inputs of the stack are spent and the stack is added"] = new(
            p =>
            {
                p.Give("Copper", 5);
                p.Give("Zinc", 4);
            },
            p => p.Input(SimCommand.Craft, material: BITS_OF_SWITCH, bulkSize: 4, slot: -1),
            p =>
            {
                // Crafting 4 bits from 5 copper and 4 zinc leaves 1 copper and no zinc.
                Assert.Equal(1, p.Amount("Copper"));
                Assert.Equal(0, p.Amount("Zinc"));
                Assert.Equal(4, p.Amount(BITS_OF_SWITCH));
            }),
        ["Recipe: the recipe's costs are spent for its item"] = new(
            p => p.GiveAll(Recipes.GetRecipe(Recipes.TRAIL_MIX).Costs),
            p => p.Input(SimCommand.Recipe, name: Recipes.TRAIL_MIX),
            p =>
            {
                var recipe = Recipes.GetRecipe(Recipes.TRAIL_MIX);
                // The costs were given exactly, so nothing may be left of any of them.
                Assert.All(recipe.Costs.Keys, id => Assert.Equal(0, p.Player.GetAmountOfMaterial(id)));
                Assert.Equal(1, p.Player.GetCountOfEquipmentType(recipe.EquipmentTypeId));
            }),
        ["ConsoleCommand_GiveMaterial: a thousand of the material is given"] = new(
            p => { },
            p => p.Input(SimCommand.ConsoleCommand_GiveMaterial, material: SAND, slot: -1),
            p => Assert.Equal(1000, p.Amount(SAND))),
        ["ConsoleCommand_GiveTool: the tool is given"] = new(
            p => { },
            p => p.Input(SimCommand.ConsoleCommand_GiveTool, materialId: (short)Data.ToolTypes.GetIDFromName("Crowbar")),
            p => Assert.Equal(1, p.Player.GetCountOfEquipmentType(Data.ToolTypes.GetIDFromName("Crowbar")))),
        ["Upgrade: the next level is bought and the client told"] = new(
            p => p.GiveAll(Upgrades.GetUpgrade(Upgrades.COMPASS).UpgradeCosts[0].Costs),
            p => p.Input(SimCommand.Upgrade, name: Upgrades.COMPASS),
            p =>
            {
                // Paying level 0's costs buys level 1.
                Assert.Equal(1, AGame.LocalPlayerSaveData.GetUpgradeLevel(Upgrades.COMPASS));
                Assert.All(Upgrades.GetUpgrade(Upgrades.COMPASS).UpgradeCosts[0].Costs.Keys, id => Assert.Equal(0, p.Player.GetAmountOfMaterial(id)));
            }),
        ["NpcDeal: the deal's input is traded for its output"] = new(
            p =>
            {
                p.TalkTo(NPC);
                p.GiveDealInput(Data.GetNPCTypeFromName(NPC).GetNPCDealSettings(0, 0));
            },
            p => p.Input(SimCommand.NpcDeal, name: NPC, at: (0, 0)),
            p =>
            {
                // at (0, 0) sets the input's X and Y to the same pair passed to GetNPCDealSettings
                // here. The deal's input and output may each be a material or a tool, so each side
                // is checked by its type.
                var deal = Data.GetNPCTypeFromName(NPC).GetNPCDealSettings(0, 0);
                if (deal.InputType == NPCDealInputType.Material) Assert.Equal(0, p.Player.GetAmountOfMaterial(deal.InputMaterialCost.MaterialTypeId));
                else Assert.Equal(0, p.Player.GetCountOfEquipmentType(Data.ToolTypes.GetIDFromName(deal.InputToolTypeName)));
                if (deal.OutputType == NPCDealOutputType.Material) Assert.Equal(deal.OutputMaterialCost.Amount, p.Player.GetAmountOfMaterial(deal.OutputMaterialCost.MaterialTypeId));
                else Assert.Equal(1, p.Player.GetCountOfEquipmentType(Data.ToolTypes.GetIDFromName(deal.OutputToolTypeName)));
                Assert.Equal(1, AGame.SaveData_World.GetNPCState(NPC).ItemsBought);
            }),
        ["WearHat: the player's avatar puts the hat on"] = new(
            p => { },
            p => p.Input(SimCommand.WearHat, name: "Crown"),
            p => Assert.Same(Data.HatTypes.Get("Crown").SpriteFrames, p.ShownHat()?.SpriteFrames)),
        ["a command by a player who is not in the game does nothing"] = new(
            p => p.Set(0, 0, SAND),
            p => p.Input(SimCommand.GetMultiple, player: 42),
            p =>
            {
                // Neither the field pixel nor the inventory may change. Only the error text shows
                // the input was refused.
                Assert.Contains("player snapshot not found for player ID 42", p.Errors);
                Assert.Equal(SAND, p.Get(0, 0).ToMaterialName());
                Assert.Equal(0, p.Amount(SAND));
            }),
        ["an unknown command reaches no worker"] = new(
            p => p.Set(0, 0, SAND),
            p => p.Input((SimCommand)999, material: SAND),
            p =>
            {
                // The unknown command is reported on Console.Error, and the field and inventory
                // are left as they were.
                Assert.Contains("unhandled command 999", p.Errors);
                Assert.Equal(SAND, p.Get(0, 0).ToMaterialName());
                Assert.Equal(0, p.Amount(SAND));
            }),
    };

    /// <summary>
    /// Each key becomes one theory case, shown under its readable name.
    /// </summary>
    public static TheoryData<string> CaseNames() => new(Cases.Keys);

    [Theory]
    [MemberData(nameof(CaseNames))]
    public void EachCommandReachesItsWorker(string name)
    {
        // The session must run before the Patch is built, because its initialisers read the field,
        // the local player and the avatar.
        game.EnsureSession();
        var @case = Cases[name];
        // using puts the patch back even when Arrange, the input or Check throws.
        using var patch = new Patch();
        @case.Arrange(patch);
        var input = @case.Input(patch);
        // Only the apply call runs with Console.Error redirected, so Errors holds just what the
        // command wrote.
        patch.Errors = CaptureErrors(() => Simulation.ApplySimInputImmediate(input));
        @case.Check(patch);
    }

    internal static string CaptureErrors(Action action)
    {
        var previous = System.Console.Error;
        var errors = new StringWriter();
        System.Console.SetError(errors);
        // The previous writer is restored in finally, so a throwing action still leaves
        // Console.Error as it was. The exception then passes on and no text is returned.
        try
        {
            action();
        }
        finally
        {
            System.Console.SetError(previous);
        }
        return errors.ToString();
    }

    /// <summary>
    /// A square of open air (half cells each way) centred 60 tiles right of and 50 above the local
    /// player, who starts with an empty inventory. The square, the player's things and levels, the
    /// NPC state, the charge and the hat are put back on dispose.
    /// </summary>
    internal sealed class Patch : IDisposable
    {
        private readonly int _half;
        private readonly SimField _field = Simulation.CurrentState.Field;
        private readonly short[] _materials;
        private readonly short[] _heat;
        /// <summary>
        /// Built by the field initialiser, so it copies the inventory, tools and upgrade levels
        /// before the constructor body clears the slots. Dispose can then give back what the player
        /// had before the patch.
        /// </summary>
        private readonly SavedPlayer _saved = new();
        private readonly int _npcIndex;
        private readonly string _npcState;
        private readonly float _charge = Simulation.ElectricityCurrentCharge;

        public int X { get; }
        public int Y { get; }
        public string Errors { get; set; } = "";
        public SimPlayerSnapshot Player { get; } = AGame.LocalPlayerSnapshot;

        public Patch(int half = 12)
        {
            _half = half;
            var avatar = Avatars.LocalAvatar.TilePos;
            // Smaller Y is higher in Godot's 2D axes, so the centre is 60 tiles right of the
            // avatar and 50 tiles above it.
            X = avatar.X + 60;
            Y = avatar.Y - 50;
            // With the default half of 12 the square is 25 by 25, which is 625 cells.
            _materials = new short[(2 * _half + 1) * (2 * _half + 1)];
            _heat = new short[_materials.Length];
            int i = 0;
            // The index i pairs each cell with its saved material and heat, so Dispose must walk
            // the square in this same order: rows by dy, then cells by dx.
            for (int dy = -_half; dy <= _half; dy++)
                for (int dx = -_half; dx <= _half; dx++, i++)
                {
                    _materials[i] = _field.Get(X + dx, Y + dy);
                    _heat[i] = _field.GetHeatmap(X + dx, Y + dy);
                    _field.Set(X + dx, Y + dy, Materials.EMPTY);
                }
            foreach (var slot in Player.InventorySlots) slot.Clear();
            // The world must hold a state for NPC. With none, FindIndex gives -1 and the indexing
            // below throws.
            _npcIndex = AGame.SaveData_World.NPCStates.FindIndex(s => s.NPCTypeName == NPC);
            // A JSON round trip keeps a copy that the test cannot reach through the live state
            // object. Dispose puts a freshly read copy back at the same index.
            _npcState = JsonConvert.SerializeObject(AGame.SaveData_World.NPCStates[_npcIndex]);
        }

        public void Dispose()
        {
            int i = 0;
            for (int dy = -_half; dy <= _half; dy++)
                for (int dx = -_half; dx <= _half; dx++, i++)
                {
                    _field.Set(X + dx, Y + dy, _materials[i]);
                    _field.SetHeatmap(X + dx, Y + dy, _heat[i]);
                }
            _saved.Dispose();
            AGame.SaveData_World.NPCStates[_npcIndex] = JsonConvert.DeserializeObject<SaveData_NPCState>(_npcState);
            Simulation.SetElectricityCurrentCharge(_charge);
            // Takes off any hat, so a WearHat case leaves none behind.
            Avatars.LocalAvatar.SetHeadgear(null);
        }

        /// <summary>
        /// target is an offset from the patch centre, but at replaces the input's X and Y outright
        /// rather than offsetting them. An explicit materialId wins over material, and with neither
        /// the id is EMPTY.
        /// </summary>
        public SimInput Input(SimCommand command, (int, int)? target = null, string material = null, short? materialId = null, int slot = -1, int bulkSize = 0,
            int rotations = 0, bool precision = false, string name = null, int player = 0, (int, int)? at = null) => new()
        {
            Command = command,
            X = at?.Item1 ?? X,
            Y = at?.Item2 ?? Y,
            Target_X = X + (target?.Item1 ?? 0),
            Target_Y = Y + (target?.Item2 ?? 0),
            MaterialTypeId = materialId ?? (material != null ? material.ToMaterialTypeId() : Materials.EMPTY),
            InventorySlotId = slot,
            BulkSize = bulkSize,
            Rotations = rotations,
            Precision = precision,
            Name = name,
            PlayerID = player,
            Tick = Simulation.CurrentState.Tick,
        };

        public short Get(int dx, int dy) => _field.Get(X + dx, Y + dy);

        public short Heat(int dx, int dy) => _field.GetHeatmap(X + dx, Y + dy);

        /// <summary>What talking to an NPC sets up: the NPC window shows that NPC.</summary>
        public void TalkTo(string npc) => NPCWindow.ApplySettings(AGame.SaveData_World.GetNPCState(npc));

        /// <summary>
        /// A null material sets the cell to EMPTY.
        /// </summary>
        public void Set(int dx, int dy, string material) => _field.Set(X + dx, Y + dy, material?.ToMaterialTypeId() ?? Materials.EMPTY);

        /// <summary>
        /// Bounds are inclusive offsets from the centre, so Fill(-1, -1, 1, 1) covers 9 cells.
        /// </summary>
        public void Fill(int x0, int y0, int x1, int y1, string material)
        {
            for (int dx = x0; dx <= x1; dx++)
                for (int dy = y0; dy <= y1; dy++)
                    Set(dx, dy, material);
        }

        /// <summary>
        /// Bounds are inclusive like Fill, so Count(-3, -3, -3, -3) checks a single cell.
        /// </summary>
        public int Count(int x0, int y0, int x1, int y1, string material)
        {
            int count = 0;
            for (int dx = x0; dx <= x1; dx++)
                for (int dy = y0; dy <= y1; dy++)
                    if (Get(dx, dy) == material.ToMaterialTypeId()) count++;
            return count;
        }

        public void Give(string material, int amount) => Player.AddMaterialPrioritizingExistingStacks(material.ToMaterialTypeId(), amount);

        public void GiveAll(Dictionary<short, int> costs)
        {
            foreach (var cost in costs) Player.AddMaterialPrioritizingExistingStacks(cost.Key, cost.Value);
        }

        public void GiveDealInput(NPCDealSettings deal)
        {
            if (deal.InputType == NPCDealInputType.Material) Player.AddMaterialPrioritizingExistingStacks(deal.InputMaterialCost.MaterialTypeId, deal.InputMaterialCost.Amount);
            else Player.GiveEquipment(Data.ToolTypes.GetIDFromName(deal.InputToolTypeName));
        }

        public int Amount(string material) => Player.GetAmountOfMaterial(material.ToMaterialTypeId());

        public int Slot(string material) => Player.GetSlotIndexContainingMaterial(material.ToMaterialTypeId());

        public void Charge(float charge)
        {
            // SavedPlayer restores the whole UpgradeLevels dictionary, so this level is put back
            // when the patch is disposed.
            AGame.LocalPlayerSaveData.UpgradeLevels["ElectricCapacity"] = 1;
            Simulation.SetElectricityCurrentCharge(charge);
        }

        /// <summary>The hat sprite the avatar shows, on whichever head its character has.</summary>
        public AnimatedSprite2D ShownHat()
        {
            var nodes = new Stack<Node>(new Node[] { Avatars.LocalAvatar });
            while (nodes.Count > 0)
            {
                var node = nodes.Pop();
                // Only a visible AnimatedSprite2D named Hat whose parent is an AvatarHead counts.
                // The first one met in this depth-first walk is returned, or null when there is
                // none.
                if (node is AnimatedSprite2D sprite && node.Name == "Hat" && node.GetParent() is AvatarHead && sprite.IsVisibleInTree()) return sprite;
                foreach (var child in node.GetChildren()) nodes.Push(child);
            }
            return null;
        }
    }

    /// <summary>
    /// Keeps the local player's inventory, tools and upgrade levels, and puts them back on dispose,
    /// for a test that changes them in the shared session.
    /// </summary>
    internal sealed class SavedPlayer : IDisposable
    {
        private readonly SimPlayerSnapshot _player = AGame.LocalPlayerSnapshot;
        private readonly SimPlayerSnapshot _copy;
        private readonly Dictionary<string, int> _levels;

        public SavedPlayer()
        {
            // Taken when the object is built, so Dispose can set these slot collections and the
            // element discovery back on the live player.
            _copy = new SimPlayerSnapshot(_player);
            // A copy, so later changes to the live levels do not reach it.
            _levels = new Dictionary<string, int>(AGame.LocalPlayerSaveData.UpgradeLevels);
        }

        public void Dispose()
        {
            _player.InventorySlots = _copy.InventorySlots;
            _player.ToolSlots = _copy.ToolSlots;
            _player.GearSlots = _copy.GearSlots;
            _player.EquipmentSlots = _copy.EquipmentSlots;
            _player.ElementDiscovery = _copy.ElementDiscovery;
            AGame.LocalPlayerSaveData.UpgradeLevels = _levels;
        }
    }
}
