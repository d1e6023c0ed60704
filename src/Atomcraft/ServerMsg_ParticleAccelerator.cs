/*
 * Broadcasts a particle accelerator beam and draws it on each client as a flickering line coloured
 * by beam type. Receive queues a laser cue at the start tile. It places a still particle lasting
 * 0.04 s on each in-bounds tile of the line of the given width. Each particle is coloured by
 * GetLaserColor from its distance to the start and the message tick, and the method ends with a
 * short flash.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_ParticleAccelerator : NetMsg
{
    // Properties:
    public Vector2I StartTilePos;
    public Vector2I EndTilePos;
    public int Width;
    public int Tick;
    public ParticleAcceleratorBeamType BeamType;

    public ServerMsg_ParticleAccelerator()
    {
        OP = (byte)NetOP.SV_ParticleAccelerator;
    }

    public ServerMsg_ParticleAccelerator(Vector2I startTilePos, Vector2I endTilePos, int width,
        ParticleAcceleratorBeamType beamType, int tick)
    {
        OP = (byte)NetOP.SV_ParticleAccelerator;
        StartTilePos = startTilePos;
        EndTilePos = endTilePos;
        Width = width;
        BeamType = beamType;
        Tick = tick;
    }

    public static void SendMessageToAll(Vector2I startTilePos, Vector2I endTilePos, int width,
        ParticleAcceleratorBeamType beamType, int tick)
    {
        Server.SendMessageToAll(
            new ServerMsg_ParticleAccelerator(startTilePos, endTilePos, width, beamType, tick));
    }

    /// <summary>
    /// Alpha is the wave 0.5 + 0.5·sin(-1.6·tick + 0.5·distance), which lies in 0..1, times the
    /// envelope |sin(0.1·tick)|. The beam type sets only the hue, with white for any other type. At
    /// tick 0 the envelope is 0, so the whole beam is transparent. It returns to 0 about every 31.4
    /// ticks (π / 0.1).
    /// </summary>
    static Color GetLaserColor(int distance, int tick, ParticleAcceleratorBeamType beamType)
    {
        float flash = 0.5f + 0.5f * Mathf.Sin(-tick * 1.6f + distance * 0.5f);
        flash *= Mathf.Abs(Mathf.Sin(tick * 0.1f));

        switch (beamType)
        {
            case ParticleAcceleratorBeamType.Proton:
                return new Color(1, 0, 0, flash);
            case ParticleAcceleratorBeamType.Neutron:
                return new Color(0.2f, 0.2f, 1, flash);
            case ParticleAcceleratorBeamType.AlphaParticle:
                return new Color(0, 1, 0, flash);
            default:
                return new Color(1, 1, 1, flash);
        }
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_ParticleAccelerator message)
        {
            GD.PrintErr("ServerMsg_ParticleAccelerator->Receive: couldn't deserialize!");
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
            particleVelocity *= (float)GD.RandRange(0, particleVelocityRange);

            float particleLifetime = 0.04f;

            // Distance is the straight-line length from the start tile, truncated to int. Tiles at
            // 3.1 and 3.9 both use 3 and so share a phase.
            var particleColor = GetLaserColor((int)(pos - message.StartTilePos).Length(), message.Tick, message.BeamType);

            GridFX.AddParticle(pos, particleVelocity, Vector2.Zero, particleColor, particleLifetime);
        }

        Gameplay.AddFlashDuration(0.025f);
    }
}
