// Stand-in for the Oculus Platform service behind the SDK (not an SDK type): the users directory
// (Oculus/users.json beside the program; environment variable OCULUS_USER names the logged-in user),
// the queue that Request.RunCallbacks pumps, and TCP links on 127.0.0.1 between two running programs
// for P2P packets, voice-chat signalling and matchmaking. Network threads only enqueue; state changes
// and callbacks happen on the pumping thread.
// Wire format: frames of [int32 length][byte kind][payload]; each connection opens with Hello(user id).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Oculus.Platform.Models;
using Debug = UnityEngine.Debug;

namespace Oculus.Platform
{
    internal sealed class Loopback
    {
        internal const byte Hello = 1, NetConnect = 2, VoipStart = 5, NetData = 8, Ping = 9, Pong = 10,
            Match = 11, MatchYes = 12, MatchNo = 13, RoomLeft = 14;
        static readonly byte[] None = new byte[0];
        static readonly TimeSpan connectTimeout = TimeSpan.FromSeconds(5);

        internal enum State { None, Requested, Incoming, Connected }

        internal sealed class Entry
        {
            public ulong id;
            public string oculusID;
            public int port;
            public ulong[] friends = new ulong[0];
        }

        // P2P or voice with each peer; frame kinds: open (request), open + 1 (accept), open + 2 (close).
        internal sealed class Channel
        {
            internal readonly byte open;
            internal readonly Dictionary<ulong, State> states = new Dictionary<ulong, State>();
            internal Message<NetworkingPeer>.Callback onRequest, onChange;
            internal int attempts;

            internal Channel(byte open) => this.open = open;

            internal State Get(ulong peer) => states.TryGetValue(peer, out State state) ? state : State.None;
        }

        sealed class Conn
        {
            public TcpClient client;
            public ulong peer;
        }

        static Loopback current;

        static Loopback()
        {
            UnityEngine.Player.Resetting += () =>
            {
                current?.Shutdown();
                current = null;
            };
        }

        internal static Loopback Current => current ??= new Loopback();

        internal static void Pump(uint limit) => current?.Run(limit);

        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<Entry> directory;
        internal readonly Entry me;
        internal string appId;
        TcpListener listener;
        volatile bool closed;
        readonly HashSet<Conn> open = new HashSet<Conn>();
        // State of the pumping thread.
        readonly Dictionary<ulong, Conn> links = new Dictionary<ulong, Conn>();
        internal readonly Channel net = new Channel(NetConnect), voip = new Channel(VoipStart);
        internal readonly Queue<Packet> packets = new Queue<Packet>();
        readonly Dictionary<ulong, Request<PingResult>> pings = new Dictionary<ulong, Request<PingResult>>();
        ulong pingCount;
        internal VoipMuteState microphone = VoipMuteState.Unmuted;
        internal Message<Room>.Callback onMatchFound, onRoomUpdate;
        Room room;
        bool roomSubscribed;
        // The matchmaking queue, shared with the network threads under gate.
        readonly object gate = new object();
        string queuedPool;
        volatile int ticket;

        Loopback()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Oculus", "users.json");
            directory = JsonSerializer.Deserialize<List<Entry>>(File.ReadAllText(path), new JsonSerializerOptions { IncludeFields = true });
            string name = Environment.GetEnvironmentVariable("OCULUS_USER");
            me = directory.Find(e => e.oculusID == name) ?? directory[0];
            if (!string.IsNullOrEmpty(name) && me.oculusID != name)
            {
                Debug.LogWarning("Oculus platform: no user " + name + " in " + path + ", using " + me.oculusID);
            }
        }

        internal Entry Find(ulong id) => directory.Find(e => e.id == id);

        internal static User UserOf(Entry entry, UserPresenceStatus status) =>
            new User(entry.id, entry.oculusID, status);

