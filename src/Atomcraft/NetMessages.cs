/*
 * Defines the abstract base of all network messages, with a MessagePack union list tagging each
 * client and server message subclass with an integer key, and helpers to turn messages into bytes
 * and back. SerializeEvent uses the typeless serializer, which writes the runtime type name ahead
 * of the payload. TryDeserializeMessage reads that header, accepts only concrete NetMsg
 * subclasses, deserializes the rest as that type and logs and returns null on any failure.
 */
using System;
using System.Runtime.Serialization;
using Godot;
using MessagePack;
using MessagePack.Formatters;

// ------------------------------------------------------------------------
// IMPORTANT!!! NEVER change the order of the messages below, ONLY add to the end of the list.
// ------------------------------------------------------------------------

namespace Atomcraft;

#region CLIENTMSG

// Client and server messages share this one base and key space; keys 22 and 42 to 45 are not
// assigned.
[Serializable]
[MessagePackObject(keyAsPropertyName: true),
 Union(0, typeof(ClientMsg_AckWorldChunks)),
 Union(1, typeof(ClientMsg_AckWorldHeader)),
 Union(2, typeof(ClientMsg_BuyPixels)),
 Union(3, typeof(ClientMsg_Checksums)),
 Union(4, typeof(ClientMsg_ConsoleCommand_Give)),
 Union(5, typeof(ClientMsg_ConsoleCommand_GiveMax)),
 Union(6, typeof(ClientMsg_Craft)),
 Union(7, typeof(ClientMsg_Cursor)),
 Union(8, typeof(ClientMsg_Disconnect)),
 Union(9, typeof(ClientMsg_DrawLine)),
 Union(10, typeof(ClientMsg_Eat)),
 Union(11, typeof(ClientMsg_Eventlog)),
 Union(12, typeof(ClientMsg_GetLine)),
 Union(13, typeof(ClientMsg_GetMultiple)),
 Union(14, typeof(ClientMsg_Helmet)),
 Union(15, typeof(ClientMsg_Interact)),
 Union(16, typeof(ClientMsg_JoinGame)),
 Union(17, typeof(ClientMsg_Movement)),
 Union(18, typeof(ClientMsg_Ping)),
 Union(19, typeof(ClientMsg_PutAI)),
 Union(20, typeof(ClientMsg_PutMultiple)),
 Union(21, typeof(ClientMsg_Respawn)),
 Union(23, typeof(ServerMsg_ChunkData)),
 Union(24, typeof(ServerMsg_ChunkUpdate)),
 Union(25, typeof(ServerMsg_ChunkUpdates)),
 Union(26, typeof(ServerMsg_Cursor)),
 Union(27, typeof(ServerMsg_DenyJoinGame)),
 Union(28, typeof(ServerMsg_Eat)),
 Union(29, typeof(ServerMsg_Eventlog)),
 Union(30, typeof(ServerMsg_Helmet)),
 Union(31, typeof(ServerMsg_Inventory)),
 Union(32, typeof(ServerMsg_LoggedIn)),
 Union(33, typeof(ServerMsg_Movement)),
 Union(34, typeof(ServerMsg_OnJoinGame)),
 Union(35, typeof(ServerMsg_PlayerJoined)),
 Union(36, typeof(ServerMsg_PlayerLeft)),
 Union(37, typeof(ServerMsg_PlayerRespawned)),
 Union(38, typeof(ServerMsg_Pong)),
 Union(39, typeof(ServerMsg_SessionEnded)),
 Union(40, typeof(ServerMsg_Unpause)),
 Union(41, typeof(ServerMsg_WorldHeader)),

    #region V.070

 Union(46, typeof(ClientMsg_Chisel)),
 Union(47, typeof(ClientMsg_Mine)),
 Union(48, typeof(ClientMsg_Build)),
 Union(49, typeof(ClientMsg_Explosion)),
 Union(50, typeof(ServerMsg_Explosion)),
 Union(51, typeof(ServerMsg_GridFX)),
 Union(52, typeof(ClientMsg_Laser)),
 Union(53, typeof(ServerMsg_Laser)),
 Union(54, typeof(ClientMsg_Upgrade)),
 Union(55, typeof(ServerMsg_Upgrade)),
 Union(56, typeof(ClientMsg_LaunchRocket)),
 Union(57, typeof(ServerMsg_RocketSpawned)),

    #endregion

    #region V.080

 Union(58, typeof(ClientMsg_EditorPaintbrush)),
 Union(59, typeof(ClientMsg_EditorLineTool)),
 Union(60, typeof(ClientMsg_EditorRectangleTool)),
 Union(61, typeof(ClientMsg_EditorCircleTool)),
 Union(62, typeof(ClientMsg_Fill)),
 Union(63, typeof(ClientMsg_Firestarter)),
 Union(64, typeof(ClientMsg_Crowbar)),
 Union(65, typeof(ClientMsg_Electrolyzer)),
 Union(66, typeof(ClientMsg_SortInventory)),
 Union(67, typeof(ClientMsg_QuestStep)),
 Union(68, typeof(ClientMsg_PickupArtifact)),
 Union(69, typeof(ServerMsg_PickedUpArtifact)),
 Union(70, typeof(ClientMsg_Recipe)),

    #endregion

    #region V.090

 Union(71, typeof(ClientMsg_ConsoleCommand_Cheat)),
 Union(72, typeof(ClientMsg_BlenderGun)),
 Union(73, typeof(ClientMsg_FreezeRay)),

    #endregion

    #region V.100

 Union(74, typeof(ClientMsg_Buy)),
 Union(75, typeof(ClientMsg_Sell)),
 Union(76, typeof(ClientMsg_RepairNPCShip)),

    #endregion
    
    #region V.120

 Union(77, typeof(ClientMsg_WearHat)),
 Union(78, typeof(ClientMsg_ParticleAccelerator)),

    #endregion
]
public abstract class NetMsg
{

