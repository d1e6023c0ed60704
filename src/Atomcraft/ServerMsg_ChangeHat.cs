/*
 * Tells every peer that a player has changed headgear. The server broadcasts the player id and the
 * hat type name with SendMessageToAll. Receive finds that player's avatar, resolves the name
 * through Data.HatTypes and sets the avatar's headgear.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ServerMsg_ChangeHat : NetMsg
{
    public int PlayerId;
    public string HatTypeName;

    public ServerMsg_ChangeHat()
    {
        OP = (byte)NetOP.SV_ChangeHat;
    }

    /// <summary>
    /// consumerPlayerId is stored as PlayerId, the player whose avatar changes.
    /// </summary>
    public ServerMsg_ChangeHat(int consumerPlayerId, string hatTypeName)
    {
        OP = (byte)NetOP.SV_ChangeHat;
        PlayerId = consumerPlayerId;
        HatTypeName = hatTypeName;
    }

    public static void SendMessageToAll(int consumerPlayerId, string hatTypeName)
    {
        var msgToSend = new ServerMsg_ChangeHat(consumerPlayerId, hatTypeName);
        Server.SendMessageToAll(msgToSend);
    }

    public static void Receive(NetMsg _message)
    {
        var message = _message as ServerMsg_ChangeHat;
        if (message == null)
        {
            GD.PrintErr("ServerMsg_ChangeHat->Receive: couldn't deserialize!");
            return;
        }

        // Stops with a log if the avatar is missing or already freed, before the hat name is
        // looked up.
        Avatar avatar = Avatars.GetAvatar(message.PlayerId);

        if (!GodotObject.IsInstanceValid(avatar))
        {
            GD.PrintErr("ServerMsg_ChangeHat->Receive: no valid local avatar!");
            return;
        }

        // A name with no matching hat type leaves the avatar unchanged.
        HatType hatType = Data.HatTypes.Get(message.HatTypeName);
        if (hatType == null)
        {
            GD.PrintErr("ServerMsg_ChangeHat->Receive: no valid hat type for name " + message.HatTypeName + "!");
            return;
        }

        avatar.SetHeadgear(hatType);
        // The toolbox shows the local player's hat only.
        if (avatar.IsLocalAvatar)
            ToolboxWindow.SetHeadgear(hatType);
    }
}
