// Stand-in for the Oculus Platform SDK's service calls (Oculus.Platform: Core, Entitlements, Users,
// Rooms, Matchmaking, Net, Voip): each call is answered by the loopback service (Loopback.cs) from
// the users directory and the links between programs on 127.0.0.1.
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public enum PeerConnectionState { Unknown, Connected, Timeout, Closed }
    public enum SendPolicy { Unreliable, Reliable }
    public enum UserPresenceStatus { Unknown, Online, Offline }
    public enum VoipMuteState { Muted, Unmuted }

    public static class Core
    {
        // Logs the app and user and starts listening on the user's port.
        public static void Initialize(string appId = null) => Loopback.Current.Start(appId);
    }

    public static class Entitlements
    {
        // The app store answers "not entitled"; only a test's own call may set this.
        internal static bool entitledForTests;

        static Entitlements() => Player.Resetting += () => entitledForTests = false;

        public static Request IsUserEntitledToApplication()
        {
            Debug.Log("Oculus platform: user " + Loopback.Current.me.oculusID + (entitledForTests ? " is" : " is not") + " entitled to the application");
            return new Request().Done(entitledForTests ? null : "not entitled");
        }
    }

    public static class Users
    {
        public static Request<User> Get(ulong userID)
        {
            Loopback.Entry entry = Loopback.Current.Find(userID);
            return entry == null ? new Request<User>().Fail("unknown user " + userID)
                : new Request<User>().Answer(Loopback.UserOf(entry, UserPresenceStatus.Unknown));
        }

        public static Request<User> GetLoggedInUser()
        {
            Debug.Log("Oculus platform: logged-in user " + Loopback.Current.me.oculusID);
            return new Request<User>().Answer(Loopback.UserOf(Loopback.Current.me, UserPresenceStatus.Online));
        }

        public static Request<UserList> GetLoggedInUserFriends() => Loopback.Current.Friends();

        // The friends list fits in one page, so there is never a next one.
        public static Request<UserList> GetNextUserListPage(UserList list) =>
            new Request<UserList>().Answer(new UserList(new List<User>()));

        /// <summary>
        /// The SDK gets this token from Oculus's servers; this stub builds it on the spot from the
        /// app id and the user's id, joined by "|".
        /// </summary>
        public static Request<string> GetAccessToken() =>
            new Request<string>().Answer(Loopback.Current.appId + "|" + Loopback.Current.me.id);

        public static Request<OrgScopedID> GetOrgScopedID(ulong userID)
        {
            return Loopback.Current.Find(userID) == null ? new Request<OrgScopedID>().Fail("unknown user " + userID)
                : new Request<OrgScopedID>().Answer(new OrgScopedID());
        }

        public static Request<UserProof> GetUserProof() =>
            new Request<UserProof>().Answer(new UserProof());
    }

    public static class Rooms
    {
        public static Request<UserList> GetInvitableUsers2(RoomOptions roomOptions = null) => Loopback.Current.Friends();

        public static Request<Room> Leave(ulong roomID) => Loopback.Current.Leave(roomID);

        public static void SetUpdateNotificationCallback(Message<Room>.Callback callback) =>
            Loopback.Current.onRoomUpdate = callback;
    }

    public static class Matchmaking
    {
        public static Request Enqueue(string pool)
        {
            Loopback.Current.Enqueue(pool);
            return new Request().Done(null);
        }

        public static Request Cancel()
        {
            Loopback.Current.Enqueue(null);
            return new Request().Done(null);
        }

        public static Request<Room> JoinRoom(ulong roomID, bool subscribeToUpdates) =>
            Loopback.Current.Join(roomID, subscribeToUpdates);

        public static void SetMatchFoundNotificationCallback(Message<Room>.Callback callback) =>
            Loopback.Current.onMatchFound = callback;
    }

    public static class Net
    {
        public static void Connect(ulong userID) => Loopback.Current.Open(Loopback.Current.net, userID);

        public static void Accept(ulong userID) => Loopback.Current.Accept(Loopback.Current.net, userID);

        public static void Close(ulong userID) => Loopback.Current.Close(Loopback.Current.net, userID);

        public static bool IsConnected(ulong userID) => Loopback.Current.net.Get(userID) == Loopback.State.Connected;

        // Both policies travel over the same TCP link, so every packet arrives, in order.
        public static bool SendPacket(ulong userID, byte[] bytes, SendPolicy policy) =>
            IsConnected(userID) && Loopback.Current.Send(userID, Loopback.NetData, bytes);

        public static Packet ReadPacket()
        {
            Queue<Packet> packets = Loopback.Current.packets;
            return packets.Count > 0 ? packets.Dequeue() : null;
        }

        public static Request<PingResult> Ping(ulong userID) => Loopback.Current.SendPing(userID);

        public static bool AcceptForCurrentRoom()
        {
            ulong peer = Loopback.Current.RoomPeer;
            if (Loopback.Current.net.Get(peer) != Loopback.State.Incoming)
            {
                return false;
            }
            Accept(peer);
            return true;
        }

        public static void CloseForCurrentRoom() => Close(Loopback.Current.RoomPeer);

        public static bool SendPacketToCurrentRoom(byte[] bytes, SendPolicy policy) =>
            SendPacket(Loopback.Current.RoomPeer, bytes, policy);

        public static void SetPeerConnectRequestCallback(Message<NetworkingPeer>.Callback callback) =>
            Loopback.Current.net.onRequest = callback;

        public static void SetConnectionStateChangedCallback(Message<NetworkingPeer>.Callback callback) =>
            Loopback.Current.net.onChange = callback;
    }

    public sealed class Packet
    {
        readonly byte[] data;

        internal Packet(byte[] data)
        {
            this.data = data;
        }

        internal ulong Size => (ulong)data.Length;

        // Copies the packet into destination (which must be large enough) and returns its size.
        public ulong ReadBytes(byte[] destination)
        {
            data.CopyTo(destination, 0);
            return Size;
        }
    }

    // Voice chat: the signalling is real (over the same loopback link); no audio is carried.
    public static class Voip
    {
        public static void Start(ulong userID) => Loopback.Current.Open(Loopback.Current.voip, userID);

        public static void Accept(ulong userID) => Loopback.Current.Accept(Loopback.Current.voip, userID);

        public static void Stop(ulong userID) => Loopback.Current.Close(Loopback.Current.voip, userID);

        public static void SetMicrophoneMuted(VoipMuteState state) => Loopback.Current.microphone = state;

        public static VoipMuteState GetSystemVoipMicrophoneMuted() => Loopback.Current.microphone;

        public static void SetVoipConnectRequestCallback(Message<NetworkingPeer>.Callback callback) =>
            Loopback.Current.voip.onRequest = callback;

        public static void SetVoipStateChangeCallback(Message<NetworkingPeer>.Callback callback) =>
            Loopback.Current.voip.onChange = callback;
    }

    public class VoipAudioSourceHiLevel : MonoBehaviour
    {
        public ulong senderID;

        // As the SDK's component does, it plays the peer's voice through an AudioSource of its own.
        void Awake() => gameObject.AddComponent<AudioSource>();
    }
}
