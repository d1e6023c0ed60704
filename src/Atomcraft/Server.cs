/*
 * Runs the host side of networking and ticks the authoritative world, mostly through static state.
 * Start creates a transport only for SteamWorks and starts it on a background task. The send
 * methods serialize a NetMsg and deliver it by loopback to Client.ReceiveMessage for the local
 * player, or through the transport for remote ones. ReceiveMessage decodes incoming bytes and
 * dispatches them by opcode to per-message handlers. Process pumps the transport each tick, then
 * advances the world and simulation unless paused. Reset clears the registries and Shutdown
 * releases the transport.
 */
using System.Threading.Tasks;
using Godot;

namespace Atomcraft;

public partial class Server : Node
{
	/// <summary>
	/// Sizes both per-opcode counter arrays; every opcode cast to int and used as an index below
	/// must be under 256.
	/// </summary>
	const int MAX_NETOP_COUNT = 256;
	
	public static Server Instance { get; private set; }
	public static bool IsInitialized { get; private set; } = false;

	public static ITransportLayerServer Transport {get; private set;}

	public bool IsPaused {get; set;}
	public void TogglePaused()
	{
		SetPaused(!IsPaused);
	}
	public void SetPaused(bool paused)
	{
		IsPaused = paused;
		// Pauses the whole Godot scene tree reached through the world node, then tells the world
		// which way it switched.
		Game.World.GetTree().Paused = IsPaused;

		if(IsPaused)
			Game.World.OnPaused();
		else
			Game.World.OnUnpaused();
	}

	/// <summary>
	/// Per-opcode traffic counters indexed by (int)NetOP; loopback deliveries and failed sends are
	/// not counted.
	/// </summary>
	public static int[] SentMessageCounts = new int[MAX_NETOP_COUNT];
	public static int[] RecvMessageCounts = new int[MAX_NETOP_COUNT];

	public Server Init()
	{
		GD.Print("Server initialized.");
		Instance = this;
		return this;
	}

	/// <summary>
	/// Besides clearing the player, avatar and cursor registries, this is what sets IsInitialized
	/// to true; Shutdown sets it back to false.
	/// </summary>
	public static void Reset()
	{
		Players.Reset();
		Avatars.Reset();
		Game.Cursors.Reset();

		IsInitialized = true;
	}

	public static void Start(TransportLayer transportLayer)
	{
		GD.Print("Server started.");
		
		// Only TransportLayer.SteamWorks creates a transport. For any other value Transport keeps
		// its current value, which is null initially and after Shutdown, so remote players receive
		// nothing.
		if(transportLayer == TransportLayer.SteamWorks)
			Transport = new SteamTransportServer();
		
		if(Transport != null)
		{
	        // Transport.Start runs on a thread-pool task that is not awaited, so Start returns
	        // before the transport has finished starting.
	        _ = Task.Run(() => 
	        {
	            Transport.Start();
	        });
		}
	}

	/// <summary>
	/// Shuts the transport down and nulls it, so later sends and Process skip it and a following
	/// Start can create a fresh one.
	/// </summary>
	public static void Shutdown()
	{
		if(Transport != null)
		{
			Transport.Shutdown();
			Transport = null;
		}

		GD.Print("Server turned off.");
		IsInitialized = false;
	}
	
	/// <summary>
	/// Serializes once, then looks the player up by connection; an unknown connection gets nothing
	/// and nothing is counted.
	/// </summary>
	public static void SendMessage(NetMsg message, int connectionId)
	{
		byte[] bytes = NetUtils.SerializeEvent(message);

		// Check if this is a local player
		if(Players.GetByConnectionId(connectionId, out Player player))
		{
			// A local player is served by handing the bytes straight to the client side, bypassing
			// both the transport and the counters.
			if(player.IsLocal)
			{
				// Our local player is loopback
				Client.ReceiveMessage(bytes);
				return;
			}

			// With no transport this condition is false, so the message is not sent but is still
			// counted below. A failed send is logged and not counted.
			if(Transport != null && !Transport.SendMessage(bytes, connectionId))
			{
				GD.PrintErr($"Server->SendMessage: failed sending message w/ opcode: {message.OP}");
				return;
			}

			SentMessageCounts[(int)message.OP]++;
		}
	}

	/// <summary>
	/// Reaches remote clients through the transport and the local client by loopback; the message
	/// is serialized a second time for the loopback copy.
	/// </summary>
	public static void SendMessageToAll(NetMsg message)
	{
		SendMessageToClients(message);
		Client.ReceiveMessage(NetUtils.SerializeEvent(message));
	}

