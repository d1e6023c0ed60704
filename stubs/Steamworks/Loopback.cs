// Stand-in for Steam's P2P relay (no Steam API of its own): the signed-in process's TCP connections
// on 127.0.0.1. Frames are [int32 data length][byte kind][uint64 sender id][int32 channel][data],
// little-endian. Each process sends to a peer over one connection it opens on demand and reuses;
// it reads frames from every connection. Packets from a sender with no accepted session are held
// (and OnP2PSessionRequest queued) until AcceptP2PSessionWithUser; a lost connection to a peer with
// a session queues OnP2PConnectionFailed. A peer that closes its session with us says so on each
// connection first, so that is not taken for a loss (the real relay tells the other side nothing).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Steamworks.Data;

namespace Steamworks
{
    internal sealed class Loopback
    {
        const byte KindPacket = 1;
        const byte KindLobbyJoin = 2;
        const byte KindClose = 3;
        const int HeaderSize = 17;

        sealed class Conn
        {
            public TcpClient Tcp;
            public Stream Stream;
            public ulong Peer;
            public volatile bool Closed;
        }

        sealed class Session
        {
            public bool Accepted;
            public bool Requested;
            public readonly List<(int Channel, P2Packet Packet)> Held = new();
        }

        /// <summary>The connection used to send to one peer; its lock also orders the writes.</summary>
        sealed class SendSlot
        {
            public Conn Conn;
        }

        readonly ulong self;
        readonly TcpListener listener;
        readonly object gate = new();
        readonly List<Conn> conns = new();
        readonly Dictionary<ulong, Session> sessions = new();
        readonly Dictionary<ulong, SendSlot> slots = new();
        readonly Dictionary<int, Queue<P2Packet>> inbox = new();
        bool closed;

        public int Port { get; }

        public Loopback(ulong self)
        {
            this.self = self;
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "SteamStandIn accept" }.Start();
        }

        public void Close()
        {
            lock (gate)
            {
                closed = true;
                foreach (Conn c in conns)
                    Drop(c);
                conns.Clear();
                sessions.Clear();
                inbox.Clear();
            }
            listener.Stop();
        }

        // ---- P2P API ----

        public bool Send(ulong peer, byte[] data, int length, int channel)
        {
            if (data == null)
                return false;
            if (length < 0 || length > data.Length)
                length = data.Length;
            bool created = false;
            lock (gate)
            {
                if (closed)
                    return false;
                if (peer == self)
                {
                    Inbox(channel).Enqueue(new P2Packet { SteamId = self, Data = data.AsSpan(0, length).ToArray() });
                    return true;
                }
                // Sending to a user accepts packets from that user, as in Steam.
                if (!sessions.ContainsKey(peer))
                {
                    sessions[peer] = new Session();
                    created = true;
                }
                AcceptLocked(peer);
            }
            bool sent = SendFrame(peer, KindPacket, channel, data, length);
            if (!sent && created)
            {
                lock (gate)
                {
                    if (sessions.TryGetValue(peer, out Session s) && s.Held.Count == 0)
                        sessions.Remove(peer);
                }
            }
            return sent;
        }

        public bool SendLobbyJoin(ulong owner, ulong lobbyId, string name)
        {
            byte[] nameBytes = Encoding.UTF8.GetBytes(name ?? "");
            byte[] data = new byte[8 + nameBytes.Length];
            BinaryPrimitives.WriteUInt64LittleEndian(data, lobbyId);
            nameBytes.CopyTo(data, 8);
            return SendFrame(owner, KindLobbyJoin, 0, data, data.Length);
        }

        public bool IsAvailable(int channel)
        {
            lock (gate)
                return inbox.TryGetValue(channel, out Queue<P2Packet> q) && q.Count > 0;
        }

        public P2Packet? Read(int channel)
        {
            lock (gate)
                return inbox.TryGetValue(channel, out Queue<P2Packet> q) && q.Count > 0 ? q.Dequeue() : null;
        }

