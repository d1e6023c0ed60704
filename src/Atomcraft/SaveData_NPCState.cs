/*
 * Saved state of one NPC, holding its type name, tile, deal states, and sales and rating counters.
 * SpawnNPCFromState rebuilds the NPC and its spaceship from this state when a save loads, and deal
 * access is forwarded to the nested SaveData_NPCDeals.
 */
using Godot;
using Newtonsoft.Json;

namespace Atomcraft
{
    public class SaveData_NPCState
    {
        public string NPCTypeName;
        public Vector2I TilePosition;
        public SaveData_NPCDeals NPCDeals = new();
        public int ItemsBought;
        public float LastTimeTheyWereSoldAnItem;
        public bool IsShipRepaired;
        public int StarRating;
        public const int COOLDOWN_DURATION_ON_BUYING_ITEMS_FROM_PLAYER = 300;

        public NPCDealState GetNPCDealState(int categoryIndex)
        {
            return NPCDeals.GetNPCDealState(categoryIndex);
        }

        public void SetNPCDealState(int categoryIndex, NPCDealState dealState)
        {
            NPCDeals.SetNPCDealState(categoryIndex, dealState);
        }

        public void IncreaseStarRating(int amount)
        {
            StarRating += amount;

            // Only the upper bound is clamped: a rating of 4 plus 3 becomes 5. Achievements are
            // rechecked after every call, even when the rating is capped.
            if (StarRating > 5)
                StarRating = 5;

            Client.TriggerNPCAchievements();
        }

        // Used when loading a save
        public NPC SpawnNPCFromState()
        {
            var npcType = Data.GetNPCTypeFromName(NPCTypeName);

            // An unknown type name returns null before any spaceship or NPC is created.
            if (npcType == null) {
                GD.PrintErr($"SaveData_NPCState.SpawnNPCFromState: Could not find NPCType for NPCTypeName '{NPCTypeName}'");
                return null;
            }

            var spaceshipType = Data.NPCSpaceshipTypes.Get(npcType.NPCSpaceshipTypeName);
            // The spaceship is placed on the saved tile, initialised, given its repaired flag and
            // registered under the type's character index. Only after that is the NPC spawned on
            // the same tile and linked to it.
            var spaceship = Prefabs.NPCSpaceship.Instantiate<NPCSpaceship>();
            spaceship.GlobalPosition = Utils.TileposToGlobal(TilePosition);

            spaceship.Init(spaceshipType);
            spaceship.SetIsRepaired(IsShipRepaired);
            Game.World.Spaceships.AddSpaceship(npcType.CharacterTypeIndex, spaceship);

            var npc = SpawnManager.DirectSpawnNPC(npcType.NPCActorTypeName, TilePosition, npcType.AvatarSettings);

            // The spaceship is already registered by this point, so a failed NPC spawn returns
            // null but leaves the ship in the world.
            if (npc != null) {
                npc.AssignNPCData(npcType, spaceship);
                return npc;
            }
            else {
                GD.PrintErr($"SaveData_NPCState.SpawnNPCFromState: Failed to spawn NPC of type '{NPCTypeName}'");
                return null;
            }
        }
    }
}
