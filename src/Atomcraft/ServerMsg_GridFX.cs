/*
 * Sends a grid effect and its audio cue from the server to every client, stamped with a simulation
 * tick. Receive drops stale messages, then passes the settings to GridFX.AddEffect and plays the
 * cue by id.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_GridFX : NetMsg
{
    public int PlayerID;

    // Properties:
    public GridFXSettings Settings;

    public int AudioCueId;

    public int Tick;

    public ServerMsg_GridFX()
    {
        OP = (byte)NetOP.SV_GridFX;
    }

    public ServerMsg_GridFX(GridFXSettings settings, int audioCueId, int tick)
    {
        OP = (byte)NetOP.SV_GridFX;
        Settings = settings;
        AudioCueId = audioCueId;
        Tick = tick;
    }

    public static void SendMessageToAll(GridFXSettings settings, int audioCueId, int tick)
    {
        Server.SendMessageToAll(new ServerMsg_GridFX(settings, audioCueId, tick));
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_GridFX message)
        {
            GD.PrintErr("ServerMsg_GridFX->Receive: couldn't deserialize!");
            return;
        }

        // A message is stale when it is more than 10 ticks behind the local tick. At local tick
        // 100, tick 89 is skipped while tick 90 still plays.
        if (message.Tick < Simulation.CurrentState.Tick - 10)
        {
            GD.PrintErr(
                $"ServerMsg_GridFX->Receive: skipping message with tick {message.Tick}, current tick is {Simulation.CurrentState.Tick}");
            return;
        }

        GridFX.AddEffect(message.Settings);
        Audio.Play(message.AudioCueId);
    }
}
