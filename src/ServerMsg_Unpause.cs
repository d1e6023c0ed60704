/*
 * Resumes a paused client. The server stamps its current simulation tick into the message, and the
 * client copies that tick into its own state before unpausing, so both continue from the same
 * tick.
 */
using Atomcraft;
using MessagePack;
using System;
using static GlobalUtils;
using Godot;

[MessagePackObject(true)]
[Serializable]
public class ServerMsg_Unpause : NetMsg
{
    public int Tick;

    public ServerMsg_Unpause() { OP = NetOP.SV_Unpause; }
    /// <summary>
    /// The bool is never read; it only separates this tick-stamping constructor from the
    /// parameterless one used for deserialization.
    /// </summary>
    public ServerMsg_Unpause(bool notForDeserialization) { OP = NetOP.SV_Unpause; Tick = Simulation.CurrentState.Tick; }

    public static void SendMessage(int _connectionID) => Server.SendMessageToClients(new ServerMsg_Unpause(true), _connectionID);

    public static void Receive(NetMsg _message)
    {
        ServerMsg_Unpause msg = (ServerMsg_Unpause)_message;

        if (msg == null)
        {
            GD.PrintErr("ServerMsg_Unpause->Receive: couldn't deserialize!");
            return;
        }

        Simulation.CurrentState.Tick = msg.Tick;
        Game.Server.SetPaused(false);
    }
}
