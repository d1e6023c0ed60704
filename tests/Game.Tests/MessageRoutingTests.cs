using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Atomcraft;
using Godot;
using Xunit;
using AGame = Atomcraft.Game;

namespace Game.Tests;

/// <summary>
/// All play goes through messages, even offline: the player's ClientMsg_* to Server.ReceiveMessage
/// and the server's ServerMsg_* to Client.ReceiveMessage, as MessagePack typeless bytes.
/// </summary>
[Collection("Game")]
public class MessageRoutingTests(GameFixture game)
{
    /// <summary>
    /// Every message class but ServerMsg_Cursors, which nothing sends and the client does not
    /// handle (its Receive takes a connection id, as the server's handlers do).
    /// </summary>
    public static TheoryData<string> Messages()
    {
        var data = new TheoryData<string>();
        foreach (var type in typeof(NetMsg).Assembly.GetTypes().Where(IsMessage).Where(t => t.Name != nameof(ServerMsg_Cursors)).OrderBy(t => t.Name))
            data.Add(type.Name);
        return data;
    }

    [Theory]
    [MemberData(nameof(Messages))]
    public void EachMessageRoundTripsAndReachesItsHandler(string name)
    {
        Assert.NotNull(game.Tree);
        var type = typeof(NetMsg).Assembly.GetTypes().Single(t => t.Name == name);
        bool toServer = name.StartsWith("ClientMsg_");
        var message = (NetMsg)Activator.CreateInstance(type);
        FillWithSampleValues(message);

        byte[] bytes = NetUtils.SerializeEvent(message);
        NetMsg received = NetUtils.TryDeserializeMessage(bytes, toServer ? NetworkSide.Server : NetworkSide.Client);
        Assert.IsType(type, received);
        Assert.NotEqual(NetOP.None, received.OP);
        Assert.Equal(bytes, NetUtils.SerializeEvent(received));

        Assert.Equal(name, HandlerReachedBy(received.OP, toServer));
    }

    [Fact]
    public void AnotherPlayersHatAndLookStayWithThatPlayer()
    {
        game.EnsureSession();
        var toolboxAvatar = Play.Descendants(AGame.UI).OfType<ToolboxWindow>().Single().GetChildren().OfType<Avatar>().Single();
        Assert.True(Avatars.Add(9, out var other));
        try
        {
            // The server's word of its new hat is not put on the toolbox's avatar, which shows this player.
            ServerMsg_ChangeHat.Receive(new ServerMsg_ChangeHat(9, "Cowboy Hat"));
            Assert.DoesNotContain(Play.Descendants(toolboxAvatar), n => n is AnimatedSprite2D hat && hat.Name == "Hat" && hat.SpriteFrames == Data.HatTypes.Get("Cowboy Hat").SpriteFrames);

            // It respawns with its own look, not this player's.
            other.UpdateSettings(other.Settings with { HelmetColor = Colors.Green });
            other.HP = 0;
            ClientMsg_Respawn.Receive(new ClientMsg_Respawn(9, Simulation.CurrentState.Tick), 1);
            Assert.Equal(Colors.Green, Avatars.GetAvatar(9).Settings.HelmetColor);
            // And so it is rebuilt on the clients.
            ServerMsg_PlayerRespawned.Receive(new ServerMsg_PlayerRespawned(9));
            Assert.Equal(Colors.Green, Avatars.GetAvatar(9).Settings.HelmetColor);
        }
        finally
        {
            Avatars.Remove(9);
        }
    }