        public bool Accept(ulong peer)
        {
            lock (gate)
            {
                if (closed)
                    return false;
                AcceptLocked(peer);
                return true;
            }
        }

        /// <summary>
        /// Ends the session: drops its packets and closes the connections with that user (telling it on
        /// each, so it does not take them for lost).
        /// </summary>
        public bool CloseSession(ulong peer)
        {
            List<Conn> closing;
            SendSlot slot;
            bool had;
            lock (gate)
            {
                had = sessions.Remove(peer);
                foreach (Queue<P2Packet> q in inbox.Values)
                {
                    if (q.Any(p => p.SteamId == peer))
                    {
                        var keep = q.Where(p => p.SteamId != peer).ToList();
                        q.Clear();
                        keep.ForEach(q.Enqueue);
                    }
                }
                closing = conns.Where(c => c.Peer == peer).ToList();
                closing.ForEach(c => conns.Remove(c));
                slots.TryGetValue(peer, out slot);
            }
            foreach (Conn c in closing)
            {
                // The send slot's lock keeps this frame from cutting into a packet being written.
                lock ((object)slot ?? c)
                {
                    try
                    {
                        byte[] header = new byte[HeaderSize];
                        header[4] = KindClose;
                        BinaryPrimitives.WriteUInt64LittleEndian(header.AsSpan(5), self);
                        c.Stream.Write(header, 0, HeaderSize);
                    }
                    catch (Exception)
                    {
                    }
                    Drop(c);
                }
                had = true;
            }
            return had;
        }

        // ---- inside ----

        void AcceptLocked(ulong peer)
        {
            if (!sessions.TryGetValue(peer, out Session s))
                sessions[peer] = s = new Session();
            if (s.Accepted)
                return;
            s.Accepted = true;
            foreach ((int channel, P2Packet packet) in s.Held)
                Inbox(channel).Enqueue(packet);
            s.Held.Clear();
        }

        Queue<P2Packet> Inbox(int channel)
        {
            if (!inbox.TryGetValue(channel, out Queue<P2Packet> q))
                inbox[channel] = q = new Queue<P2Packet>();
            return q;
        }

        bool SendFrame(ulong peer, byte kind, int channel, byte[] data, int length)
        {
            SendSlot slot;
            lock (gate)
            {
                if (closed)
                    return false;
                if (!slots.TryGetValue(peer, out slot))
                    slots[peer] = slot = new SendSlot();
            }
            lock (slot)
            {
                if (slot.Conn == null || slot.Conn.Closed)
                {
                    slot.Conn = Connect(peer);
                    if (slot.Conn == null)
                        return false;
                }
                Conn conn = slot.Conn;
                try
                {
                    byte[] header = new byte[HeaderSize];
                    BinaryPrimitives.WriteInt32LittleEndian(header, length);
                    header[4] = kind;
                    BinaryPrimitives.WriteUInt64LittleEndian(header.AsSpan(5), self);
                    BinaryPrimitives.WriteInt32LittleEndian(header.AsSpan(13), channel);
                    if (length <= 64 * 1024)
                    {
                        byte[] frame = new byte[HeaderSize + length];
                        header.CopyTo(frame, 0);
                        Array.Copy(data, 0, frame, HeaderSize, length);
                        conn.Stream.Write(frame, 0, frame.Length);
                    }
                    else
                    {
                        conn.Stream.Write(header, 0, HeaderSize);
                        conn.Stream.Write(data, 0, length);
                    }
                    return true;
                }
                catch (Exception)
                {
                    slot.Conn = null;
                    Lost(conn);
                    return false;
                }
            }
        }

        /// <summary>Opens a connection to a signed-in user's port; null when unknown or unreachable.</summary>
        Conn Connect(ulong peer)
        {
            UserEntry entry = Registry.FindUser(peer);
            if (entry == null || entry.Port <= 0)
                return null;
            var tcp = new TcpClient { NoDelay = true };
            try
            {
                tcp.Connect(IPAddress.Loopback, entry.Port);
            }
            catch (Exception)
            {
                tcp.Dispose();
                return null;
            }
            var conn = new Conn { Tcp = tcp, Stream = tcp.GetStream(), Peer = peer };
            return Track(conn) ? conn : null;
        }

