/*
 * Client side of a networked game session. It owns the transport to the host, routes outgoing
 * messages either straight into the local Server or over the transport, and dispatches each
 * decoded incoming message to its handler by opcode. Per-opcode sent and received counts are kept
 * in fixed arrays. Result-specific Feedback overloads turn simulation outcomes into sound,
 * particles and inventory refreshes. When the local player joins, the saved world is replayed into
 * the running session, and character modifiers and achievements are set from saved progress. Most
 * state is static, and Init must run before anything that touches FollowCam, Background or Audio.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Steamworks.Data;

namespace Atomcraft
{
	/// <summary>
	/// Represents a game client that connects to a game server
	/// </summary>
	public partial class Client : Node2D
	{
		/// <summary>
		/// Set once by Init; a second Init leaves the first instance in place.
		/// </summary>
		public static Client Instance { get; private set; } = null;
		/// <summary>
		/// Replaced with a new Steam transport on each Start and null until the first Start;
		/// callers use ?. so Process and Shutdown work without a transport.
		/// </summary>
		public static ITransportLayerClient Transport { get; private set; }

		
		/// <summary>
		/// These three node references are filled by Init and then shared statically by Process,
		/// Feedback and the join handlers.
		/// </summary>
		public static FollowCam FollowCam;
		public static Background Background;
		public static Audio Audio;

		/// <summary>
		/// Returned to NotLoggedIn by Reset; SetLoginStep logs every change.
		/// </summary>
		public static ClientLoginStep LoginStep { get; private set; } = ClientLoginStep.NotLoggedIn;
		public static void SetLoginStep(ClientLoginStep loginStep)
		{
			GD.Print($"Client->SetLoginStep: Setting login step to {loginStep}");
			LoginStep = loginStep;
		}
		/// <summary>
		/// OnLocalPlayerJoined clears this flag before resetting the spaceship.
		/// </summary>
		public static bool MidCinematic { get; private set; } = false;
		public static void SetMidCinematic(bool midCinematic)
		{
			MidCinematic = midCinematic;
		}

		// Host has index 0
		private const int LOCALHOST = 0;

		/// <summary>
		/// These timestamps are only stored here; the callers supply the time value.
		/// </summary>
		public static float LastPingSentAt { get; private set; } = 0.0f;
		public static float LastCursorUpdateSentAt { get; private set; } = 0.0f;
		/// <summary>
		/// Upper bound on opcode values: SendMessage and ReceiveMessage index the count arrays with
		/// (int)OP, so an opcode of 256 or more would throw IndexOutOfRangeException.
		/// </summary>
		private const int MAX_NETOP_COUNT = 256;
		/// <summary>
		/// Both count arrays are per-opcode tallies since the last ClearMessageCounts, one slot per
		/// opcode value.
		/// </summary>
		public static int[] SentMessageCounts = new int[MAX_NETOP_COUNT];
		public static int[] RecvMessageCounts = new int[MAX_NETOP_COUNT];
		/// <summary>
		/// Holds Time.GetTicksMsec at the last clear, so it is in milliseconds.
		/// </summary>
		private static float LastTimeClearedMessageCount = 0.0f;
		/// <summary>
		/// Evaluates to 1; TimeToClearMessageCounts compares it directly with a millisecond
		/// difference.
		/// </summary>
		public const float MESSAGE_COUNTS_CLEAR_TICK = 1f / 1f;

		/// <summary>
		/// Filled from a background task in OnLocalPlayerJoined, so it stays null until that task
		/// has run.
		/// </summary>
		public static List<Steamworks.Data.Achievement> CachedAchievements { get; private set; }

		/// <summary>
		/// Looks the local player up by Avatars.LocalPlayerId, which OnPlayerJoined sets. Before
		/// that, or after the player is removed, it logs an error and returns null, so callers must
		/// null-check.
		/// </summary>
		public static Player LocalPlayer
		{
			get
			{
				Player player;
				// Players.GetByPlayerId reports success through its return value, and player is
				// only meaningful when success is true.
				bool success = Players.GetByPlayerId(Avatars.LocalPlayerId, out player);
				if (success)
				{
					return player;
				}
				GD.PrintErr($"Client->LocalPlayer: Player not found for ID {Avatars.LocalPlayerId}");
				return null;
			}
		}

		/// <summary>
		/// Initializes a client, stores it in local static property to make it accessible from anywhere
		/// </summary> 
		public Client Init()
		{
			// Guards the singleton: on a repeat call it logs and returns this without fetching
			// nodes again, and Instance keeps pointing at the first client.
			if (Instance != null)
			{
				GD.PrintErr("Client->Init: Client already initialized!");
				return this;
			}
			Client.Instance = this;

			// Needs a child named Camera2D, which in turn has a Background child, plus a child
			// named Audio. FollowCam must be assigned before Background because Background is
			// looked up under it.
			FollowCam = GetNode<FollowCam>("Camera2D");
			FollowCam.Init();
			Background = FollowCam.GetNode<Background>("Background");
			Audio = GetNode<Audio>("Audio");
			Audio.Init();
			return this;
		}

		/// <summary>
		/// Resets the client
		/// </summary>
		public static void Reset()
		{
			// Clears rosters, avatars, world, cursors and log, then sets the login step back; it
			// does not shut down Transport.
			Players.Reset();
			Avatars.Reset();
			World.Reset();
			Game.Cursors.Reset();
			Eventlog.Reset();
			SetLoginStep(ClientLoginStep.NotLoggedIn);
		}

		/// <summary>
		/// Starts a client, in our case is simply a lobby ID to connect to. Connect to that lobby as client
		/// </summary>
		public static void Start(string lobbyIdStr)
		{
			// Creates a fresh transport each time; the lobby id is passed through as a string and
			// Transport.Start interprets it.
			Transport = new SteamTransportClient();
			Transport.Start(lobbyIdStr);
		}

		/// <summary>
		/// Stops a client
		/// </summary>
		public static void Shutdown()
		{
			GD.Print("Client->Shutdown: Shutting down client");
			// Uses the static Audio reference, so Init must have run before this is called.
			Audio.OnShutdown();

			// The null-conditional call lets Shutdown run when Start was never called.
			Transport?.Shutdown();
		}

		public static void SetLastPingSentAt(float lastPingSentAt)
		{
			LastPingSentAt = lastPingSentAt;
		}
		public static void SetLastCursorUpdateSentAt(float lastCursorUpdateSentAt)
		{
			LastCursorUpdateSentAt = lastCursorUpdateSentAt;
		}

		/// <summary>
		/// Serializes the message once, then routes it. On the host, the bytes go straight into
		/// Server.ReceiveMessage as connection 0. On a client, they go over the transport, and with
		/// _copyToSelf they are also fed to the local Server first. The sent count for the opcode
		/// is incremented in every case.
		/// </summary>
		public static void SendMessage(NetMsg _message, bool _copyToSelf = false)
		{
			byte[] data = NetUtils.SerializeEvent(_message);
			
			// If I'm the host, send the data directly to myself
			if (Game.IsLocalHost)
			{
				// LOCALHOST is 0, so the server treats this message as coming from the host's own
				// connection.
				Server.ReceiveMessage(data, LOCALHOST);
			}
			// If I'm a client, send the data to the remote host
			else
			{				
				// If I want to copy to myself, send the data directly to myself
				if (_copyToSelf)
				{
					// Uses connection 0, the same index as LOCALHOST, so the copy is handled as if
					// the host sent it.
					Server.ReceiveMessage(data, 0);
				}
					
				Transport?.SendMessage(data);
			}
			// Counted even when Transport is null and nothing actually left the machine.
			SentMessageCounts[(int)_message.OP]+=1;
		}

		/// <summary>
		/// Zeroes every slot of both arrays and restarts the clear timer; sent and received counts
		/// are always reset together.
		/// </summary>
		private static void ClearMessageCounts()
		{
			for (int i = 0; i < MAX_NETOP_COUNT; i++)
			{
				SentMessageCounts[i] = 0;
			}
			for (int i = 0; i < MAX_NETOP_COUNT; i++)
			{
				RecvMessageCounts[i] = 0;
			}
			LastTimeClearedMessageCount = Time.GetTicksMsec();
		}
		/// <summary>
		/// Compares elapsed milliseconds since the last clear with MESSAGE_COUNTS_CLEAR_TICK. For
		/// example, a clear at 1000 ms and a check at 1001 ms gives 1 &gt;= 1, which is true.
		/// </summary>
		private static bool TimeToClearMessageCounts => Time.GetTicksMsec() - LastTimeClearedMessageCount >= MESSAGE_COUNTS_CLEAR_TICK;
		/// <summary>
		/// Decodes bytes from the host and hands the message to the matching ServerMsg_* Receive.
		/// Messages that fail to decode return early and are not counted. Decoded opcodes with no
		/// case fall through the switch but are still counted in RecvMessageCounts.
		/// </summary>
		public static void ReceiveMessage(byte[] data)
		{
			// NetworkSide.Client tells the deserializer which side is reading, and a null result
			// means the data was rejected.
			NetMsg message = NetUtils.TryDeserializeMessage(data, NetworkSide.Client);
			if (message == null)
				return;
			
			switch (message.OP)
			{
				case NetOP.SV_Pong: { ServerMsg_Pong.Receive(message); }
				break;

				case NetOP.SV_Movement: { ServerMsg_Movement.Receive(message); }
				break;

				case NetOP.SV_Eat: { ServerMsg_Eat.Receive(message); }
				break;

				case NetOP.SV_Helmet: { ServerMsg_Helmet.Receive(message); }
				break;

				case NetOP.SV_Inventory: { ServerMsg_Inventory.Receive(message); }
				break;

				case NetOP.SV_Eventlog: { ServerMsg_Eventlog.Receive(message); }
				break;

				case NetOP.SV_Cursor: { ServerMsg_Cursor.Receive(message); }
				break;

				case NetOP.SV_Explosion: { ServerMsg_Explosion.Receive(message); }
				break;

				case NetOP.SV_GridFX: { ServerMsg_GridFX.Receive(message); }
				break;

				case NetOP.SV_Laser: { ServerMsg_Laser.Receive(message); }
				break;

				case NetOP.SV_FreezeRay: { ServerMsg_FreezeRay.Receive(message); }
				break;

				case NetOP.SV_Upgrade: { ServerMsg_Upgrade.Receive(message); }
				break;

				case NetOP.SV_RocketSpawned: { ServerMsg_RocketSpawned.Receive(message); }
				break;

				case NetOP.SV_Electrolyzer: { ServerMsg_Electrolyzer.Receive(message); }
				break;

				case NetOP.SV_PickedUpArtifact: { ServerMsg_PickedUpArtifact.Receive(message); }
				break;

				case NetOP.SV_NPCTransaction: { ServerMsg_NPCTransaction.Receive(message); }
				break;

				case NetOP.SV_ChangeHat: { ServerMsg_ChangeHat.Receive(message); }
				break;

				case NetOP.SV_ParticleAccelerator: { ServerMsg_ParticleAccelerator.Receive(message); }
				break;

				case NetOP.SV_OnJoinGame: { ServerMsg_OnJoinGame.Receive(message); }
				break;

				case NetOP.SV_PlayerJoined: { ServerMsg_PlayerJoined.Receive(message); }
				break;

				case NetOP.SV_PlayerLeft: { ServerMsg_PlayerLeft.Receive(message); }
				break;

				case NetOP.SV_LoggedIn: { ServerMsg_LoggedIn.Receive(message); }
				break;

				case NetOP.SV_Unpause: { ServerMsg_Unpause.Receive(message); }
				break;

				case NetOP.SV_DenyJoinGame: { ServerMsg_DenyJoinGame.Receive(message); }
				break;

				case NetOP.SV_SessionEnded: { ServerMsg_SessionEnded.Receive(message); }
				break;

				case NetOP.SV_PlayerRespawned: { ServerMsg_PlayerRespawned.Receive(message); }
				break;

				case NetOP.SV_WorldHeader: { ServerMsg_WorldHeader.Receive(message); }
				break;

				case NetOP.SV_ChunkData: { ServerMsg_ChunkData.Receive(message); }
				break;

				case NetOP.SV_ChunkUpdate: { ServerMsg_ChunkUpdate.Receive(message); }
				break;

				case NetOP.SV_ChunkUpdates: { ServerMsg_ChunkUpdates.Receive(message); }
				break;
			}
			// Runs after the handler, so an exception inside a Receive would skip the count.
			RecvMessageCounts[(int)message.OP]+=1;
		}

		/// <summary>
		/// Only two mining outcomes produce feedback here, and every other MineResultType does
		/// nothing.
		/// </summary>
		public static void Feedback(MineResult result, Vector2I miningPos, int playerId)
		{		
			if (result.Type == MineResultType.Success)
			{
				// On success, particles are broadcast to every player, one per cleared tile,
				// coloured by the most common material and tagged with the current simulation
				// tick. The early return keeps the failure branch from running.
				ServerMsg_GridFX.SendMessageToAll(new GridFXSettings{
					TilePos = miningPos,
					ParticleCount = result.ClearedTileCount,
					MaxLifetime = 0.5f,
					VelocityMagnitude = 32.0f,
					MinVelocityScale = 0.75f,
					MaxVelocityScale = 1.25f,
					ParticleColor = result.MostPrevalentColor,
				}, AudioCueTypes.PICKAXE_SUCCESS, Simulation.CurrentState.Tick);
				return;
			}

			// A too-hard material plays the fail cue and spawns eight spark bursts of four sparks
			// each, only on this machine.
			if (result.Type == MineResultType.Failed_MaterialTooHard)
			{
				Audio.Play(AudioCueTypes.PICKAXE_FAIL, true);

				//gamefeel:
				for (int i = 0; i < 8; i++)
				{
					// Each axis offset is RandRange(-0.5, 0.5) times 128, so every burst is pushed
					// by up to ±64 on X and on Y.
					float magForPebbles = 128f;
					Vector2 velOffsetForPebble = Vector2.Zero;
					velOffsetForPebble.X = (float)GD.RandRange(-0.5f, 0.5f) * magForPebbles;
					velOffsetForPebble.Y = (float)GD.RandRange(-0.5f, 0.5f) * magForPebbles;

					GridFX.AddContactSparks(miningPos, 4, velOffsetForPebble);
				}
			}
		}
		/// <summary>
		/// Handles only a successful grab that carries at least one material; for any other result
		/// the inventory flashes if the result type asks for it.
		/// </summary>
		public static void Feedback(PlayerGrabResult result, int playerId)
		{
			if (result.Type == PlayerGrabResultType.Success && result.MaterialIndexToAmount.Count > 0)
			{
				// Only the first dictionary entry chooses the sound, so a mixed grab plays one
				// cue, not one per material.
				var firstMaterial = result.MaterialIndexToAmount.ElementAt(0);
				var material = firstMaterial.Key.ToMaterial();

				if (material != null)
				{
					if(material.State == MaterialState.Solid)
					{
						Audio.Play(AudioCueTypes.SOLID_PICKUP);
					}

					if (material.State == MaterialState.Liquid)
					{
						Audio.Play(AudioCueTypes.LIQUID_PICKUP);
					}
					
					if (material.State == MaterialState.Gas)
					{
						Audio.Play(AudioCueTypes.GAS_PICKUP);
					}
				}

				// materialIndexToAmount is a dictionary of material index to amount
				foreach (var materialIndexToAmount in result.MaterialIndexToAmount)
				{
					// Every grabbed material index is offered for discovery, not just the first
					// one.
					Game.SaveData_World.TryDiscover(materialIndexToAmount.Key);
				}

				// New materials take the first free hotbar slot; the pickup log lists what came in.
				Game.Inventory.DisplayPlayerGrabResult(result);
				// The same grab result is shown twice, once in the inventory and once in the
				// pickup log at the avatar.
				Gameplay.DisplayPlayerGrabResult(result, PickupLogTarget.Avatar);

			}
			else if(result.Type.ShouldFlash())
			{

				// Reached for any unsuccessful grab result whose ShouldFlash returns true, and
				// also for a success with an empty material map if its type flashes.
				Game.Inventory.Flash();
			}
			
		}
		/// <summary>
		/// The spend outcome and snapshot are not inspected; the inventory is refreshed for every
		/// spend result.
		/// </summary>
		public static void Feedback(SpendResultType result, SimPlayerSnapshot playerSnapshot)
		{
			Game.Inventory.Update();
		}
		/// <summary>
		/// Uses the pickup cues for a put as well, chosen from the state of the first material
		/// index. Each branch returns after playing, so at most one cue sounds.
		/// </summary>
		public static void Feedback(PlayerPutResult result, int playerId)
		{
			if (result.Type == PlayerPutResultType.Success && result.MaterialIndexes.Count > 0)
			{
				var material = result.MaterialIndexes[0].ToMaterial();
				if (material != null)
				{
					if(material.State == MaterialState.Solid)
					{
						Audio.Play(AudioCueTypes.SOLID_PICKUP);
						return;
					}
					if (material.State == MaterialState.Liquid)
					{
						Audio.Play(AudioCueTypes.LIQUID_PICKUP);
						return;
					}
					if (material.State == MaterialState.Gas)
					{
						Audio.Play(AudioCueTypes.GAS_PICKUP);
						return;
					}

				}
			}


		}
		public static void Feedback(PutResultType result, int playerId)
		{
		}
		/// <summary>
		/// Counts whole Process calls still to skip; AddSkipFrames adds to it. For example, two
		/// calls with 3 mean the next six Process calls return immediately.
		/// </summary>
		private static int SkipFrames = 0;
		public static void AddSkipFrames(int frames)
		{
			SkipFrames += frames;
		}

		/// <summary>
		/// Both modifiers are set from the local avatar's character type in OnLocalPlayerJoined and
		/// keep their defaults until then.
		/// </summary>
		public static bool IsPlantGrowthAccelerated { get; private set; } = false;
		public static float EnemySpawnRateMultiplier { get; private set; } = 1.0f;
		/// <summary>
		/// One frame of client work, in this order: interpolation, input, transport pump, then
		/// visuals and UI. A skipped frame drops all of it, including reading from the transport.
		/// </summary>
		public void Process(float delta, int tick)
		{
			//early out if we should skip a frame
			if (SkipFrames > 0)
			{
				// Decrementing before returning ends the skipping after exactly the requested
				// number of calls.
				--SkipFrames;
				return;
			}

			//Interpolation:
			Game.Cursors.Process(delta, tick);
			Avatars.Process(delta);

			//Input Processing:
			InputManager.Process(delta);

			// Pumps the transport after input, so messages sent from input handling this frame can
			// go out in the same call.
			Transport?.CustomUpdate();
			
			//visual stuff
			ScreenshakeManager.Process(delta);
			FollowCam.Process(delta);
			Background.Process(delta);
			Audio.Process(delta);
			Game.UI.Process(delta, tick);

			GridFX.Update(delta);
			GridMasks.Process(delta);
		}
		/// <summary>
		/// Gives the UI a hook that runs after the server step for the given tick.
		/// </summary>
		public void PostServer(int tick)
		{
			Game.UI.PostServer(tick);
		}


		public static void JoinGame()
		{
			GD.Print("Client->JoinGame: Sending join game message to server");
			// The empty second argument is passed as-is, and the player name and avatar settings
			// come from the local profile.
			ClientMsg_JoinGame.SendMessage(Game.LocalProfile.PlayerName, "", Game.LocalProfile.AvatarSettings);
		}

		/// <summary>
		/// Brings the running session in line with the saved world once the local player exists. It
		/// positions the camera, refreshes HUD, inventory and audio, then spawns saved artifacts,
		/// actors and NPCs. It also migrates legacy element totals, restores power and headgear,
		/// starts the tutorial for a fresh player and sets the character modifiers.
		/// </summary>
		public static void OnLocalPlayerJoined(int playerId, Avatar avatar, SimPlayerSnapshot playerSnapshot)
		{
			GD.Print("Client->OnLocalPlayerJoined: Local player has joined the game");

			// Focus camera follow on local player avatar
			FollowCam.GlobalPosition = avatar.GlobalPosition;
			// Overrides whatever avatar settings came with the join packet with the local
			// profile's settings.
			avatar.UpdateSettings(Game.LocalProfile.AvatarSettings);

			// Weight is recalculated from the snapshot before session time is loaded and before
			// anything reads it.
			Simulation.RecalculateWeight(playerSnapshot);

			// net simulation will take care of the rest
			Simulation.LoadSessionTime(Game.SaveData_World.SessionTime);

			// show the toolbar HUD
			ToolbarHUD.Refresh();

			// Populate inventory with already discovered items
			Game.Inventory.Update();

			// Update searchables visible in the inventory window
			InventoryWindowList.RefreshSearch();

			// create the cursor for the local player
			Game.Cursors.CreateCursor(playerId);

			// make some initial calculations for the background
			Background.OnLocalPlayerJoined();
			// Uses the camera height just set from the avatar, so the background matches the spawn
			// point without easing in.
			Background.InstantUpdate(Client.FollowCam.GlobalPosition.Y);

			// Refresh HUD element visibility based on current window state
			Gameplay.RefreshHUDElementVisibility();

			// play a mix of atmosphere/music
			Audio.OnLocalPlayerJoined();

			HubWindow.Refresh();

			GD.Print("Client->OnLocalPlayerJoined: Checking if we need to reset the spaceship position and state");
			// The cinematic flag is cleared before the ship reset, and the server is unpaused
			// afterwards.
			SetMidCinematic(false);
			Game.World.Spaceship.ResetShip();
			Game.Server.SetPaused(false);

			GD.Print("Client->OnLocalPlayerJoined: Updating Discord presence and caching achievements");
			DiscordIntegration.UpdatePresence();
			// cache this without waiting for the task to finish
			Task.Run(() =>
			{
				// Runs on a thread-pool thread. The Steam query and the pending-achievement sync
				// do not block the join, and CachedAchievements stays null until this line
				// completes.
				CachedAchievements = Steamworks.SteamUserStats.Achievements.ToList();
				
				GD.Print($"Client->OnLocalPlayerJoined: Cached {CachedAchievements.Count} Steam achievements for the local player");
				
				Achievements.SyncPendingSteamAchievements();
				// CallDeferred queues EnsureProperAchievements for the main thread, because it
				// reads save data and grants achievements rather than running on the worker
				// thread.
				Callable.From(EnsureProperAchievements).CallDeferred();
			});

			// Reset the RNG seed
			GD.Print("Client->OnLocalPlayerJoined: Setting RNG seed based on world name");
			// The seed comes from the world name, so the same name always gives the same seed for
			// RNG.
			RNG.SetNonDeterministicSeed(Utils.StringToSeed(Game.SaveData_World.Name));

			GD.Print("Client->OnLocalPlayerJoined: Initializing spaceship snapshot for the local player");
			// Builds the simulation's spaceship state from the saved spaceship and replaces any
			// snapshot already in CurrentState.
			Simulation.CurrentState.SpaceshipSnapshot = new SimSpaceshipSnapshot(Game.SaveData_World.Spaceship);

			// Add all artifacts from save data to the world
			GD.Print("Client->OnLocalPlayerJoined: Spawning world entities from save data");
			// Null-valued artifact entries are skipped. Each stored position is multiplied by 8,
			// so a saved (3, 5) spawns at (24, 40).
			if (Game.SaveData_World.ArtifactLocations != null)
			{
				foreach (var artifactLocation in Game.SaveData_World.ArtifactLocations)
				{
					if (artifactLocation.Value == null)
					{
						continue;
					}
					Artifact.Spawn(Data.ArtifactTypes.Get(artifactLocation.Key), (Vector2)artifactLocation.Value.Value * 8f);
				}
			}

			// Migrate GatheredElements to RestoredElements if it exists
			if (Game.SaveData_World.GatheredElements != null)
			{
				// Each legacy entry's material is mapped to an atomic number by its name.
				// Materials that are not named elements are dropped silently, and unknown ids are
				// logged and skipped.
				foreach (var kvp in Game.SaveData_World.GatheredElements)
				{
					// Keys are narrowed to short to match the material id type, so keys outside
					// the short range wrap.
					short materialTypeId = (short)kvp.Key;
					int amount = kvp.Value;
					
					var type = materialTypeId.ToMaterial();
					if (type == null)
					{
						GD.PrintErr($"Client->OnLocalPlayerJoined: Material type ID {materialTypeId} not found in data when migrating GatheredElements to RestoredElements");
						continue;
					}
					
					if (Atoms.ElementNameToAtomicNumber.TryGetValue(type.Name, out int atomicNumber))
					{
						Game.SaveData_World.AddRestoredElement((AtomicNumber)atomicNumber, amount);
					}
				}
				// Clearing after the loop means a second pass over GatheredElements adds nothing.
				Game.SaveData_World.GatheredElements.Clear();
			}

			// Add all animals that aren't dead from save data to the world
			GD.Print("Client->OnLocalPlayerJoined: Spawning animals and NPCs from save data");
			if (Game.SaveData_World.ActorSpawns != null)
			{
				foreach (var actorSpawn in Game.SaveData_World.ActorSpawns)
				{
					// Spawns are queued with SpawnManager rather than created here, using the same
					// ×8 tile-to-position scaling as artifacts.
					ActorType actorType = Data.ActorTypes.Get(actorSpawn.ActorTypeName);
					if (actorType == null)
					{
						GD.PrintErr("Client->OnLocalPlayerJoined: Actor type " + actorSpawn.ActorTypeName + " not found in data");
						continue;
					}
					
					// Create spawn request from the actor spawn data
					var spawnRequest = new SpawnRequest
					{
						ActorTypeName = actorType.Name,
						GlobalPosition = (Vector2)actorSpawn.TilePosition * 8f,
						PreserveExistence = true
					};
					
					GD.Print($"Client->OnLocalPlayerJoined: Adding spawn request {spawnRequest}");
					// PreserveExistence is set on every request rebuilt from save data.
					SpawnManager.AddSpawnRequest(spawnRequest);
				}
			}
			
			// Also spawn NPCs from NPCStates if they exist (for backwards compatibility)
			GD.Print($"Client->OnLocalPlayerJoined: Spawning NPCs from save data");
			if (Game.SaveData_World.NPCStates != null)
			{
				foreach (var npcState in Game.SaveData_World.NPCStates)
				{
					// Null states and states that fail to spawn are logged and skipped, so one bad
					// entry does not stop the others.
					if (npcState == null)
					{
						GD.PrintErr($"Client->OnLocalPlayerJoined: NPC state is null for one of the NPCs in save data");
						continue;
					}
					
					// Use the NPCState extension method to spawn the NPC with correct properties
					NPC spawnedNPC = npcState.SpawnNPCFromState();
					if (spawnedNPC == null)
					{
						GD.PrintErr($"Client->OnLocalPlayerJoined: Failed to spawn NPC from state for NPC {npcState.NPCTypeName}");
						continue;
					}
					
					// Only NPCs that actually spawned are registered.
					NPCs.AddNPC(spawnedNPC);
				}
			}

			// Resync
			GD.Print("Client->OnLocalPlayerJoined: Applying saved player state");
			// Puts the saved grid charge back into the simulation.
			Simulation.SetElectricityCurrentCharge(Game.SaveData_World.ElectricalEnergyOnGrid);

			// Apply saved headgear
			var headgearTypeName = playerSnapshot.GetEquippedHatTypeName();
			// Headgear is applied to both the avatar and the toolbox window only when the snapshot
			// names a hat and that hat type exists in data.
			if (!string.IsNullOrEmpty(headgearTypeName))
			{
				var hatType = Data.HatTypes.Get(headgearTypeName);
				if (hatType != null)
				{
					avatar.SetHeadgear(hatType);
					ToolboxWindow.SetHeadgear(hatType);
				}
			}

			// Set up avatar post spawning
			if (Game.DeviceSettings.ShowTutorials)
			{
				// The tutorial restarts only when tutorials are enabled, a save exists for this
				// player name, and that player has no upgrades at all.
				Game.SaveData_World.GetPlayer(Game.LocalProfile.PlayerName, out SaveData_Player p_save);
				if (p_save != null && !p_save.HasAnyUpgrade())
				{
					// Open welcome window and set current step to 0
					Gameplay.SetCurrentWindowId(WindowId.WelcomeWindow);
					Game.LocalProfile.TutorialStep = 0;

					// Step 0 is set first, so this always reads the goal of the first tutorial
					// entry.
					TutorialGoal.SetGoal(Data.TutorialGoals[Game.LocalProfile.TutorialStep].Item2);
				}
			}

			// Reads Game.LocalAvatar, so the local avatar must already exist when this runs.
			IsPlantGrowthAccelerated = Game.LocalAvatar.Settings.CharacterTypeIndex == CharacterTypeIndex.Bee;
			GD.Print($"Client->OnLocalPlayerJoined: Is plant growth accelerated? {IsPlantGrowthAccelerated}");

			// Every branch assigns the multiplier, so a value from a previous join never carries
			// over: Reaper gets 1.5, Dog gets 0.5 and all others get 1.0.
			if (Game.LocalAvatar.Settings.CharacterTypeIndex == CharacterTypeIndex.Reaper)
			{
				EnemySpawnRateMultiplier = 1.5f;
				GD.Print($"Client->OnLocalPlayerJoined: Enemy spawn rate multiplier set to {EnemySpawnRateMultiplier} for Reaper character type");
			}
			else if (Game.LocalAvatar.Settings.CharacterTypeIndex == CharacterTypeIndex.Dog)
			{
				EnemySpawnRateMultiplier = 0.5f;
				GD.Print($"Client->OnLocalPlayerJoined: Enemy spawn rate multiplier set to {EnemySpawnRateMultiplier} for Dog character type");
			}
			else
			{
				EnemySpawnRateMultiplier = 1.0f;
				GD.Print($"Client->OnLocalPlayerJoined: Enemy spawn rate multiplier set to {EnemySpawnRateMultiplier}");
			}

			// The fade-in is set last, after all spawning and state restoration have been queued.
			Gameplay.SetFadeInDuration(1.0f);
		}

		/// <summary>
		/// The body is empty, so calling it has no effect.
		/// </summary>
		public static void SyncSteamAchievements()
		{
			// All of this now happens in OnLocalPlayerJoined and cached
			// All methods use the cached achievements and are thread safe
		}

		/// <summary>
		/// Grants every achievement that the saved progress already qualifies for. Upgrade levels
		/// form ladders, so level n grants all tiers up to n; for example, drill level 3 grants
		/// copper, iron and steel. It returns without granting anything when there is no save for
		/// this player name.
		/// </summary>
		public static void EnsureProperAchievements()
		{
			Game.SaveData_World.GetPlayer(Game.LocalProfile.PlayerName, out SaveData_Player player);
			if (player == null)
			{
				return;
			}

			// A missing upgrade is compared against the same thresholds as any other level; every
			// drill tier needs level 1 or higher.
			int drillUpgradeLevel = player.GetUpgradeLevel("Drill");
			if (drillUpgradeLevel >= 1)
			{
				Achievements.Grant(Achievements.DRILL_COPPER);
			}
			if (drillUpgradeLevel >= 2)
			{
				Achievements.Grant(Achievements.DRILL_IRON);
			}
			if (drillUpgradeLevel >= 3)
			{
				Achievements.Grant(Achievements.DRILL_STEEL);
			}
			if (drillUpgradeLevel >= 4)
			{
				Achievements.Grant(Achievements.DRILL_COBALT);
			}
			if (drillUpgradeLevel >= 5)
			{
				Achievements.Grant(Achievements.DRILL_VANADIUM);
			}
			if (drillUpgradeLevel >= 6)
			{
				Achievements.Grant(Achievements.DRILL_TUNGSTEN);
			}
			if (drillUpgradeLevel >= 7)
			{
				Achievements.Grant(Achievements.DRILL_SILICON);
			}
			if (drillUpgradeLevel >= 8)
			{
				Achievements.Grant(Achievements.DRILL_DIAMOND);
			}
			
			int laserUpgradeLevel = player.GetUpgradeLevel("LaserStrength");
			if (laserUpgradeLevel >= 1)
			{
				Achievements.Grant(Achievements.LASER_RUBY);
			}
			if (laserUpgradeLevel >= 2)
			{
				Achievements.Grant(Achievements.LASER_BERYL);
			}
			if (laserUpgradeLevel >= 3)
			{
				Achievements.Grant(Achievements.LASER_TOPAZ);
			}
			if (laserUpgradeLevel >= 4)
			{
				Achievements.Grant(Achievements.LASER_EMERALD);
			}
			if (laserUpgradeLevel >= 5)
			{
				Achievements.Grant(Achievements.LASER_SAPPHIRE);
			}
			if (laserUpgradeLevel >= 6)
			{
				Achievements.Grant(Achievements.LASER_AMETHYST);
			}
			if (laserUpgradeLevel >= 7)
			{
				Achievements.Grant(Achievements.LASER_DIAMOND);
			}

			if (Achievements.HasDiscoveredAllAlkaliMetals())
			{
				Achievements.Grant(Achievements.ALKALI_METALS);
			}
			if (Achievements.HasDiscoveredAllAlkalineEarthMetals())
			{
				Achievements.Grant(Achievements.ALKALINE_EARTH_METALS);
			}
			if (Achievements.HasDiscoveredAllTransitionMetals())
			{
				Achievements.Grant(Achievements.TRANSITION_METALS);
			}
			if (Achievements.HasDiscoveredAllPostTransitionMetals())
			{
				Achievements.Grant(Achievements.POST_TRANSITION_METALS);
			}
			if (Achievements.HasDiscoveredAllMetalloids())
			{
				Achievements.Grant(Achievements.METALLOIDS);
			}
			if (Achievements.HasDiscoveredAllReactiveNonmetals())
			{
				Achievements.Grant(Achievements.REACTIVE_NONMETALS);
			}
			if (Achievements.HasDiscoveredAllNobleGases())
			{
				Achievements.Grant(Achievements.NOBLE_GASES);
			}
			if (Achievements.HasDiscoveredAllLanthanides())
			{
				Achievements.Grant(Achievements.LANTHANIDES);
			}
			if (Achievements.HasDiscoveredAllActinides())
			{
				Achievements.Grant(Achievements.ACTINIDES);
			}
			if (Achievements.HasDiscoveredAllSynthetics())
			{
				Achievements.Grant(Achievements.SYNTHETIC);
			}
			if (Achievements.HasDiscoveredAllInRow(1))
			{
				Achievements.Grant(Achievements.ROW_1);
			}
			if (Achievements.HasDiscoveredAllInRow(2))
			{
				Achievements.Grant(Achievements.ROW_2);
			}
			if (Achievements.HasDiscoveredAllInRow(3))
			{
				Achievements.Grant(Achievements.ROW_3);
			}
			if (Achievements.HasDiscoveredAllInRow(4))
			{
				Achievements.Grant(Achievements.ROW_4);
			}
			if (Achievements.HasDiscoveredAllInRow(5))
			{
				Achievements.Grant(Achievements.ROW_5);
			}
			if (Achievements.HasDiscoveredAllInRow(6))
			{
				Achievements.Grant(Achievements.ROW_6);
			}
			if (Achievements.HasDiscoveredAllInRow(7))
			{
				Achievements.Grant(Achievements.ROW_7);
			}

			// The backpack tiers are offset by one: level 1 grants BACKPACK_2 and level 4 grants
			// BACKPACK_5.
			int backpackUpgradeLevel = player.GetUpgradeLevel("Backpack");
			if (backpackUpgradeLevel >= 1)
			{
				Achievements.Grant(Achievements.BACKPACK_2);
			}
			if (backpackUpgradeLevel >= 2)
			{
				Achievements.Grant(Achievements.BACKPACK_3);
			}
			if (backpackUpgradeLevel >= 3)
			{
				Achievements.Grant(Achievements.BACKPACK_4);
			}
			if (backpackUpgradeLevel >= 4)
			{
				Achievements.Grant(Achievements.BACKPACK_5);
			}
			if (player.HasUpgrade("BlenderGun"))
			{
				Achievements.Grant(Achievements.BLENDER);
			}
			if (player.HasUpgrade("Cooking"))
			{
				Achievements.Grant(Achievements.COOKING);
			}
			if (player.HasUpgrade("Crowbar"))
			{
				Achievements.Grant(Achievements.CROWBAR);
			}
			// The level is queried separately for each of the three electricity tiers.
			if (player.GetUpgradeLevel("ElectricCapacity") >= 1)
			{
				Achievements.Grant(Achievements.ELECTRICITY_1);
			}
			if (player.GetUpgradeLevel("ElectricCapacity") >= 2)
			{
				Achievements.Grant(Achievements.ELECTRICITY_2);
			}
			if (player.GetUpgradeLevel("ElectricCapacity") >= 3)
			{
				Achievements.Grant(Achievements.ELECTRICITY_3);
			}
			if (player.HasUpgrade("Electrolyzer"))
			{
				Achievements.Grant(Achievements.ELECTROLYZER);
			}
			if (player.HasUpgrade("Firestarter"))
			{
				Achievements.Grant(Achievements.FIRESTARTER);
			}
			if (player.HasUpgrade("Hammer"))
			{
				Achievements.Grant(Achievements.HAMMER);
			}
			if (player.HasUpgrade("MaterialGuide"))
			{
				Achievements.Grant(Achievements.MATERIAL_GUIDE);
			}
			if (player.HasUpgrade("Particle Accelerator"))
			{
				Achievements.Grant(Achievements.PARTICLE_ACCELERATOR);
			}
			if (player.HasUpgrade("PixelCraftingTab"))
			{
				Achievements.Grant(Achievements.PIXEL_CRAFTING);
			}
			if (player.HasUpgrade("RocketLauncher"))
			{
				Achievements.Grant(Achievements.ROCKET_LAUNCHER);
			}
			// The help achievements come from the Achievements class itself rather than from this
			// player's save record.
			if (Achievements.HasUnlockedAnyHelpUpgrade())
			{
				Achievements.Grant(Achievements.HELP_SINGLE);
			}
			if (Achievements.HasUnlockedAllHelpUgrades())
			{
				Achievements.Grant(Achievements.HELP_ALL);
			}

			// NPC friendship achievements are granted last, after all upgrade and discovery
			// checks.
			TriggerNPCAchievements();
		}

		/// <summary>
		/// Grants a per-NPC friend achievement for each saved state at five stars or more.
		/// FRIEND_ALL needs at least eight such states; it counts states, not distinct NPC types.
		/// </summary>
		public static void TriggerNPCAchievements()
		{
			if (Game.SaveData_World.NPCStates != null)
			{
				foreach (var npcState in Game.SaveData_World.NPCStates)
				{
					if (npcState != null)
					{
						TriggerNPCAchievementsForState(npcState);
					}
				}
			}

			// All friends achievement
			int friendCount = 0;
			if (Game.SaveData_World.NPCStates != null)
			{
				foreach (var savedNpcState in Game.SaveData_World.NPCStates)
				{
					if (savedNpcState != null && savedNpcState.StarRating >= 5)
					{
						friendCount++;
					}
				}
			}
			// For example, seven five-star NPCs grant their individual achievements but not
			// FRIEND_ALL.
			if (friendCount >= 8)
			{
				Achievements.Grant(Achievements.FRIEND_ALL);
			}
		}
		/// <summary>
		/// Expects a non-null state, since StarRating is read directly; TriggerNPCAchievements
		/// filters out nulls before calling it.
		/// </summary>
		public static void TriggerNPCAchievementsForState(SaveData_NPCState npcState)
		{
			// Individual friend achievements
			if (npcState.StarRating >= 5)
			{
				// Matching is exact, including case and spacing, and any other type name grants
				// nothing.
				switch (npcState.NPCTypeName)
				{
					case "Slug NPC":
						Achievements.Grant(Achievements.FRIEND_SLUG);
						break;
					case "Robot NPC":
						Achievements.Grant(Achievements.FRIEND_ROBOT);
						break;
					case "Fire NPC":
						Achievements.Grant(Achievements.FRIEND_FIRE);
						break;
					case "Snowman NPC":
						Achievements.Grant(Achievements.FRIEND_SNOWMAN);
						break;
					case "Bee NPC":
						Achievements.Grant(Achievements.FRIEND_BEE);
						break;
					case "Reaper NPC":
						Achievements.Grant(Achievements.FRIEND_REAPER);
						break;
					case "Mushroom NPC":
						Achievements.Grant(Achievements.FRIEND_MUSHROOM);
						break;
					case "Dog NPC":
						Achievements.Grant(Achievements.FRIEND_DOG);
						break;
				}
			}
		}

		/// <summary>
		/// The three cake variants all grant the same RECIPE_CAKE achievement. The first matching
		/// id returns, and an unmatched id grants nothing.
		/// </summary>
		public static void TriggerInventoryAchievements(int equipmentTypeId)
		{
			if (equipmentTypeId == Data.CAKE_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_CAKE);
				return;
			}
			if (equipmentTypeId == Data.NUT_CAKE_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_CAKE);
				return;
			}
			if (equipmentTypeId == Data.SLIME_CAKE_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_CAKE);
				return;
			}
			if (equipmentTypeId == Data.HAMBURGER_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_HAMBURGER);
				return;
			}
			if (equipmentTypeId == Data.FRIED_CHICKEN_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_FRIED_CHICKEN);
				return;
			}
			if (equipmentTypeId == Data.ICE_CREAM_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_ICE_CREAM);
				return;
			}
			if (equipmentTypeId == Data.PANCAKES_EQUIPMENT_ID)
			{
				Achievements.Grant(Achievements.RECIPE_PANCAKES);
			}
		}

		/// <summary>
		/// Adds a joining player to the roster, the simulation snapshots and the avatars. For the
		/// local player it also records LocalPlayerId, moves the camera and creates the cursor.
		/// </summary>
		public static void OnPlayerJoined(NetPlayerFullState netPlayerFullState, bool isLocalPlayer)
		{
			// add player to the player roster
			// Connection 0 marks the player on this machine; a client has no connection to the others.
			bool success = Players.Add(netPlayerFullState, isLocalPlayer ? 0 : -1);
			// A failed roster add returns before any snapshot or avatar exists, so nothing is left
			// half-created.
			if (!success)
			{
				GD.PrintErr($"ServerMsg_PlayerJoined->Receive: failed to add player {netPlayerFullState.Username} with ID {netPlayerFullState.PlayerID}");
				return;
			}

			// Create net player container
			var playerSnapshot = new SimPlayerSnapshot(netPlayerFullState);
			// Add to net state container roster
			Simulation.CurrentState.AddPlayerSnapshot(playerSnapshot);

			// Create player avatar
			Avatar avatar;
			// If the avatar cannot be created, the roster entry and snapshot added above stay in
			// place; only an error is logged.
			success = Avatars.Add(netPlayerFullState.PlayerID, out avatar);
			if (success)
			{
				// Position avatar where the host is
				avatar.GlobalPosition = netPlayerFullState.Position;
				// Settings from the network are applied first, and for the local player they are
				// overwritten just below by the profile's settings.
				avatar.UpdateSettings(netPlayerFullState.AvatarSettings.ToAvatarSettings());
				
				// if this packet was sent to us because we have just joined the host's game
				if (isLocalPlayer)
				{
					GD.Print($"ServerMsg_PlayerJoined->Receive: {netPlayerFullState.Username} is the local player");
					// Setting this makes the LocalPlayer property resolve to this player from now
					// on.
					Avatars.LocalPlayerId = netPlayerFullState.PlayerID;

					// Focus camera follow on player
					FollowCam.GlobalPosition = avatar.GlobalPosition;

					// Apply our saved user settings
					avatar.UpdateSettings(Game.LocalProfile.AvatarSettings);

					// Populate inventory with already discovered items
					Game.Inventory.Update();

					// create the cursor for the local player
					Game.Cursors.CreateCursor(netPlayerFullState.PlayerID);
				}
				else
				{
					GD.Print($"ServerMsg_PlayerJoined->Receive: {netPlayerFullState.Username} is a remote player. {Game.LocalProfile.PlayerName} is the local player");
				}

				// Only logged when the avatar was created.
				Eventlog.AddToHistory($"{netPlayerFullState.Username} joined the game");
			}
			else
			{
				// Reached for local players too, although the message says remote.
				GD.PrintErr($"ServerMsg_PlayerJoined->Receive: failed to add avatar for remote player");
			}
		}

		/// <summary>
		/// Reads the player before removing it so the name is still available for the event log. An
		/// unknown id logs an error and changes nothing.
		/// </summary>
		public static void OnPlayerLeft(int playerId)
		{
			Player player;
			bool success = Players.GetByPlayerId(playerId, out player);
		
			if (!success)
			{
				GD.PrintErr($"Client->OnPlayerLeft: Player with ID {playerId} not found in roster!");
				return;
			}
		
			// Remove player from client's roster
			Players.Remove(playerId);
			// Drops every simulation snapshot carrying this id, not just the first.
			Simulation.CurrentState.PlayerSnapshots.RemoveAll(snapshot => snapshot.PlayerId == playerId);
		
			// Add to event log
			Eventlog.AddToHistory($"Player {player.Name} has disconnected");
		
			// Remove player avatar
			Avatars.Remove(playerId);
		
			// Remove any mouse cursors that the client had made, based on this player
			Game.Cursors.Remove(playerId);			
		}

		public static void OnHostDisconnected()
		{
			GD.Print("Client->OnHostDisconnected: Host has disconnected, resetting client state");
			// The session is stopped before the UI switches to the status screen and the popup
			// whose target page is the main menu.
			Game.StopSession();

			Game.UI.SetUIPage(PageId.SessionStatusScreen);
			PopUpMenu.Open("Session Ended", PageId.MainMenu);
		}
		
		/// <summary>
		/// Loads the chosen file as a proc-gen room, then frees the dialog and clears the
		/// reference. This assumes InputManager.CurrentDialog is set when the dialog reports a
		/// selection.
		/// </summary>
		public void OnFileLoadSelected(string path)
		{
			GD.Print("File load selected: " + path);
			FileManager.LoadProcGenRoom(path);
			InputManager.CurrentDialog.QueueFree();
			InputManager.CurrentDialog = null;
		}
		
		public void OnFileSaveSelected(string path)
		{
			GD.Print("File save selected: " + path);
			FileManager.SaveProcGenRoom(path);
			InputManager.CurrentDialog.QueueFree();
			InputManager.CurrentDialog = null;
		}
		
		/// <summary>
		/// Null-checked, so if a selection handler has already freed and cleared the dialog,
		/// closing does nothing more.
		/// </summary>
		public void OnFileDialogClosed()
		{
			GD.Print("File dialog closed");
			if (InputManager.CurrentDialog != null)
			{
				InputManager.CurrentDialog.QueueFree();
				InputManager.CurrentDialog = null;
			}
		}
	}
}
