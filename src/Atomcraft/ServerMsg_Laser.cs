/*
 * Broadcasts a laser shot from the server and renders it on each client. Receive queues a laser
 * audio cue at the start tile. It places a short-lived particle, coloured by the shot's strength,
 * on every in-bounds tile of a line of the given width. It adds a brief flash, and when the shot
 * is flagged as an explosion, it may add contact sparks at the end tile.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_Laser : NetMsg
{
    // Properties:
    public Vector2I StartTilePos;
    public Vector2I EndTilePos;
    public bool Explosion;
    public int Strength;
    public int Width;
    public int Tick;

    public ServerMsg_Laser()
    {
        OP = (byte)NetOP.SV_Laser;
    }

    public ServerMsg_Laser(Vector2I startTilePos, Vector2I endTilePos, bool explosion, int strength, int width,
        int tick)
    {
        OP = (byte)NetOP.SV_Laser;
        StartTilePos = startTilePos;
        EndTilePos = endTilePos;
        Explosion = explosion;
        Strength = strength;
        Width = width;
        Tick = tick;
    }

    public static void SendMessageToAll(Vector2I startTilePos, Vector2I endTilePos, bool explosion, int strength,
        int width, int tick)
    {
        Server.SendMessageToAll(new ServerMsg_Laser(startTilePos, endTilePos, explosion, strength, width, tick));
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_Laser message)
        {
            GD.PrintErr("ServerMsg_Laser->Receive: couldn't deserialize!");
            return;
        }

        Audio.AddAudioEventForFrame(new AudioEvent()
        {
            PosX = message.StartTilePos.X, PosY = message.StartTilePos.Y, AudioCueTypeId = AudioCueTypes.LASER
        });

        foreach (var pos in Utils.GetLinePos(message.StartTilePos.X, message.StartTilePos.Y, message.EndTilePos.X,
                     message.EndTilePos.Y, message.Width))
        {
            // Skip out of bounds
            if (Simulation.OutOfBounds(pos))
            {
                continue;
            }

            var particleVelocity = new Vector2((float)GD.RandRange(-1, 1), (float)GD.RandRange(-1, 1)).Normalized();
            float particleVelocityRange = 0f;
            // A range of 0 makes the random scale 0, so every particle is still and the beam shows
            // as a steady line for 0.04 s.
            particleVelocity *= (float)GD.RandRange(0, particleVelocityRange);

            float particleLifetime = 0.04f;

            // Laser.GetColor picks the colour from the strength alone, so all tiles of one shot
            // share a colour.
            var particleColor = Laser.GetColor(message.Strength);

            GridFX.AddParticle(pos, particleVelocity, Vector2.Zero, particleColor, particleLifetime);
        }

        Gameplay.AddFlashDuration(0.025f);

        if (message.Explosion)
        {
            float strengthRatio = Mathf.Clamp(message.Strength, 1, 10) / 10f;

            float length = 64;
                
            var direction = Vector2.Up * length;
            // The spray starts straight up at 64 units, and its X is shifted by up to 32 either
            // way. GD.RandRange picks that shift separately on each client.
            direction.X += (float)GD.RandRange(-0.5, 0.5) * length;

            var r = RNG.Roll(message.EndTilePos, message.Tick);
            // Sparks appear only when the roll from the end tile and tick is even.
            if (r % 2 == 0)
            {
                GridFX.AddContactSparks(message.EndTilePos, 1, direction);
            }
        }
    }
}
