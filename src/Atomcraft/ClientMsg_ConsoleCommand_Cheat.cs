/*
 * Sends a raw cheat string to the server, whose Receive turns on Cheats.FreeMode when the string
 * is exactly "free".
 */
using Godot;
using MessagePack;
using System;

namespace Atomcraft;

/// <summary>
/// Console command msg: /cheat ...
/// </summary>
[Serializable]
[MessagePackObject(true)]
public class ClientMsg_ConsoleCommand_Cheat : NetMsg
{
    public string CheatCommand;

    public ClientMsg_ConsoleCommand_Cheat()
    {
        OP = NetOP.CL_ConsoleCommand_Cheat;
    }

    public ClientMsg_ConsoleCommand_Cheat(string cheatCommand)
    {
        OP = NetOP.CL_ConsoleCommand_Cheat;
        CheatCommand = cheatCommand;
    }

    public static void SendMessage(string cheatCommand)
    {
        Client.SendMessage(new ClientMsg_ConsoleCommand_Cheat(cheatCommand), false);
    }

    public static void Receive(NetMsg msg, int connectionID)
    {
        var message = (ClientMsg_ConsoleCommand_Cheat)msg;
        if (message == null)
        {
            GD.PrintErr("ClientMsg_ConsoleCommand_Cheat->Receive: couldn't deserialize!");
            return;
        }

        // The comparison is ordinal and case-sensitive, so "Free" or " free" do nothing. No other
        // command is recognised, and nothing here ever sets FreeMode back to false.
        if (message.CheatCommand == "free")
        {
            Cheats.FreeMode = true;
        }
    }
}
