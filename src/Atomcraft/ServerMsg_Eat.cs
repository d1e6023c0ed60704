/*
 * Broadcasts from the server to every peer that a player has eaten, along with the resulting
 * HealthChange. Receive finds that player's avatar, lets it apply the change through CL_Eat and
 * refreshes the toolbar HUD.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_Eat : NetMsg
{
    public int PlayerId;
    public HealthChange HealthChange;

    public ServerMsg_Eat()
    {
        OP = (byte)NetOP.SV_Eat;
    }

    public ServerMsg_Eat(int consumerPlayerId, HealthChange healthChange)
    {
        OP = (byte)NetOP.SV_Eat;
        PlayerId = consumerPlayerId;
        HealthChange = healthChange;
    }

    public static void SendMessageToAll(int consumerPlayerId, HealthChange healthChange)
    {
        var msgToSend = new ServerMsg_Eat(consumerPlayerId, healthChange);
        Server.SendMessageToAll(msgToSend);
    }

    public static void Receive(NetMsg _message)
    {
        var message = _message as ServerMsg_Eat;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_Eat->Receive: couldn't deserialize!");
            return;
        }

        Avatar avatar = Avatars.GetAvatar(message.PlayerId);

        // IsInstanceValid also catches an avatar node that has been freed, not only a null lookup.
        if (!GodotObject.IsInstanceValid(avatar))
        {
            GD.PrintErr("ServerMsg_Eat->Receive: no valid local avatar!");
            return;
        }

        avatar.CL_Eat(message.HealthChange);
        // Refreshed after CL_Eat so that the HUD reads the updated state.
        ToolbarHUD.Refresh();
    }
}