    public NetMsg()
    {
        // Every message starts with OP zero; the public setter lets it be changed afterwards.
        OP = 0;
    }
    
    // Base size is zero; subclasses may override it.
    public virtual int SizeInBytes
    {
        get { return 0; }
    }

    public byte OP {get; set;}

    public void Send(int _connectionID = -1)
    {
    }

}

#endregion

public static class NetUtils
{
    public static byte[] SerializeEvent(object _data)
    {
        // The typeless serializer prefixes the payload with an extension header holding the type
        // name, which DeserializeNetMsg reads back.
        return MessagePackSerializer.Typeless.Serialize(_data);
    }

    public static T DeserializeEvent<T>(byte[] _data)
    {
        // Uses the default options rather than the typeless ones, so the caller must name the
        // concrete type T.
        return MessagePackSerializer.Deserialize<T>(_data);
    }
    
    public static NetMsg TryDeserializeMessage(byte[] _data, NetworkSide _networkSide)
    {
        // Never throws: every exception from DeserializeNetMsg is logged with the network side's
        // abbreviation and turned into null.
        NetMsg result = null;
        try
        {
            result = DeserializeNetMsg(_data);
        }
        catch (SerializationException e)
        {
            GD.PrintErr($"{Utils.GetAbbrev(_networkSide)} COULDN'T DESERIALIZE MESSAGE: {e}");
            return null;
        }
        catch (Exception e)
        {
            // Catches anything else, such as MessagePack read errors or a rejected type, with a
            // different log prefix but the same null result.
            GD.PrintErr($"{Utils.GetAbbrev(_networkSide)} EXCEPTION ON MESSAGE: {e}");
            return null;
        }
        return result;
    }

    // MessagePack's extension code for typeless values (its own constant is internal).
    private const sbyte TypelessFormatterTypeCode = 100;

    private static NetMsg DeserializeNetMsg(byte[] _data)
    {
        var reader = new MessagePackReader(_data);
        // A nil payload gives null with no log, the same result callers see for a failure.
        if (reader.TryReadNil())
        {
            return null;
        }
        ExtensionHeader header = reader.ReadExtensionFormatHeader();
        // Only extension code 100 carries a type name; any other code leaves type null and is
        // rejected below. GetType with false returns null for an unknown name instead of throwing.
        Type type = header.TypeCode == TypelessFormatterTypeCode ? Type.GetType(reader.ReadString(), false) : null;
        // Rejects abstract types and anything not derived from NetMsg, so only concrete message
        // classes are ever built from a payload.
        if (type == null || type.IsAbstract || !typeof(NetMsg).IsAssignableFrom(type))
        {
            throw new MessagePackSerializationException("Unexpected message type.");
        }
        // Deserializes the remainder after the type header as the resolved concrete type, with the
        // typeless options SerializeEvent wrote it with (they read plain values such as Vector2).
        return (NetMsg) MessagePackSerializer.Deserialize(type, reader.Sequence.Slice(reader.Position), MessagePackSerializer.Typeless.DefaultOptions);
    }
}
