/*
 * Broadcasts the outcome of a player's NPC trade and updates the NPC window on every client. The
 * message carries the player id, an emote and the transaction type. Receive logs a line for buy,
 * sell or ship repair, then plays the emote in NPCWindow and refreshes the window.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_NPCTransaction : NetMsg
{
    // Properties:
    public int PlayerId;
    public NpcEmote EmoteType;
    public NPCTransactionType TransactionType;

    public ServerMsg_NPCTransaction()
    {
        OP = (byte)NetOP.SV_NPCTransaction;
    }

    public ServerMsg_NPCTransaction(int consumerPlayerId, NpcEmote emoteType, NPCTransactionType transactionType)
    {
        OP = (byte)NetOP.SV_NPCTransaction;
        PlayerId = consumerPlayerId;
        EmoteType = emoteType;
        TransactionType = transactionType;
    }

    public static void SendMessageToAll(int consumerPlayerId, NpcEmote emoteType, NPCTransactionType transactionType)
    {
        Server.SendMessageToAll(new ServerMsg_NPCTransaction(consumerPlayerId, emoteType, transactionType));
    }

    public static void Receive(NetMsg _message)
    {
        if (_message is not ServerMsg_NPCTransaction message)
        {
            GD.PrintErr("ServerMsg_NPCTransaction->Receive: couldn't deserialize!");
            return;
        }

        // A transaction type other than these three logs nothing but still reaches the emote and
        // refresh below.
        if (message.TransactionType == NPCTransactionType.Buy)
        {
            // Handle buy transaction
            GD.Print($"ServerMsg_NPCTransaction: Player {message.PlayerId} bought an item from an NPC.");
        }
        else if (message.TransactionType == NPCTransactionType.Sell)
        {
            // Handle sell transaction
            GD.Print($"ServerMsg_NPCTransaction: Player {message.PlayerId} sold an item to an NPC.");
        }
        else if (message.TransactionType == NPCTransactionType.RepairShip)
        {
            // Handle repair ship transaction
            GD.Print($"ServerMsg_NPCTransaction: Player {message.PlayerId} repaired their ship at an NPC.");
        }

        // The emote and refresh run on every client for every transaction, whatever player the
        // message names.
        NPCWindow.Emote(message.EmoteType);
        NPCWindow.Refresh();
    }
}
