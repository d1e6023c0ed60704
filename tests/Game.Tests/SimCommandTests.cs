using Atomcraft;
using Godot;
using Xunit;
using AGame = Atomcraft.Game;

namespace Game.Tests;

[Collection("Game")]
public class SimCommandTests(GameFixture game)
{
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
            _copy = new SimPlayerSnapshot(_player);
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