    [Fact]
    public void ARequestGoesThroughTheLocalServerAndItsAnswerBackWhileUnknownCodesReachNoHandler()
    {
        game.EnsureSession();
        var player = AGame.LocalPlayerSaveData;
        var upgrade = Upgrades.GetUpgrade(Upgrades.COMPASS);
        using (new SimCommandTests.SavedPlayer())
        {
            player.UpgradeLevels[upgrade.Name] = 0;
            var snapshot = AGame.LocalPlayerSnapshot;
            var before = upgrade.UpgradeCosts[0].Costs.ToDictionary(cost => cost.Key, cost => snapshot.GetAmountOfMaterial(cost.Key));
            foreach (var cost in upgrade.UpgradeCosts[0].Costs)
                snapshot.AddMaterialPrioritizingExistingStacks(cost.Key, cost.Value);

            // The player's request goes to the server, which takes the player from the connection,
            // the simulation buys the level on its next step and the server tells the client.
            Client.SendMessage(new ClientMsg_Upgrade(new SimInput { Command = SimCommand.Upgrade, Name = upgrade.Name, PlayerID = 77, Tick = Simulation.CurrentState.Tick }));
            game.Run("wait");

            Assert.Equal(1, player.GetUpgradeLevel(upgrade.Name));
            Assert.All(upgrade.UpgradeCosts[0].Costs, cost => Assert.Equal(before[cost.Key], snapshot.GetAmountOfMaterial(cost.Key)));

            // On a client, the upgrade button's request is sent to the server.
            int sent = Client.SentMessageCounts[NetOP.CL_Upgrade];
            AGame.Session.Settings.SessionType = SessionType.Client;
            try { ClientMsg_Upgrade.SendMessage(upgrade.Name, AGame.LocalPlayerId, Simulation.CurrentState.Tick); }
            finally { AGame.Session.Settings.SessionType = SessionType.Host; }
            Assert.Equal(sent + 1, Client.SentMessageCounts[NetOP.CL_Upgrade]);
        }

        // A code that no case handles reaches no handler; it is counted as received all the same.
        int counted = Server.RecvMessageCounts[NetOP.CL_LeaveGame];
        Assert.Null(HandlerReachedBy(NetOP.CL_LeaveGame, toServer: true));
        Assert.Equal(counted + 1, Server.RecvMessageCounts[NetOP.CL_LeaveGame]);
        counted = Client.RecvMessageCounts[NetOP.SV_WorldChecksums];
        Assert.Null(HandlerReachedBy(NetOP.SV_WorldChecksums, toServer: false));
        Assert.Equal(counted + 1, Client.RecvMessageCounts[NetOP.SV_WorldChecksums]);

        // Bytes that are no message are dropped with an error, uncounted.
        int total = Server.RecvMessageCounts.Sum();
        var errors = SimCommandTests.CaptureErrors(() => Server.ReceiveMessage(new byte[] { 0x93, 1, 2, 3 }, 0));
        Assert.Contains("SV ", errors);
        Assert.Equal(total, Server.RecvMessageCounts.Sum());
    }

    /// <summary>
    /// Sends a message of a type no handler takes, with the given code, and returns the class whose
    /// handler the code was routed to: it rejects the message by its own name, with an error line or
    /// a failed cast. Null when no handler was reached.
    /// </summary>
    private static string HandlerReachedBy(byte op, bool toServer)
    {
        byte[] bytes = NetUtils.SerializeEvent(new Probe { OP = op });
        Exception thrown = null;
        string errors = SimCommandTests.CaptureErrors(() =>
        {
            try
            {
                if (toServer) Server.ReceiveMessage(bytes, 0);
                else Client.ReceiveMessage(bytes);
            }
            catch (InvalidCastException e)
            {
                thrown = e;
            }
        });
        if (thrown != null)
        {
            return new StackTrace(thrown).GetFrames().Select(f => f.GetMethod()?.DeclaringType).FirstOrDefault(t => t != null && IsMessage(t))?.Name;
        }
        var match = Regex.Match(errors, @"(\w+Msg_\w+)->Receive");
        return match.Success ? match.Groups[1].Value : null;
    }

    private static bool IsMessage(Type type) =>
        !type.IsAbstract && typeof(NetMsg).IsAssignableFrom(type) && (type.Name.StartsWith("ClientMsg_") || type.Name.StartsWith("ServerMsg_"));

    /// <summary>Gives the message's plain fields values other than their defaults.</summary>
    private static void FillWithSampleValues(NetMsg message)
    {
        foreach (var field in message.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = SampleValue(field.FieldType);
            if (value != null) field.SetValue(message, value);
        }
        foreach (var property in message.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.Name != nameof(NetMsg.OP)))
        {
            object value = SampleValue(property.PropertyType);
            if (value != null) property.SetValue(message, value);
        }
    }

    private static object SampleValue(Type type)
    {
        if (type == typeof(int)) return 7;
        if (type == typeof(short)) return (short)5;
        if (type == typeof(bool)) return true;
        if (type == typeof(string)) return "sample";
        if (type == typeof(float)) return 1.5f;
        if (type == typeof(Vector2I)) return new Vector2I(3, -4);
        if (type == typeof(Vector2)) return new Vector2(1.5f, -2f);
        if (type.IsEnum) return Enum.GetValues(type).Cast<object>().Last();
        if (type == typeof(SimInput))
            return new SimInput { Command = SimCommand.Mine, X = 10, Y = 20, Target_X = 11, Target_Y = 21, MaterialTypeId = 3, InventorySlotId = 2, BulkSize = 4, PlayerID = 1, Precision = true, Name = "sample", Tick = 99 };
        return null;
    }

    /// <summary>A message of a type that no handler takes.</summary>
    public class Probe : NetMsg
    {
    }
}