	/// <summary>
	/// Sends through the transport to every entry of Players.Clients. With the default null
	/// exclusion no connection matches, so nobody is skipped, while an excludedConnectionId of 3
	/// skips only the player on connection 3. Nothing is sent when Transport is null.
	/// </summary>
	public static void SendMessageToClients(NetMsg message, int? excludedConnectionId = null)
	{
		byte[] bytes = NetUtils.SerializeEvent(message);

		if(Transport != null)
		{
			foreach(var kvp in Players.Clients)
			{
				Player player = kvp.Value;
				if(player.ConnectionId == excludedConnectionId)
					continue;

				if(Transport.SendMessage(bytes, player.ConnectionId))
					SentMessageCounts[(int)message.OP]++;
				else
					GD.PrintErr($"Server->SendMessageToClients: failed sending message w/ opcode: {message.OP}");
			}
		}
	}

	public static void ReceiveMessage(byte[] _data, int connectionId)
	{
		// Undecodable data returns before counting. Decoded opcodes that have no case here are
		// still counted but are handled by nothing.
		NetMsg msg = NetUtils.TryDeserializeMessage(_data, NetworkSide.Server);
		if (msg == null)
			return;

		switch (msg.OP)
		{
			case NetOP.CL_Ping:
				ClientMsg_Ping.Receive(msg, connectionId);
				break;
			case NetOP.CL_PutMultiple:
				ClientMsg_PutMultiple.Receive(msg, connectionId);
				break;
			case NetOP.CL_GetMultiple:
				ClientMsg_GetMultiple.Receive(msg, connectionId);
				break;
			case NetOP.CL_DrawLine:
				ClientMsg_DrawLine.Receive(msg, connectionId);
				break;
			case NetOP.CL_GetLine:
				ClientMsg_GetLine.Receive(msg, connectionId);
				break;
			case NetOP.CL_Eat:
				ClientMsg_Eat.Receive(msg, connectionId);
				break;
			case NetOP.CL_Helmet:
				ClientMsg_Helmet.Receive(msg, connectionId);
				break;
			case NetOP.CL_Respawn:
				ClientMsg_Respawn.Receive(msg, connectionId);
				break;
			case NetOP.CL_Movement:
				ClientMsg_Movement.Receive(msg, connectionId);
				break;
			case NetOP.CL_PutAI:
				ClientMsg_PutAI.Receive(msg, connectionId);
				break;
			case NetOP.CL_Cursor:
				ClientMsg_Cursor.Receive(msg, connectionId);
				break;
			case NetOP.CL_Eventlog:
				ClientMsg_Eventlog.Receive(msg, connectionId);
				break;
			case NetOP.CL_BuyPixels:
				ClientMsg_BuyPixels.Receive(msg, connectionId);
				break;
			case NetOP.CL_Craft:
				ClientMsg_Craft.Receive(msg, connectionId);
				break;
			case NetOP.CL_Interact:
				ClientMsg_Interact.Receive(msg, connectionId);
				break;
			case NetOP.CL_Mine:
				ClientMsg_Mine.Receive(msg, connectionId);
				break;
			case NetOP.CL_Build:
				ClientMsg_Build.Receive(msg, connectionId);
				break;
			case NetOP.CL_Laser:
				ClientMsg_Laser.Receive(msg, connectionId);
				break;
			case NetOP.CL_Recipe:
				ClientMsg_Recipe.Receive(msg, connectionId);
				break;
			case NetOP.CL_Upgrade:
				ClientMsg_Upgrade.Receive(msg, connectionId);
				break;
			case NetOP.CL_LaunchRocket:
				ClientMsg_LaunchRocket.Receive(msg, connectionId);
				break;
			case NetOP.CL_EditorPaintbrush:
				ClientMsg_EditorPaintbrush.Receive(msg, connectionId);
				break;
			case NetOP.CL_EditorLineTool:
				ClientMsg_EditorLineTool.Receive(msg, connectionId);
				break;
			case NetOP.CL_EditorRectangleTool:
				ClientMsg_EditorRectangleTool.Receive(msg, connectionId);
				break;
			case NetOP.CL_EditorCircleTool:
				ClientMsg_EditorCircleTool.Receive(msg, connectionId);
				break;
			case NetOP.CL_EditorFillTool:
				ClientMsg_Fill.Receive(msg, connectionId);
				break;
			case NetOP.CL_Firestarter:
				ClientMsg_Firestarter.Receive(msg, connectionId);
				break;
			case NetOP.CL_Crowbar:
				ClientMsg_Crowbar.Receive(msg, connectionId);
				break;
			case NetOP.CL_Electrolyzer:
				ClientMsg_Electrolyzer.Receive(msg, connectionId);
				break;
			case NetOP.CL_SortInventory:
				ClientMsg_SortInventory.Receive(msg, connectionId);
				break;
			case NetOP.CL_QuestStep:
				ClientMsg_QuestStep.Receive(msg, connectionId);
				break;
			case NetOP.CL_PickupArtifact:
				ClientMsg_PickupArtifact.Receive(msg, connectionId);
				break;
			case NetOP.CL_BlenderGun:
				ClientMsg_BlenderGun.Receive(msg, connectionId);
				break;
			case NetOP.CL_FreezeRay:
				ClientMsg_FreezeRay.Receive(msg, connectionId);
				break;
			case NetOP.CL_Buy:
				ClientMsg_Buy.Receive(msg, connectionId);
				break;
			case NetOP.CL_Sell:
				ClientMsg_Sell.Receive(msg, connectionId);
				break;
			case NetOP.CL_RepairNPCShip:
				ClientMsg_RepairNPCShip.Receive(msg, connectionId);
				break;
			case NetOP.CL_WearHat:
				ClientMsg_WearHat.Receive(msg, connectionId);
				break;
			case NetOP.CL_Chisel:
				ClientMsg_Chisel.Receive(msg, connectionId);
				break;
			case NetOP.CL_ParticleAccelerator:
				ClientMsg_ParticleAccelerator.Receive(msg, connectionId);
				break;
			case NetOP.CL_NpcDeal:
				ClientMsg_NpcDeal.Receive(msg, connectionId);
				break;

			case NetOP.CL_ConsoleCommand_Give:
				ClientMsg_ConsoleCommand_Give.Receive(msg, connectionId);
				break;
			case NetOP.CL_ConsoleCommand_GiveMax:
				ClientMsg_ConsoleCommand_GiveMax.Receive(msg, connectionId);
				break;
			case NetOP.CL_ConsoleCommand_Cheat:
				ClientMsg_ConsoleCommand_Cheat.Receive(msg, connectionId);
				break;

			case NetOP.CL_JoinGame:
				ClientMsg_JoinGame.Receive(msg, connectionId);
				break;
			case NetOP.CL_Disconnect:
				ClientMsg_Disconnect.Receive(msg, connectionId);
				break;
			case NetOP.CL_AckWorldHeader:
				ClientMsg_AckWorldHeader.Receive(msg, connectionId);
				break;
			case NetOP.CL_AckWorldChunks:
				ClientMsg_AckWorldChunks.Receive(msg, connectionId);
				break;
			case NetOP.CL_Checksums:
				ClientMsg_Checksums.Receive(msg, connectionId);
				break;
			case NetOP.CL_Explosion:
				ClientMsg_Explosion.Receive(msg, connectionId);
				break;
		}

		RecvMessageCounts[(int)msg.OP]++;
	}

