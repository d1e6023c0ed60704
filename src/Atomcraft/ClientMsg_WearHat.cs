/*
 * Carries a request to wear a hat as a SimInput with the WearHat command, the hat type name and
 * the inventory slot it comes from. Unlike the upgrade message, SendMessage always goes through
 * Client.SendMessage. Receive checks the message and its SimInput, replaces PlayerID with the
 * connection's player and hands the input to the simulation.
 */
using System;
using Godot;
using MessagePack;

namespace Atomcraft;

[Serializable]
[MessagePackObject(keyAsPropertyName: true)]
public class ClientMsg_WearHat : NetMsg
{
    public SimInput SimInput;

    public ClientMsg_WearHat()
    {
        OP = (byte)NetOP.CL_WearHat;
    }

    public ClientMsg_WearHat(SimInput simInput)
    {
        OP = (byte)NetOP.CL_WearHat;
        SimInput = simInput;
    }

    public static void SendMessage(string hatTypeName, int inventorySlotId, int serverPlayerId, int tick)
    {
        var message = new ClientMsg_WearHat(new SimInput()
        {
            Command = SimCommand.WearHat,
            Name = hatTypeName,
            InventorySlotId= inventorySlotId,
            PlayerID = serverPlayerId,
            Tick = tick
        });
        Client.SendMessage(message, false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = msg as ClientMsg_WearHat;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_WearHat->Receive: couldn't deserialize!");
            return;
        }

        if (message.SimInput == null)
        {
            GD.PrintErr("ClientMsg_WearHat->Receive: missing sim input!");
            return;
        }

        int playerId = Players.GetPlayerIdFromConnectionID(connectionID);
        if (playerId == -1)
        {
            GD.PrintErr($"ClientMsg_WearHat->Receive: no player for connection {connectionID}");
            return;
        }

        // The player id sent by the client is discarded in favour of the one bound to the
        // connection.
        message.SimInput.PlayerID = playerId;
        Simulation.ReceiveSimInput(message.SimInput);
    }
}
