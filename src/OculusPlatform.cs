/*
 * Wraps the Oculus Platform SDK for a Unity scene. Initialize starts the SDK for the running
 * platform, wires up the user, networking, voice and matchmaking helpers, and sends the first
 * logged-in user, friends and entitlement requests. Update pumps Request.RunCallbacks every frame,
 * which is when SDK replies reach the helpers; the helpers' results are then raised again as this
 * component's events. After matchmaking reports a remote user, the side with the smaller user ID
 * opens the peer connection. Each peer's progress is kept in one dictionary, and that dictionary
 * is handed whole to OnP2PConnectionStateChanged. The ID comparisons need loggedInUser to be set
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;
/// <summary>
/// Because this is a MonoBehaviour, it must sit on an active GameObject; otherwise Update never
/// runs and no callbacks are delivered.
/// </summary>
public class OculusPlatform : MonoBehaviour
{
	// Events
	public event Action<bool> OnIsUserEntitledToApplication;
	public event Action<User> OnGetLoggedInUser;
	public event Action<User> OnGetUser;
	public event Action<UserList> OnGetLoggedInUserFriends;
	public event Action<UserList> OnGetInvitableUserFriends;
	/// <summary>
	/// Owns the user-query helper. The Handle methods below raise its completion events again
	/// through this class's events.
	/// </summary>
	private OculusPlatformUsers users = new OculusPlatformUsers();

    // Relevant data
    private User loggedInUser;

    // Networking
    public OculusPlatformNet P2P = new OculusPlatformNet();

    // Voice
    private OculusVoipManager voipManager = new OculusVoipManager();

    // Matchmaking
    private OculusMatchmakingManager matchmakingManager = new OculusMatchmakingManager();
    /// <summary>
    /// Decides whether an incoming peer request is accepted at once or passed to
    /// OnP2PReceivedConnectionRequest. QueueForRandomMatch sets it; Initialize, LeaveQueue and
    /// LeaveMatch clear it.
    /// </summary>
    private bool acceptP2PConnectionRequestsAutomatically;

    // P2P Connection State
    public enum P2PConnectionState
    {
        /// <summary>
        /// Marks a peer first seen through an incoming request or a state report, before this side
        /// has chosen to connect or accept.
        /// </summary>
        Undefined,
        RequestedConnection,
        AcceptedConnection,
        Connected,
        Timeout,
        Closed,
    };
    public event Action<Room> OnRoomUpdateNotification;
    public event Action<ulong> OnP2PReceivedConnectionRequest;
    /// <summary>
    /// Listeners receive the live dictionary, not a copy, so anything they change alters this
    /// class's own tracking.
    /// </summary>
    public event Action<Dictionary<ulong, P2PConnectionState>> OnP2PConnectionStateChanged;
    public event Action<NetworkingPeer> OnP2PConnectAsHost;
    public event Action<NetworkingPeer> OnP2PConnectAsGuest;
    public event Action<NetworkingPeer> OnP2PTimeout;
    public event Action<NetworkingPeer> OnP2PDisconnect;
    /// <summary>
    /// Keyed by remote user ID. Entries are added but never removed, so a departed peer stays as
    /// Closed or Timeout, and ConnectToUser can reopen it.
    /// </summary>
    private Dictionary<ulong, P2PConnectionState> P2PConnectionStateDictionary = new Dictionary<ulong, P2PConnectionState>();

    // Initialization
    public void Initialize()
    {
        if (Application.isEditor)
        {
            Core.Initialize();
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            Core.Initialize(appId: "YOUR_WINDOWS_APP_ID");
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            Core.Initialize(appId: "YOUR_ANDROID_APP_ID");
        }
        else
        {
            // Any other player platform fails here, before any helper or callback has been wired.
            throw new System.NotImplementedException("Oculus platform is not implemented on this platform yet.");
        }

        // Starts outside matchmaking, so incoming peer requests are reported to listeners rather
        // than accepted.
        acceptP2PConnectionRequestsAutomatically = false;

        users.Initialize();
        // Registers the SDK's peer-request and connection-state callbacks that feed the handlers
        // subscribed below.
        P2P.Initialize();
        voipManager.Initialize();
        matchmakingManager.Initialize();
        // Room updates from matchmaking are forwarded unchanged.
        matchmakingManager.OnRoomUpdate += room => { if (OnRoomUpdateNotification != null) OnRoomUpdateNotification(room); };

        // Setup callbacks
        users.OnGetLoggedInUser += HandleGetLoggedInUser;
        // The reply comes back through RunCallbacks in Update, so the result arrives on a later
        // frame.
        GetLoggedInUser();

        users.OnGetUser += HandleGetUser;

        users.OnGetLoggedInUserFriends += HandleGetLoggedInUserFriends;
        GetLoggedInUserFriends();

        users.OnGetInvitableUsers += HandleGetInvitableUsers;

        P2P.OnPeerConnectRequest += HandleP2PConnectRequest;
        P2P.OnConnectionStateChanged += HandleP2PConnectionStateChanged;

        // The answer goes to OnIsUserEntitledToApplication.
        IsUserEntitledToApplication();
    }

    // Update (think of this as the Main game loop)
    void Update()
    {
        // Without this call, no request completion or notification registered by the helpers is
        // ever delivered.
        Oculus.Platform.Request.RunCallbacks();
    }


    // Entitlements
    public void IsUserEntitledToApplication()
    {
        var request = Entitlements.IsUserEntitledToApplication();
        request.OnComplete(IsUserEntitledToApplicationCallback);
    }
    void IsUserEntitledToApplicationCallback(Message msg)
    {
        if (OnIsUserEntitledToApplication != null)
        {
            OnIsUserEntitledToApplication(msg.IsError);
        }
    }

    // Users
    public void GetLoggedInUser()
    {
        users.GetLoggedInUser();
    }
    public void GetUser(UInt64 userID)
    {
        users.GetUser(userID);

    }
    public void GetLoggedInUserFriends()
    {
        users.GetLoggedInUserFriends();
    }

    public void GetInvitableUserFriends()
    {
        users.GetInvitableUsers();
    }

    // Users
    void HandleGetLoggedInUser(User user)
    {
        // Cached for the host/guest ID comparisons. This is also the only place matchmaking is
        // given the user.
        loggedInUser = user;
        matchmakingManager.SetUser(user);
        if (OnGetLoggedInUser != null)
        {
            OnGetLoggedInUser(user);
        }
    }

    void HandleGetUser(User user)
    {
        if (OnGetUser != null)
        {
            OnGetUser(user);
        }
    }

    void HandleGetLoggedInUserFriends(UserList userList)
    {
        if (OnGetLoggedInUserFriends != null)
        {
            OnGetLoggedInUserFriends(userList);
        }
    }

    void HandleGetInvitableUsers(UserList userList)
    {
        if (OnGetInvitableUserFriends != null)
        {
            OnGetInvitableUserFriends(userList);
        }
    }

    #region Networking
    // P2P Connection
    public void QueueForRandomMatch()
    {
        // Set before queuing, so a peer request from the matched opponent is accepted without
        // asking listeners.
        acceptP2PConnectionRequestsAutomatically = true;
        if (matchmakingManager != null)
        {
            // Subscribed on each queue call. The handler removes itself after the first remote
            // user, so each queue handles one match.
            matchmakingManager.OnRemoteUserAdded += HandleRemoteUserAdded;
            matchmakingManager.QueueForRandomMatch();
        }
    }
    public void LeaveQueue()
    {
        acceptP2PConnectionRequestsAutomatically = false;
        if (matchmakingManager != null)
        {
            matchmakingManager.LeaveQueue();
        }
    }
    public void LeaveMatch()
    {
        acceptP2PConnectionRequestsAutomatically = false;
        if (matchmakingManager != null)
        {
            // Like the queue handler, this one removes itself after its first call.
            matchmakingManager.OnLeaveMatch += HandleLeaveMatch;
            matchmakingManager.LeaveMatch();
        }
    }

    void HandleRemoteUserAdded(UInt64 remoteUserID)
    {
        matchmakingManager.OnRemoteUserAdded -= HandleRemoteUserAdded;
        // If our ID < remoteUserID, we are the host
        if (loggedInUser.ID < remoteUserID)
        {
            // With IDs 5 and 9, user 5 calls ConnectToUser(9), while user 9 waits for that
            // request, which HandleP2PConnectRequest accepts because queuing set the flag.
            ConnectToUser(remoteUserID);
        }
    }
    void HandleLeaveMatch(UInt64 remoteUserID)
    {
        matchmakingManager.OnLeaveMatch -= HandleLeaveMatch;
        // A remote ID of zero skips the disconnect. The handler is already unsubscribed either
        // way.
        if (remoteUserID != 0)
        {
            DisconnectFromUser(remoteUserID);        
        }
    }


    #region Voip
    // Audio Sources
    public void SetVoipAudioSource(GameObject mouthObject)
    {
        if (voipManager != null)
        {
            // Reuses an existing VoipAudioSourceHiLevel on the object or adds one, so repeated
            // calls don't stack components.
            VoipAudioSourceHiLevel voipAudioSource = mouthObject.GetComponent<VoipAudioSourceHiLevel>();
            if (voipAudioSource == null)
            {
                voipAudioSource = mouthObject.AddComponent<VoipAudioSourceHiLevel>();
            }
            voipManager.SetAudioSource(voipAudioSource);
        }
    }

    // Connect
    public void VoipConnect(UInt64 userID)
    {
        if (voipManager != null)
        {
            voipManager.Connect(userID);
        }
    }
    public void VoipDisconnect(UInt64 userID)
    {
        if (voipManager != null)
        {
            voipManager.Disconnect(userID);
        }
    }

    // Mic Controls
    public void VoipSetMicrophoneMute(bool value)
    {
        if (voipManager != null)
        {
            voipManager.SetMicrophoneMute(value);
        }
    }
    public bool IsVoipMicrophoneMuted()
    {
        // Reports unmuted when there is no voice manager.
        return (voipManager != null) ? voipManager.IsMicrophoneMuted() : false;
    }


    #endregion

    #region Scratch
    public void ConnectToUser(UInt64 userID)
    {
        if (!P2PConnectionStateDictionary.ContainsKey(userID))
        {
            // Recorded as RequestedConnection before P2P.Connect, so HandleP2PConnectRequest drops
            // a crossing request from the same peer.
            P2PConnectionStateDictionary.Add(userID, P2PConnectionState.RequestedConnection);
            P2P.Connect(userID);
            if (OnP2PConnectionStateChanged != null)
            {
                OnP2PConnectionStateChanged(P2PConnectionStateDictionary);
            }
        }
        else if (P2PConnectionStateDictionary[userID] == P2PConnectionState.Connected ||
                P2PConnectionStateDictionary[userID] == P2PConnectionState.RequestedConnection ||
                P2PConnectionStateDictionary[userID] == P2PConnectionState.AcceptedConnection)
        {
            // Already connected or connecting: nothing changes and no event fires.
            return;
        }
        else
        {
            // Closed, Timeout and Undefined peers are reconnected the same way as new ones.
            P2PConnectionStateDictionary[userID] = P2PConnectionState.RequestedConnection;
            P2P.Connect(userID);
            if (OnP2PConnectionStateChanged != null)
            {
                OnP2PConnectionStateChanged(P2PConnectionStateDictionary);
            }
        }
    }
    public void DisconnectFromUser(UInt64 userID)
    {
        if (!P2PConnectionStateDictionary.ContainsKey(userID))
        {
            // Unknown IDs are ignored.
            return;
        }
        if (P2PConnectionStateDictionary[userID] == P2PConnectionState.Connected ||
                P2PConnectionStateDictionary[userID] == P2PConnectionState.RequestedConnection ||
                P2PConnectionStateDictionary[userID] == P2PConnectionState.AcceptedConnection)
        {
            // Close is sent only for live or pending links. Timeout and Undefined entries are just
            // marked Closed.
            P2P.Close(userID);
        }
        // No state-change event is raised for this.
        P2PConnectionStateDictionary[userID] = P2PConnectionState.Closed;
    }
    public void AcceptConnectionRequest(UInt64 userID)
    {
        // Only peers already recorded can be accepted, such as one announced through
        // OnP2PReceivedConnectionRequest. Unknown IDs are ignored.
        if (P2PConnectionStateDictionary.ContainsKey(userID))
        {
            P2PConnectionStateDictionary[userID] = P2PConnectionState.AcceptedConnection;
            P2P.Accept(userID);
            if (OnP2PConnectionStateChanged != null)
            {
                OnP2PConnectionStateChanged(P2PConnectionStateDictionary);
            }
        }
    }


    void HandleP2PConnectRequest(NetworkingPeer peer)
    {
        UInt64 userID = peer.ID;
        if (!P2PConnectionStateDictionary.ContainsKey(userID))
        {
            // A first request is recorded as Undefined so the checks below can read the entry.
            P2PConnectionStateDictionary.Add(userID, P2PConnectionState.Undefined);
        }
        if (P2PConnectionStateDictionary[userID] == P2PConnectionState.Connected ||
            P2PConnectionStateDictionary[userID] == P2PConnectionState.RequestedConnection ||
            P2PConnectionStateDictionary[userID] == P2PConnectionState.AcceptedConnection)
        {
            // A request from a peer that is already connecting or connected is dropped.
            return;
        }
        else if (!acceptP2PConnectionRequestsAutomatically)
        {
            // Outside matchmaking, listeners decide and answer through AcceptConnectionRequest.
            // The entry stays Undefined until then.
            if (OnP2PReceivedConnectionRequest != null)
            {
                OnP2PReceivedConnectionRequest(userID);
            }
        }
        else
        {
            // During matchmaking, the request is accepted straight away and listeners only see the
            // new state.
            P2PConnectionStateDictionary[userID] = P2PConnectionState.AcceptedConnection;
            P2P.Accept(userID);
            if (OnP2PConnectionStateChanged != null)
            {
                OnP2PConnectionStateChanged(P2PConnectionStateDictionary);
            }
        }
    }

    void HandleP2PConnectionStateChanged(NetworkingPeer peer)
    {
        UInt64 userID = peer.ID;
        if (!P2PConnectionStateDictionary.ContainsKey(userID))
        {
            // A state report for an unseen peer first records it as Undefined.
            P2PConnectionStateDictionary.Add(userID, P2PConnectionState.Undefined);
        }
        // Only Connected, Timeout and Closed are mapped. Any other SDK state leaves the entry
        // unchanged, but the dictionary event below still fires.
        switch (peer.State)
        {
            case PeerConnectionState.Connected:
                P2PConnectionStateDictionary[userID] = P2PConnectionState.Connected;
                // The same rule as matchmaking: user 5 seeing peer 9 raises OnP2PConnectAsHost,
                // and user 9 seeing peer 5 raises OnP2PConnectAsGuest.
                if (loggedInUser.ID < peer.ID)
                {
                    if (OnP2PConnectAsHost != null)
                    {
                        OnP2PConnectAsHost(peer);
                    }
                }
                else
                {
                    if (OnP2PConnectAsGuest != null)
                    {
                        OnP2PConnectAsGuest(peer);
                    }
                }
                break;
            case PeerConnectionState.Timeout:
                P2PConnectionStateDictionary[userID] = P2PConnectionState.Timeout;
                if (OnP2PTimeout != null)
                {
                    OnP2PTimeout(peer);
                }
                break;
            case PeerConnectionState.Closed:
                P2PConnectionStateDictionary[userID] = P2PConnectionState.Closed;
                if (OnP2PDisconnect != null)
                {
                    OnP2PDisconnect(peer);
                }
                break;
        }

        if (OnP2PConnectionStateChanged != null)
        {
            OnP2PConnectionStateChanged(P2PConnectionStateDictionary);
        }
    }
    #endregion

    #endregion
}

public class OculusRoomManager
{
    // Rooms and users
    private User loggedInUser;
    /// <summary>
    /// Zero means no room. LeaveRoom resets it to zero after leaving.
    /// </summary>
    private UInt64 currentRoomID;
    private UInt64 otherUserID;

    // Room State
    private enum RoomState
    {
        Unknown,
        RequestedRoom,
        AcceptedRoomInvite,
        InRoom,
        LeavingRoom,
    };

	public void Initialize()
	{
		Rooms.SetUpdateNotificationCallback(UpdateNotificationCallback);
	}

    public void SetUser(User user)
    {
        loggedInUser = user;
    }
    void UpdateNotificationCallback(Message<Room> msg)
    {
        // Error messages go to HandleError, and successful updates go to HandleUpdateNotification.
        if (msg.IsError)
        {
            HandleError(msg);
            return;
        }
        HandleUpdateNotification(msg.Data);
    }
    void HandleUpdateNotification(Room room)
    {
    }

    void HandleError(Message msg)
    {
    }

    public void LeaveRoom()
    {
        // Leaves only when a room is set, and clears the ID so a second call does nothing.
        if (currentRoomID != 0)
        {
            Oculus.Platform.Rooms.Leave(currentRoomID);
            currentRoomID = 0;
        }
    }

    public void QueueForMatch()
    {
    }
}