        void AcceptLoop()
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                tcp.NoDelay = true;
                Track(new Conn { Tcp = tcp, Stream = tcp.GetStream() });
            }
        }

        bool Track(Conn conn)
        {
            lock (gate)
            {
                if (closed)
                {
                    Drop(conn);
                    return false;
                }
                conns.Add(conn);
            }
            new Thread(() => ReadLoop(conn)) { IsBackground = true, Name = "SteamStandIn read" }.Start();
            return true;
        }

        void ReadLoop(Conn conn)
        {
            byte[] header = new byte[HeaderSize];
            try
            {
                while (true)
                {
                    conn.Stream.ReadExactly(header);
                    int length = BinaryPrimitives.ReadInt32LittleEndian(header);
                    byte kind = header[4];
                    ulong sender = BinaryPrimitives.ReadUInt64LittleEndian(header.AsSpan(5));
                    int channel = BinaryPrimitives.ReadInt32LittleEndian(header.AsSpan(13));
                    if (length < 0)
                        break;
                    if (kind == KindClose)
                    {
                        // The peer closed its session with us: this connection ends, nothing is lost.
                        lock (gate)
                            conns.Remove(conn);
                        Drop(conn);
                        return;
                    }
                    byte[] data = new byte[length];
                    conn.Stream.ReadExactly(data);
                    lock (gate)
                    {
                        if (conn.Peer == 0)
                            conn.Peer = sender;
                    }
                    OnFrame(kind, sender, channel, data);
                }
            }
            catch (Exception)
            {
            }
            Lost(conn);
        }

        void OnFrame(byte kind, ulong sender, int channel, byte[] data)
        {
            if (kind == KindPacket)
            {
                bool request = false;
                lock (gate)
                {
                    if (closed)
                        return;
                    if (!sessions.TryGetValue(sender, out Session s))
                        sessions[sender] = s = new Session();
                    var packet = new P2Packet { SteamId = sender, Data = data };
                    if (s.Accepted)
                    {
                        Inbox(channel).Enqueue(packet);
                    }
                    else
                    {
                        s.Held.Add((channel, packet));
                        request = !s.Requested;
                        s.Requested = true;
                    }
                }
                if (request)
                    SteamClient.Post(this, () => SteamNetworking.OnP2PSessionRequest?.Invoke(sender));
            }
            else if (kind == KindLobbyJoin && data.Length >= 8)
            {
                ulong lobbyId = BinaryPrimitives.ReadUInt64LittleEndian(data);
                string name = Encoding.UTF8.GetString(data, 8, data.Length - 8);
                SteamClient.Post(this, () => SteamMatchmaking.RaiseMemberJoined(lobbyId, sender, name));
            }
        }

        /// <summary>
        /// A connection ended without us closing it: every connection with that peer is closed, and if
        /// there was a session with it, the session ends and OnP2PConnectionFailed is queued.
        /// </summary>
        void Lost(Conn conn)
        {
            ulong peer;
            lock (gate)
            {
                conns.Remove(conn);
                if (conn.Closed || closed)
                    return;
                Drop(conn);
                peer = conn.Peer;
                if (peer == 0)
                    return;
                foreach (Conn c in conns.Where(c => c.Peer == peer).ToList())
                {
                    Drop(c);
                    conns.Remove(c);
                }
                if (!sessions.Remove(peer))
                    return;
            }
            // Every loss is reported as Timeout in this stub, whatever ended the connection; Steam
            // reports other P2PSessionError values too, such as DestinationNotLoggedIn.
            SteamClient.Post(this, () => SteamNetworking.OnP2PConnectionFailed?.Invoke(peer, P2PSessionError.Timeout));
        }

        static void Drop(Conn conn)
        {
            conn.Closed = true;
            try
            {
                conn.Tcp.Dispose();
            }
            catch (Exception)
            {
            }
        }
    }
}
