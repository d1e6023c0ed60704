using Godot;
using MessagePack;

namespace Atomcraft;

// Sent by the server to client(s) when they are logged in

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_LoggedIn : NetMsg
{
    // Properties:
    public int Tick;

    public ServerMsg_LoggedIn()
    {
        OP = (byte)NetOP.SV_LoggedIn;
    }

    // constructor with notForDeserialization to avoid needing to pass in tick
    public ServerMsg_LoggedIn(bool notForDeserialization)
    {
        OP = (byte)NetOP.SV_LoggedIn;
        Tick = Simulation.CurrentState.Tick;
    }

    public static void SendMessage(int _connectionID)
    {
        Server.SendMessage(new ServerMsg_LoggedIn(notForDeserialization: true), _connectionID);
    }

    public static void Receive(NetMsg _message)
    {
        if (_message is not ServerMsg_LoggedIn message)
        {
            GD.PrintErr("ServerMsg_LoggedIn->Receive: couldn't deserialize!");
            return;
        }

        // Sync the tick to the server
        Simulation.CurrentState.Tick = message.Tick;

        // Clears the pause set while a player was syncing.
        Game.Server.SetPaused(false);

        Game.ClientIsSyncing = false;

        // The login step moves to LoggedIn before the UI switches pages.
        Client.SetLoginStep(ClientLoginStep.LoggedIn);

        ToolbarHUD.Refresh();

        // Go to the gameplay page
        Game.UI.SetUIPage(PageId.Gameplay);

        // The client's session is active from here, as a host's is once started (Session.Start).
        Game.SessionActive = true;
    }
}
