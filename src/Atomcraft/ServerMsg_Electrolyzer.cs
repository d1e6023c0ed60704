/*
 * Carries an electrolyzer discharge from the server to every client, where it is shown as sparks,
 * a flash and sound. Receive draws a wavy spark line between the two tiles if the device setting
 * allows it. It then adds a short flash and queues two audio cues at the start tile. Last, when
 * the setting allows, it may add contact sparks at the end tile.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_Electrolyzer : NetMsg
{
    // Properties:
    public Vector2I StartTilePos;
    public Vector2I EndTilePos;
    public bool Explosion;
    public int Strength;
    public int Tick;

    public ServerMsg_Electrolyzer()
    {
        OP = (byte)NetOP.SV_Electrolyzer;
    }

    public ServerMsg_Electrolyzer(Vector2I startTilePos, Vector2I endTilePos, int strength, int tick)
    {
        OP = (byte)NetOP.SV_Electrolyzer;
        StartTilePos = startTilePos;
        EndTilePos = endTilePos;
        Strength = strength;
        Tick = tick;
    }

    public static void SendMessageToAll(Vector2I startTilePos, Vector2I endTilePos, int strength, int tick)
    {
        Server.SendMessageToAll(new ServerMsg_Electrolyzer(startTilePos, endTilePos, strength, tick));
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_Electrolyzer message)
        {
            GD.PrintErr("ServerMsg_Electrolyzer->Receive: couldn't deserialize!");
            return;
        }

        if (Game.DeviceSettings.ShowElectrodeSparks)
        {
            GD.RandRange(0, Mathf.Pi * 2);

            foreach (var pos in Utils.GetLinePos(message.StartTilePos.X, message.StartTilePos.Y, message.EndTilePos.X,
                         message.EndTilePos.Y))
            {
                // Skip out of bounds
                if (Simulation.OutOfBounds(pos))
                {
                    continue;
                }

                // dirPerp is dir turned 90 degrees, so the offset below pushes each spark sideways
                // off the straight beam.
                Vector2 dir = message.EndTilePos - message.StartTilePos;
                dir = dir.Normalized();
                Vector2 dirPerp = new(-dir.Y, dir.X);
                float timeTest = Time.GetTicksMsec() / 1000.0f;
                float posTest = (pos - message.StartTilePos).Length();
                // This is a sine of amplitude 5 tiles whose phase shifts with time, so the wiggle
                // runs along the beam. The distance from the start tile sets each tile's place on
                // the wave.
                float offset = Mathf.Sin((posTest + timeTest * -100) / Mathf.Pi) * 5;

                Vector2 tempDir = dirPerp * offset;

                float beamLength = (message.StartTilePos - message.EndTilePos).Length();
                // midWeight is 1 at the beam's middle and 0 at both ends. For a 20-tile beam, a
                // tile 5 from the start gets 1 - |5 - 10| / 10 = 0.5, which keeps the ends on the
                // electrodes.
                float midWeight = 1 - Mathf.Abs((posTest - beamLength * 0.5f) / (beamLength * 0.5f));

                // The Vector2I cast truncates the scaled sideways offset to whole tiles.
                Vector2I test = pos + (Vector2I)(tempDir * midWeight);

                Vector2 particleVelocity = new Vector2((float)GD.RandRange(-1, 1), (float)GD.RandRange(-1, 1))
                    .Normalized();
                float particleVelocityRange = 0f;
                // A range of 0 makes the random scale 0, so every spark stays still for its 0.04 s
                // lifetime.
                particleVelocity *= (float)GD.RandRange(0, particleVelocityRange);

                float particleLifetime = 0.04f;

                Color particleColor = Colors.LightYellow;

                GridFX.AddParticle(test, particleVelocity, Vector2.Zero, particleColor, particleLifetime);
            }
        }

        Gameplay.AddFlashDuration(0.025f);

        Audio.AddAudioEventForFrame(new AudioEvent()
        {
            PosX = message.StartTilePos.X, PosY = message.StartTilePos.Y, AudioCueTypeId = AudioCueTypes.ELECTROLYZER
        });

        Audio.AddAudioEventForFrame(new AudioEvent()
        {
            PosX = message.StartTilePos.X, PosY = message.StartTilePos.Y, AudioCueTypeId = AudioCueTypes.ELECTROLYZER_2
        });

        if (Game.DeviceSettings.ShowElectrodeSparks)
        {
            float length = 64;
            var direction = Vector2.Up * length;
            // Straight up 64 units, with X shifted by up to 32 either way, tilts the spark spray.
            direction.X += (float)GD.RandRange(-0.5, 0.5) * length;

            var r = RNG.Roll(message.EndTilePos, message.Tick);
            // Contact sparks appear only when the roll from the end tile and the tick is even.
            if (r % 2 == 0)
            {
                GridFX.AddContactSparks(message.EndTilePos, 1, direction);
            }
        }
    }
}
