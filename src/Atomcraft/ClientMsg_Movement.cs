/*
 * Carries an avatar's input frame and position between client and host. SendMessage tags the
 * message with the local player id. Receive applies the input frame to the named avatar in every
 * session, while only non-Client sessions also overwrite the avatar's position from the message
 * and relay it through ServerMsg_Movement.
 */
using System;
using Godot;
using MessagePack;
using Newtonsoft.Json;

namespace Atomcraft
{
    [MessagePackObject(true)]
    [Serializable]
    public class ClientMsg_Movement : NetMsg
    {
        public int PlayerId;
        public InputFrame InputFrame;
        public Vector2 GlobalPosition;

        public ClientMsg_Movement()
        {
            OP = NetOP.CL_Movement;
        }

        public ClientMsg_Movement(int playerId, InputFrame inputFrame, Vector2 globalPosition)
        {
            OP = NetOP.CL_Movement;
            PlayerId = playerId;
            InputFrame = inputFrame;
            GlobalPosition = globalPosition;
        }

        public static void SendMessage(InputFrame inputFrame, Vector2 globalPosition)
        {
            // A client's copy moves its own avatar (Receive leaves the position to the host).
            Client.SendMessage(new ClientMsg_Movement(Avatars.LocalPlayerId, inputFrame, globalPosition), true);
        }

        //Can be received by server and clients
        public static void Receive(NetMsg msg, int connectionID)
        {
            var thisMsg = (ClientMsg_Movement)msg;
            if (thisMsg == null)
            {
                GD.PrintErr("ClientMsg_Movement->Receive: couldn't deserialize!");
                return;
            }
            // The avatar is chosen by the id carried in the message, not by the connection it
            // arrived on.
            int avatarId = thisMsg.PlayerId;
            Avatar avatar = Avatars.GetAvatar(avatarId);
            // IsInstanceValid is false for a null reference and for a freed Godot object, so
            // either one ends the handling.
            if (!Godot.GodotObject.IsInstanceValid(avatar))
            {
                GD.PrintErr($"ClientMsg_Movement->Receive: couldn't get avatar by connection id {connectionID}!");
                return;
            }

            avatar.SetInputFrame(thisMsg.InputFrame);

            if (Game.Session.SessionType != SessionType.Client)
            {
                avatar.GlobalPosition = thisMsg.GlobalPosition; //only server updates avatar position through network
                // Relays the position that was just assigned, so it equals the position received.
                ServerMsg_Movement.RelayToClients(thisMsg.InputFrame, avatar.GlobalPosition, avatarId, connectionID);
            }
        }

    }
}
