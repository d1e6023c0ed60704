/*
 * Tells every client that an explosion happened at a tile with a given radius and tick; Receive
 * only presents it. It calls GridFX.TEST at the tile and adds a grid mask of the message's radius
 * lasting 0.025 s. It then plays the explosion cue with no position and shakes the screen for 0.5
 * s at intensity 25. Finally it adds a one-second flash, far longer than the 0.025 s flashes of
 * the beam messages.
 */
using Godot;
using MessagePack;

namespace Atomcraft;

[System.Serializable]
[MessagePackObject(true)]
public class ServerMsg_Explosion : NetMsg
{
    // Properties:
    public Vector2I ExplosionTilePos;
    public int Radius;
    public int Tick;

    public ServerMsg_Explosion()
    {
        OP = (byte)NetOP.SV_Explosion;
    }

    public ServerMsg_Explosion(Vector2I explosionTilePos, int radius, int tick)
    {
        OP = (byte)NetOP.SV_Explosion;
        ExplosionTilePos = explosionTilePos;
        Radius = radius;
        Tick = tick;
    }

    public static void SendMessageToAll(Vector2I explosionTilePos, int radius, int tick)
    {
        Server.SendMessageToAll(new ServerMsg_Explosion(explosionTilePos, radius, tick));
    }

    public static void Receive(NetMsg msg)
    {
        if (msg is not ServerMsg_Explosion message)
        {
            GD.PrintErr("ServerMsg_Explosion->Receive: couldn't deserialize!");
            return;
        }

        GridFX.TEST(message.ExplosionTilePos);
        GridMasks.AddMask(new GridMaskSettings
        {
            TilePos = message.ExplosionTilePos,
            Radius = message.Radius,
            Lifetime = 0.025f
        });

        Audio.Play(AudioCueTypes.EXPLOSION);

        ScreenshakeManager.Apply(new ScreenshakeSettings
        {
            Duration = 0.5f,
            Intensity = 25f
        });

        Gameplay.AddFlashDuration(1f);
    }
}
