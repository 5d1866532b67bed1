// Stand-in for the Oculus Platform SDK's reply models (Oculus.Platform.Models): plain objects filled
// by the platform stand-in from its users directory and loopback links.
using System.Collections.Generic;

namespace Oculus.Platform.Models
{
    /// <summary>
    /// Gives only Count, the indexer and an enumerator for foreach, unlike the SDK's list, which
    /// implements IList&lt;T&gt; and carries paging links.
    /// </summary>
    public class DeserializableList<T>
    {
        readonly List<T> data;

        internal DeserializableList(List<T> data) => this.data = data;

        public int Count => data.Count;

        public T this[int index] => data[index];

        public IEnumerator<T> GetEnumerator() => data.GetEnumerator();
    }

    public class UserList : DeserializableList<User>
    {
        internal UserList(List<User> users) : base(users)
        {
        }
    }

    public class User
    {
        internal User(ulong id, string oculusID, UserPresenceStatus presenceStatus) =>
            (ID, OculusID, PresenceStatus) = (id, oculusID, presenceStatus);

        public ulong ID { get; }
        public string OculusID { get; }
        public UserPresenceStatus PresenceStatus { get; }
    }

    public class NetworkingPeer
    {
        internal NetworkingPeer(ulong id, PeerConnectionState state) => (ID, State) = (id, state);

        public ulong ID { get; }
        public PeerConnectionState State { get; }
    }

    public class Room
    {
        internal Room(ulong id, User owner, List<User> users) => (ID, Owner, Users) = (id, owner, new UserList(users));

        public ulong ID { get; }
        public User Owner { get; }
        public UserList Users { get; }
    }

    public class RoomOptions
    {
        internal RoomOptions()
        {
        }
    }

    public class PingResult
    {
        internal PingResult()
        {
        }
    }

    public class OrgScopedID
    {
        internal OrgScopedID()
        {
        }
    }

    public class UserProof
    {
        internal UserProof()
        {
        }
    }
}
