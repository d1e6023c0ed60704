/*
 * Starts a client's world sync. The server sends only the planet type ID, resolved from its
 * world's base name, and the client rebuilds an empty world of that size. On receipt the client
 * pauses its local server, writes a minimal world header, sizes the field arrays and marks every
 * 64-cell chunk as lacking valid data. It then acknowledges the header so the sync can continue.
 */
using Atomcraft;
using MessagePack;
using System;
using static GlobalUtils;
using Godot;

[MessagePackObject(true)]
[Serializable]
public class ServerMsg_WorldHeader : NetMsg
{
    public int PlanetTypeId;

    public ServerMsg_WorldHeader() { OP = NetOP.SV_WorldHeader; }

    public static void SendMessage(SaveData_World worldHeader, int _connectionID)
    {
        ServerMsg_WorldHeader msg = new ServerMsg_WorldHeader();
        msg.PlanetTypeId = PlanetTypes.GetIdByBaseName(worldHeader.PlanetTypeBaseName);
        Server.SendMessage(msg, _connectionID);
    }

    public static void Receive(NetMsg _message)
    {
        GD.Print("ServerMsg_WorldHeader->Receive: received world header message from server");
        ServerMsg_WorldHeader msg = (ServerMsg_WorldHeader)_message;

        if (msg == null)
        {
            GD.PrintErr("ServerMsg_WorldHeader->Receive: couldn't deserialize!");
            return;
        }

        PlanetType planetType = PlanetTypes.Get(msg.PlanetTypeId);
        if (planetType == null)
        {
            GD.PrintErr($"ServerMsg_WorldHeader->Receive: couldn't get planet type by id {msg.PlanetTypeId}!");
            return;
        }

        Game.UI.OnClientBeginsSyncing(Game.LocalProfile.PlayerName);
        Game.ClientIsSyncing = true;
        // The local server stays paused from here until an unpause message arrives from the
        // server.
        Game.Server.SetPaused(true);

        SaveData_World worldSaveData = new SaveData_World();
        worldSaveData.PlanetTypeBaseName = planetType.BaseName;
        worldSaveData.PlanetsDiscovered = new System.Collections.Generic.List<string>() { worldSaveData.PlanetTypeBaseName };
        // The local player's save data lives in the header, as on the host.
        worldSaveData.Players = new System.Collections.Generic.List<SaveData_Player>() { new SaveData_Player() { PlayerName = Game.LocalProfile.PlayerName } };

        Game.LoadWorldHeaderData(worldSaveData);
        FileManager.SaveWorldHeader(worldSaveData);

        int worldWidth = planetType.WidthInCells;
        int worldHeight = planetType.HeightInCells;
        // Both maps are flat arrays holding one short per cell, so a 256 by 128 world gives 32768
        // entries each; they start zeroed.
        Simulation.CurrentState.Field.MaterialTypeIdMap = new short[worldWidth * worldHeight];
        Simulation.CurrentState.Field.HeatMap = new short[worldWidth * worldHeight];
        Simulation.RefreshChunkOrigins();

        Client.Background.Load(planetType);
        Boundaries.Update(Simulation.WorldSize);

        Simulation.HasValidChunkData = new System.Collections.Generic.Dictionary<Vector2I, bool>();
        // Chunk origins step by 64 on each axis. A 256 by 128 world gives x values 0, 64, 128 and
        // 192 and y values 0 and 64, which makes eight entries. A width of 100 still adds origin
        // 64 for the partial chunk.
        for (int x = 0; x < worldWidth; x += 64)
        {
            for (int y = 0; y < worldHeight; y += 64)
            {
                Vector2I chunkOrigin = new Vector2I(x, y);
                Simulation.HasValidChunkData.Add(chunkOrigin, false);
            }
        }

        // The acknowledgement is sent only after the empty world is in place.
        ClientMsg_AckWorldHeader.SendMessage();
    }
}
