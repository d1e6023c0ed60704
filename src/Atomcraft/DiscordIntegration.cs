using Godot;
using DiscordRPC;
using Newtonsoft.Json;

namespace Atomcraft;

public static class DiscordIntegration {
	public const string DISCORD_APP_ID = "YOUR_DISCORD_APP_ID";

	public static DiscordRpcClient Client = null;
	
	public static void Init() {
		Client = new DiscordRpcClient(DISCORD_APP_ID);
		Client.Initialize();
		UpdatePresence("In-Menu", "Playing Game");
	}
	
	/// <summary>
	/// Silently does nothing before Init or without a local save; the count shown is discovered
	/// elements against a fixed total of 118.
	/// </summary>
	public static void UpdatePresence() {
		if (Client == null || !Client.IsInitialized)
			return;
		
		SaveData_Player save = Game.LocalPlayerSaveData;
		if (save == null)
			return;
		
		string state = $"{save.ElementDiscovery.Count} / 118 Elements";
		Client.SetPresence(new RichPresence() {
			State = state,
			Assets = new Assets() {
				LargeImageKey = "rich_presence_logo",
				LargeImageText = "Atomcraft"
			},
		});
	}

	/// <summary>
	/// Only state is sent; details is accepted but not placed in the presence.
	/// </summary>
	public static void UpdatePresence(string details, string state) {
		if (Client == null || !Client.IsInitialized)
			return;
		
		Client.SetPresence(new RichPresence() {
			State = state,
			Assets = new Assets() {
				LargeImageKey = "rich_presence_logo",
				LargeImageText = "Atomcraft"
			},
		});
	}
	
	/// <summary>
	/// Disposes only an initialized client; Client keeps its reference afterwards.
	/// </summary>
	public static void Shutdown() {
		if (Client == null || !Client.IsInitialized)
			return;
		
		Client.Dispose();
	}
}
