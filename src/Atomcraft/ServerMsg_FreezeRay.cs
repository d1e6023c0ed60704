/*
 * Broadcasts a freeze-ray shot from the server and draws it on each client. Receive queues a laser
 * audio cue at the start tile. It then spawns one cyan particle on each in-bounds tile of the
 * single-width line between the two tiles, and adds a 0.025 s flash.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_FreezeRay : NetMsg
{
    // Properties:
    public Vector2I StartTilePos;
    public Vector2I EndTilePos;
    public bool Explosion;
    public int Strength;
    public int Tick;

    public ServerMsg_FreezeRay()
    {
        OP = (byte)NetOP.SV_FreezeRay;
    }

    public ServerMsg_FreezeRay(Vector2I startTilePos, Vector2I endTilePos, bool explosion, int strength, int tick)
    {
        OP = (byte)NetOP.SV_FreezeRay;
        StartTilePos = startTilePos;
        EndTilePos = endTilePos;
        Explosion = explosion;
        Strength = strength;
        Tick = tick;
    }

    public static void SendMessageToAll(Vector2I startTilePos, Vector2I endTilePos, bool explosion, int strength,
        int tick)
    {
        Server.SendMessageToAll(new ServerMsg_FreezeRay(startTilePos, endTilePos, explosion, strength, tick));
    }

    public static void Receive(NetMsg net_msg)
    {
        if (net_msg is not ServerMsg_FreezeRay message)
        {
            GD.PrintErr("ServerMsg_FreezeRay->Receive: couldn't deserialize!");
            return;
        }

        Audio.AddAudioEventForFrame(new AudioEvent()
        {
            PosX = message.StartTilePos.X, PosY = message.StartTilePos.Y, AudioCueTypeId = AudioCueTypes.LASER
        });

        foreach (var pos in Utils.GetLinePos(message.StartTilePos.X, message.StartTilePos.Y, message.EndTilePos.X,
                     message.EndTilePos.Y))
        {
            // Skip out of bounds
            if (Simulation.OutOfBounds(pos))
            {
                continue;
            }

            // A random point in the square from -1 to 1 is normalized, then scaled by a random
            // amount from 0 to 4. This gives each particle its own direction and a speed between 0
            // and 4.
            var particleVelocity = new Vector2((float)GD.RandRange(-1, 1), (float)GD.RandRange(-1, 1)).Normalized();
            float particleVelocityRange = 4;
            particleVelocity *= (float)GD.RandRange(0, particleVelocityRange);

            // Particles last 0.15 s, almost four times the laser's 0.04 s, so the freeze trail
            // lingers on screen.
            float particleLifetime = 0.15f;

            var particleColor = Colors.Cyan;

            GridFX.AddParticle(pos, particleVelocity, Vector2.Zero, particleColor, particleLifetime);
        }

        Gameplay.AddFlashDuration(0.025f);
    }
}