	public void Process(float delta, int tick)
	{
		// The transport is pumped before the pause check, so connections keep being serviced while
		// the game is paused.
		if (Transport != null)
			Transport.CustomUpdate();

		if(IsPaused)
			return;

		Game.World.Process(delta);

		// let the client simulate world if joining a host
		if(!Game.ClientIsSyncing)
			Simulation.Process(delta, tick);
	}

	/// <summary>
	/// Order matters: others are told first, then the player record, simulated state, avatar and
	/// cursor are removed, and the transport connection is released last.
	/// </summary>
	public static void OnClientDisconnected(int connectionId)
	{
		GD.Print($"Client {connectionId} disconnected.");

		// An unknown connection logs and returns before anything is removed, including the
		// transport-side connection.
		if(!Players.GetByConnectionId(connectionId, out var player))
		{
			GD.PrintErr("ClientMsg_Disconnect->Receive: couldn't find player by connection ID!");
			return;
		}

		ServerMsg_PlayerLeft.SendMessageToClients(connectionId);

		int playerId = player.PlayerId;

		Players.Remove(playerId);
		Eventlog.AddToHistory("Player " + player.Name + " has disconnected");

		// Their simulated state goes too, kept in the world header (with where they were) for the next save.
		if (Simulation.CurrentState.GetPlayerSnapshot(playerId, out SimPlayerSnapshot snapshot))
		{
			SaveData_Player saved = Game.SaveData_World.AddOrUpdatePlayer(snapshot);
			// The position is read here, before Avatars.Remove below destroys the avatar. Without
			// a live avatar, the saved position is left as AddOrUpdatePlayer set it.
			if (Avatars.GetAvatar(playerId) is Avatar avatar)
				saved.PlayerGlobalPosition = avatar.GlobalPosition;
			Simulation.CurrentState.PlayerSnapshots.Remove(snapshot);
		}

		Avatars.Remove(playerId); // Destroy their avatar
		Game.Cursors.Remove(playerId); // Destroy their cursor

		Transport.OnClientDisconnected(connectionId);
	}
}
