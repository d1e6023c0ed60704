/*
 * Broadcasts that a player picked up an artifact, but only that player's own client acts on it.
 * Receive calls ArtifactDelegates.GiveArtifactToPlayer when the game is a logged-in client whose
 * local player id matches. On every other machine, including any that is not a logged-in client,
 * the message does nothing.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_PickedUpArtifact : NetMsg
{
    // Properties:
    public int ArtifactTypeId;
    public int PlayerId;
    public int Tick;

    public ServerMsg_PickedUpArtifact()
    {
        OP = (byte)NetOP.SV_PickedUpArtifact;
    }

    public ServerMsg_PickedUpArtifact(int artifactTypeId, int playerId, int tick)
    {
        OP = (byte)NetOP.SV_PickedUpArtifact;
        ArtifactTypeId = artifactTypeId;
        PlayerId = playerId;
        Tick = tick;
    }

    public static void SendMessageToAll(int artifactTypeId, int playerId, int tick)
    {
        Server.SendMessageToAll(new ServerMsg_PickedUpArtifact(artifactTypeId, playerId, tick));
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_PickedUpArtifact message)
        {
            GD.PrintErr("ServerMsg_PickedUpArtifact->Receive: couldn't deserialize!");
            return;
        }

        if (Game.IsLoggedInClient && Game.LocalPlayerId == message.PlayerId)
        {
            ArtifactDelegates.GiveArtifactToPlayer(message.PlayerId, message.ArtifactTypeId);
            return;
        }
    }
}
