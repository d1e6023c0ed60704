/*
 * Defines integer codes for the messages exchanged between client and server, as constants in a
 * static class. CL_ codes are sent by the client and SV_ codes by the server. The codes fall into
 * bands: ping 1–2, client simulation 11–61, server simulation 100–121, connection 150–157, world
 * joining 200–209 and world leaving 250–252. The numbering has gaps, so nothing can assume codes
 * are contiguous.
 */
using System.Runtime.InteropServices;

//Describes different messages that can be sent between the client and the server
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public static class NetOP
{
    public const int None = 0x0; //HEADER

    #region Misc
    /// <summary>
    /// Ping and pong use the lowest codes, 1 and 2, just above None.
    /// </summary>
    public const int CL_Ping = 0x1;
    public const int SV_Pong = 0x2;
    #endregion

    //Simulation
    #region CLIENT -> SERVER
    public const int CL_PutMultiple = 11;
    /// <summary>
    /// No constant uses 12, so CL_PutMultiple 11 and CL_GetMultiple 13 are not adjacent.
    /// </summary>
    public const int CL_GetMultiple = 13;
    public const int CL_Shoot = 14;
    public const int CL_Eat = 15;
    public const int CL_Helmet = 16;
    public const int CL_Respawn = 17;
    public const int CL_Movement = 18;
    public const int CL_DrawLine = 19;
    public const int CL_GetLine = 20;
    public const int CL_ConsoleCommand_Give = 21;
    public const int CL_ConsoleCommand_GiveMax = 22;
    public const int CL_PutAI = 23;
    public const int CL_GetAI = 24;
    public const int CL_Cursor = 25;
	public const int CL_Eventlog = 26;
    public const int CL_BuyPixels = 27;
    public const int CL_Craft = 28;
    public const int CL_Interact = 29;
    public const int CL_Chisel = 30;
    /// <summary>
    /// The values jump from CL_Chisel 30 to CL_Mine 35, leaving 31 to 34 unassigned.
    /// </summary>
    public const int CL_Mine = 35;
    public const int CL_Build = 36;
    public const int CL_Explosion = 37;
    public const int CL_Laser = 38;
    public const int CL_Upgrade = 39;
    public const int CL_LaunchRocket = 40;
    public const int CL_EditorPaintbrush = 41;
    public const int CL_EditorLineTool = 42;
    public const int CL_EditorRectangleTool = 43;
    public const int CL_EditorCircleTool = 44;
    public const int CL_EditorFillTool = 45;
    public const int CL_Firestarter = 46;
    public const int CL_Crowbar = 47;
    public const int CL_Electrolyzer = 48;
    public const int CL_SortInventory = 49;
    public const int CL_QuestStep = 50;
    public const int CL_PickupArtifact = 51;
    public const int CL_Recipe = 52;
    public const int CL_ConsoleCommand_Cheat = 53;
    public const int CL_BlenderGun = 54;
    public const int CL_FreezeRay = 55;
    public const int CL_Buy = 56;
    public const int CL_Sell = 57;
    public const int CL_RepairNPCShip = 58;
    public const int CL_WearHat = 59;
    public const int CL_ParticleAccelerator = 60;
    public const int CL_NpcDeal = 61;
    #endregion

    #region Server -> Client
    /// <summary>
    /// Some pairs differ by 90, such as Shoot 14/104, Eat 15/105 and Respawn 17/107. Others do not,
    /// such as Cursor 25/108 and Laser 38/113, so match requests and replies by name, not by
    /// arithmetic.
    /// </summary>
    public const int SV_PutSingle = 100;
    public const int SV_PutMultiple = 101;
    public const int SV_GetSingle = 102;
    public const int SV_GetMultiple = 103;
    public const int SV_Shoot = 104;
    public const int SV_Eat = 105;
    public const int SV_Helmet = 106;
    public const int SV_Respawn = 107;
    public const int SV_Cursor = 108;
    /// <summary>
    /// SV_Cursors is a code separate from the single SV_Cursor.
    /// </summary>
    public const int SV_Cursors = 109;
	public const int SV_Eventlog = 110;
    public const int SV_Explosion = 111;
    public const int SV_GridFX = 112;
    public const int SV_Laser = 113;
    public const int SV_Upgrade = 114;
    public const int SV_RocketSpawned = 115;
    public const int SV_Electrolyzer = 116;
    public const int SV_PickedUpArtifact = 117;
    public const int SV_FreezeRay = 118;
    public const int SV_NPCTransaction = 119;
    public const int SV_ChangeHat = 120;
    public const int SV_ParticleAccelerator = 121;
    #endregion

    #region Connection Inits
    public const int CL_JoinGame = 150;
    public const int SV_OnJoinGame = 151;
    public const int SV_PlayerJoined = 152;
    public const int SV_DenyJoinGame = 153;
    public const int SV_LoggedIn = 154;
    public const int CL_Disconnect = 155;
    public const int SV_Unpause = 156;
    public const int SV_PlayerRespawned = 157;
    #endregion

    #region World Joining
    /// <summary>
    /// The world header and the chunk data each have their own client acknowledgement code,
    /// CL_AckWorldHeader and CL_AckWorldChunks.
    /// </summary>
    public const int SV_WorldHeader = 200;
    public const int CL_AckWorldHeader = 201;
    public const int SV_ChunkData = 202;
    public const int CL_AckWorldChunks = 203;
    public const int SV_Movement = 204;
    public const int SV_WorldChecksums = 205;
    public const int SV_Inventory = 206;
    public const int SV_ChunkUpdate = 207;
    public const int CL_Checksums = 208;
    public const int SV_ChunkUpdates = 209;
    #endregion

    #region World Leaving
    public const int CL_LeaveGame = 250; //Player quits
    public const int SV_PlayerLeft = 251; //Network message
    public const int SV_SessionEnded = 252; //Session ended
    #endregion
}