        internal void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
            }
        }

        void Run(uint limit)
        {
            int count;
            lock (queue)
            {
                count = limit == 0 ? queue.Count : Math.Min(queue.Count, (int)limit);
            }
            for (int i = 0; i < count; i++)
            {
                Action action;
                lock (queue)
                {
                    action = queue.Dequeue();
                }
                action();
            }
        }

        // A notification runs at the next pump.
        void Notify<T>(Message<T>.Callback callback, T data)
        {
            if (callback != null)
            {
                Post(() => callback(new Message<T>(data, null)));
            }
        }

        void Notify(Message<NetworkingPeer>.Callback callback, ulong peer, PeerConnectionState state) =>
            Notify(callback, new NetworkingPeer(peer, state));

        internal void Start(string appId)
        {
            this.appId = appId;
            Debug.Log("Oculus platform: initialized app " + (appId ?? "(none)") + " as user " + me.oculusID + " (" + me.id + ")");
            if (listener != null)
            {
                return;
            }
            try
            {
                listener = new TcpListener(IPAddress.Loopback, me.port);
                listener.Start();
            }
            catch (SocketException e)
            {
                Debug.LogError("Oculus platform: cannot listen on 127.0.0.1:" + me.port + ": " + e.Message);
                return;
            }
            Background(() =>
            {
                while (true)
                {
                    Conn conn = Track(listener.AcceptTcpClient(), 0);
                    Background(() => Serve(conn));
                }
            });
        }

        void Shutdown()
        {
            closed = true;
            listener?.Stop();
            lock (open)
            {
                foreach (Conn conn in open)
                {
                    conn.client.Close();
                }
            }
        }

        // Runs on a thread of its own; a closed socket ends it.
        static void Background(Action action)
        {
            new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                }
            }) { IsBackground = true }.Start();
        }

        Conn Track(TcpClient client, ulong peer)
        {
            var conn = new Conn { client = client, peer = peer };
            lock (open)
            {
                open.Add(conn);
                if (closed)
                {
                    client.Close();
                }
            }
            return conn;
        }

        void Drop(Conn conn)
        {
            lock (open)
            {
                open.Remove(conn);
            }
            conn.client.Close();
        }

        // Opens a connection to a user's port and says who calls; null when nobody answers.
        Conn Dial(ulong peer)
        {
            Entry entry = Find(peer);
            var client = new TcpClient(AddressFamily.InterNetwork);
            try
            {
                if (entry == null || closed || !client.ConnectAsync(IPAddress.Loopback, entry.port).Wait(1000))
                {
                    client.Dispose();
                    return null;
                }
            }
            catch (Exception)
            {
                client.Dispose();
                return null;
            }
            Conn conn = Track(client, peer);
            Write(conn, Hello, BitConverter.GetBytes(me.id));
            return conn;
        }

        // Sends one frame on a short connection of its own.
        void Tell(ulong peer, byte kind, byte[] payload)
        {
            if (Dial(peer) is Conn conn)
            {
                Write(conn, kind, payload);
                Drop(conn);
            }
        }

        static bool Write(Conn conn, byte kind, byte[] payload)
        {
            byte[] frame = new byte[5 + payload.Length];
            BitConverter.GetBytes(payload.Length + 1).CopyTo(frame, 0);
            frame[4] = kind;
            payload.CopyTo(frame, 5);
            try
            {
                lock (conn)
                {
                    conn.client.GetStream().Write(frame);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        // Returns [kind, payload...]; throws when the connection ends.
        static byte[] Read(Conn conn)
        {
            Stream stream = conn.client.GetStream();
            byte[] head = new byte[4];
            stream.ReadExactly(head);
            byte[] frame = new byte[BitConverter.ToInt32(head, 0)];
            stream.ReadExactly(frame);
            return frame;
        }

        static ulong Id(byte[] frame) => BitConverter.ToUInt64(frame, 1);

        // Reads a connection until it ends: pings and matchmaking questions are answered here,
        // everything else goes to the pumping thread in arrival order.
        void Serve(Conn conn)
        {
            try
            {
                if (conn.peer == 0)
                {
                    byte[] hello = Read(conn);
                    conn.peer = hello[0] == Hello ? Id(hello) : throw new IOException("no hello");
                }
                while (true)
                {
                    byte[] frame = Read(conn);
                    if (frame[0] == Ping)
                    {
                        Write(conn, Pong, frame[1..]);
                    }
                    else if (frame[0] == Match)
                    {
                        AnswerMatch(conn, Id(frame), Encoding.UTF8.GetString(frame, 9, frame.Length - 9));
                    }
                    else
                    {
                        Post(() => Receive(conn, frame));
                    }
                }
            }
            finally
            {
                Drop(conn);
                Post(() => Lost(conn));
            }
        }

        void Receive(Conn conn, byte[] frame)
        {
            ulong peer = conn.peer;
            Channel channel = frame[0] >= VoipStart && frame[0] < NetData ? voip : net;
            int step = frame[0] - channel.open;
            if (step == 0)
            {
                links.TryAdd(peer, conn);
                channel.states[peer] = State.Incoming;
                Notify(channel.onRequest, peer, PeerConnectionState.Unknown);
            }
            else if (step == 1 && channel.Get(peer) == State.Requested)
            {
                channel.states[peer] = State.Connected;
                Notify(channel.onChange, peer, PeerConnectionState.Connected);
            }
            else if (step == 2)
            {
                Ended(channel, peer);
            }
            else if (frame[0] == NetData && net.Get(peer) == State.Connected)
            {
                packets.Enqueue(new Packet(frame[1..]));
            }
            else if (frame[0] == Pong && pings.Remove(Id(frame), out var ping))
            {
                // The answer is a PingResult built with no arguments, so no round-trip time is
                // passed on. A ping through the Oculus Platform reports the measured time.
                ping.Answer(new PingResult());
            }
            else if (frame[0] == RoomLeft && room != null && room.ID == Id(frame))
            {
                room = new Room(room.ID, room.Owner, Without(room, peer));
                if (roomSubscribed)
                {
                    Notify(onRoomUpdate, room);
                }
            }
        }

        void Ended(Channel channel, ulong peer)
        {
            if (channel.Get(peer) != State.None)
            {
                channel.states[peer] = State.None;
                Notify(channel.onChange, peer, PeerConnectionState.Closed);
            }
        }

        // The peer's program went away: whatever was open with it is closed.
        void Lost(Conn conn)
        {
            if (links.TryGetValue(conn.peer, out Conn link) && link == conn)
            {
                links.Remove(conn.peer);
                Ended(net, conn.peer);
                Ended(voip, conn.peer);
            }
        }

        internal bool Send(ulong peer, byte kind, byte[] payload) =>
            links.TryGetValue(peer, out Conn conn) && Write(conn, kind, payload);

        // Net.Connect / Voip.Start: the peer is asked; no answer within connectTimeout is a Timeout.
        internal void Open(Channel channel, ulong peer)
        {
            if (!links.ContainsKey(peer) && Dial(peer) is Conn conn)
            {
                links[peer] = conn;
                Background(() => Serve(conn));
            }
            if (!Send(peer, channel.open, None))
            {
                Notify(channel.onChange, peer, PeerConnectionState.Timeout);
                return;
            }
            channel.states[peer] = State.Requested;
            int attempt = ++channel.attempts;
            Task.Delay(connectTimeout).ContinueWith(_ => Post(() =>
            {
                if (channel.Get(peer) == State.Requested && channel.attempts == attempt)
                {
                    channel.states[peer] = State.None;
                    Notify(channel.onChange, peer, PeerConnectionState.Timeout);
                }
            }));
        }

        internal void Accept(Channel channel, ulong peer)
        {
            if (channel.Get(peer) == State.Incoming && Send(peer, (byte)(channel.open + 1), None))
            {
                channel.states[peer] = State.Connected;
                Notify(channel.onChange, peer, PeerConnectionState.Connected);
            }
        }

        internal void Close(Channel channel, ulong peer)
        {
            if (channel.Get(peer) != State.None)
            {
                Send(peer, (byte)(channel.open + 2), None);
                Ended(channel, peer);
            }
        }

        internal Request<PingResult> SendPing(ulong peer)
        {
            var request = new Request<PingResult>();
            ulong token = ++pingCount;
            if (!Send(peer, Ping, BitConverter.GetBytes(token)))
            {
                return request.Fail("not connected to " + peer);
            }
            pings[token] = request;
            return request;
        }

        // The friends, Online when the friend's program answers on its port. Presence is asked on the
        // spot, so replies keep the order of requests.
        internal Request<UserList> Friends()
        {
            var users = new List<User>();
            foreach (Entry friend in me.friends.Select(Find).Where(e => e != null))
            {
                Conn conn = Dial(friend.id);
                if (conn != null)
                {
                    Drop(conn);
                }
                users.Add(UserOf(friend, conn != null ? UserPresenceStatus.Online : UserPresenceStatus.Offline));
            }
            Debug.Log("Oculus platform: friends " + string.Join(", ", users.Select(u => u.OculusID + " (" + u.PresenceStatus + ")")));
            return new Request<UserList>().Answer(new UserList(users));
        }

        // Matchmaking without a server: while queued, ask each user with a higher id "queued in this
        // pool? then take this room"; the lower id creates the room. A null pool leaves the queue.
        internal void Enqueue(string pool)
        {
            int mine;
            lock (gate)
            {
                queuedPool = pool;
                mine = ++ticket;
            }
            if (pool != null)
            {
                Background(() => Search(pool, mine));
            }
        }

        void Search(string pool, int mine)
        {
            while (!closed && ticket == mine)
            {
                foreach (Entry other in directory.Where(e => e.id > me.id))
                {
                    // Room ID here is the owner's id shifted into the high 32 bits, OR'd with the
                    // low 32 bits of the guest's id; owner 5 and guest 7 give (5 << 32) | 7, and
                    // the guest reads the same value from the Match frame. The Oculus Platform
                    // assigns room IDs on its servers instead.
                    ulong roomID = (me.id << 32) | (other.id & 0xFFFFFFFF);
                    if (!Ask(other.id, mine, BitConverter.GetBytes(roomID).Concat(Encoding.UTF8.GetBytes(pool)).ToArray()))
                    {
                        continue;
                    }
                    bool matched = Take(pool, mine);
                    if (matched)
                    {
                        Post(() => Matched(roomID, me.id, other.id));
                    }
                    else
                    {
                        Tell(other.id, RoomLeft, BitConverter.GetBytes(roomID)); // left the queue meanwhile
                    }
                    return;
                }
                Thread.Sleep(250);
            }
        }

        // Leaves the queue for a match if still queued in pool (with the given ticket, when not 0).
        bool Take(string pool, int mine)
        {
            lock (gate)
            {
                if (queuedPool != pool || (mine != 0 && ticket != mine))
                {
                    return false;
                }
                queuedPool = null;
                ticket++;
                return true;
            }
        }

        // A search left while dialling (which can take a while) does not ask, as a yes takes the peer out of its queue.
        bool Ask(ulong peer, int mine, byte[] question)
        {
            Conn conn = Dial(peer);
            if (conn == null)
            {
                return false;
            }
            try
            {
                conn.client.ReceiveTimeout = 2000;
                return ticket == mine && Write(conn, Match, question) && Read(conn)[0] == MatchYes;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                Drop(conn);
            }
        }

        void AnswerMatch(Conn conn, ulong roomID, string pool)
        {
            bool yes = conn.peer < me.id && Take(pool, 0);
            if (Write(conn, yes ? MatchYes : MatchNo, None) && yes)
            {
                Post(() => Matched(roomID, conn.peer, me.id));
            }
        }

        void Matched(ulong roomID, ulong owner, ulong guest)
        {
            User first = UserOf(Find(owner), UserPresenceStatus.Online);
            room = new Room(roomID, first, new List<User> { first, UserOf(Find(guest), UserPresenceStatus.Online) });
            roomSubscribed = false;
            Notify(onMatchFound, room);
        }

        static List<User> Without(Room room, ulong id)
        {
            var users = new List<User>();
            foreach (User user in room.Users)
            {
                if (user.ID != id)
                {
                    users.Add(user);
                }
            }
            return users;
        }

        // The other user of the joined room, 0 when there is none.
        internal ulong RoomPeer => room == null ? 0 : Without(room, me.id).Select(u => u.ID).FirstOrDefault();

        internal Request<Room> Join(ulong roomID, bool subscribe)
        {
            if (room == null || room.ID != roomID)
            {
                return new Request<Room>().Fail("no room " + roomID);
            }
            roomSubscribed = subscribe;
            return new Request<Room>().Answer(room);
        }

        internal Request<Room> Leave(ulong roomID)
        {
            if (room == null || room.ID != roomID)
            {
                return new Request<Room>().Fail("not in room " + roomID);
            }
            ulong peer = RoomPeer;
            var left = new Room(roomID, room.Owner, Without(room, me.id));
            room = null;
            // The other user learns of the leave only from a direct RoomLeft frame sent on a
            // background task; if that user's program does not answer, it is never told. The
            // Oculus Platform pushes room updates from its servers.
            Task.Run(() => Tell(peer, RoomLeft, BitConverter.GetBytes(roomID)));
            return new Request<Room>().Answer(left);
        }
    }
}
