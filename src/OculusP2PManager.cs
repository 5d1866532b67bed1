/*
 * Tracks a ConnectionState for each peer user ID and drives Oculus Platform peer-to-peer links.
 * Connect sends a request. Incoming requests are accepted automatically unless a link with that
 * peer is already pending or open. Platform notifications move entries to Connected, Timeout or
 * Closed. A peer whose entry was RequestedConnection when the link came up is reported through
 * OnConnectAsHost, and any other through OnConnectAsGuest, so the side that called Connect becomes
 * host. Most changes raise OnConnectionStateChanged. Initialize must run before notifications can
 * arrive.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class OculusP2PManager
{


    public enum ConnectionState
    {
        Undefined,
        RequestedConnection,
        AcceptedConnection,
        Connected,
        Timeout,
        Closed,
    };

    public event Action<ulong> OnReceivedConnectionRequest;
    /// <summary>
    /// Listeners receive the manager's own dictionary instance, not a snapshot, so later state
    /// changes show through it.
    /// </summary>
    public event Action<Dictionary<ulong, ConnectionState>> OnConnectionStateChanged;
    public event Action<NetworkingPeer> OnConnectAsHost, OnConnectAsGuest, OnTimeout, OnDisconnect;

    /// <summary>
    /// A user ID gets an entry the first time it appears in a request, a notification, or a Connect
    /// call.
    /// </summary>
    private Dictionary<ulong, ConnectionState> connectionStateDictionary = new Dictionary<ulong, ConnectionState>();

    public virtual void Initialize()
    {
        Net.SetPeerConnectRequestCallback(PeerConnectRequestCallback);
        Net.SetConnectionStateChangedCallback(ConnectionStateChangedCallback);
    }

    private void PeerConnectRequestCallback(Message<NetworkingPeer> msg)
    {
        if (msg.IsError)
        {
            HandleError(msg);
            return;
        }
        HandleConnectRequest(msg.Data);
    }

    private void ConnectionStateChangedCallback(Message<NetworkingPeer> msg)
    {
        if (msg.IsError)
        {
            HandleError(msg);
            return;
        }
        HandleConnectionStateChanged(msg.Data);
    }

    private void HandleConnectRequest(NetworkingPeer peer)
    {
        ulong userID = peer.ID;

        if (!connectionStateDictionary.ContainsKey(userID))
        {
            connectionStateDictionary.Add(userID, ConnectionState.Undefined);
        }

        // A duplicate request is ignored while the peer is connected, requesting or accepted.
        // Undefined, Timeout and Closed fall through, so the peer can link again after a timeout
        // or close.
        if (connectionStateDictionary[userID] == ConnectionState.Connected ||
            connectionStateDictionary[userID] == ConnectionState.RequestedConnection ||
            connectionStateDictionary[userID] == ConnectionState.AcceptedConnection)
        {
            return;
        }

		connectionStateDictionary[userID] = ConnectionState.AcceptedConnection;
        Net.Accept(userID);

        if(OnConnectionStateChanged != null)
        {
            OnConnectionStateChanged(connectionStateDictionary);
        }
    }

    private void HandleConnectionStateChanged(NetworkingPeer peer)
    {
        ulong userID = peer.ID;

        if (!connectionStateDictionary.ContainsKey(userID))
        {
            connectionStateDictionary.Add(userID, ConnectionState.Undefined);
        }

        switch (peer.State)
        {
            case PeerConnectionState.Connected:
                // Example: A calls Connect(B), and A's entry for B becomes RequestedConnection. B
                // receives the request and marks A as AcceptedConnection. When the link comes up,
                // A raises OnConnectAsHost and B raises OnConnectAsGuest.
                if (connectionStateDictionary[userID] == ConnectionState.RequestedConnection)
                {
                    connectionStateDictionary[userID] = ConnectionState.Connected;
                    if (OnConnectAsHost != null)
                    {
                        OnConnectAsHost(peer);
                    }
                }
                else
                {
                    connectionStateDictionary[userID] = ConnectionState.Connected;
                    if (OnConnectAsGuest != null)
                    {
                        OnConnectAsGuest(peer);
                    }
                }
                break;
            case PeerConnectionState.Timeout:
                connectionStateDictionary[userID] = ConnectionState.Timeout;
                if (OnTimeout != null)
                {
                    OnTimeout(peer);
                }
                break;
            case PeerConnectionState.Closed:
                connectionStateDictionary[userID] = ConnectionState.Closed;
                if (OnDisconnect != null)
                {
                    OnDisconnect(peer);
                }
                break;
            // Any other platform state leaves the entry unchanged, though the change event below
            // still fires.
            default:
                break;
        }
        if(OnConnectionStateChanged != null)
        {
            OnConnectionStateChanged(connectionStateDictionary);
        }
    }

    private void HandleError(Message msg)
    {

    }

    public void Connect(ulong userID)
    {
        // A peer never seen before is marked RequestedConnection and connected immediately,
        // skipping the state check below.
        if (!connectionStateDictionary.ContainsKey(userID))
        {
            connectionStateDictionary.Add(userID, ConnectionState.RequestedConnection);
            Net.Connect(userID);
            if (OnConnectionStateChanged != null)
            {
                OnConnectionStateChanged(connectionStateDictionary);
            }
            return;
        }
        if (connectionStateDictionary[userID] == ConnectionState.Connected ||
            connectionStateDictionary[userID] == ConnectionState.RequestedConnection ||
            connectionStateDictionary[userID] == ConnectionState.AcceptedConnection)
        {
            return;
        }

        connectionStateDictionary[userID] = ConnectionState.RequestedConnection;
        Net.Connect(userID);

		if(OnConnectionStateChanged != null)
		{
			OnConnectionStateChanged(connectionStateDictionary);
		}
    }

    public void Disconnect(ulong userID)
    {
        if (!connectionStateDictionary.ContainsKey(userID))
        {
            return;
        }
        // Net.Close is called only for live or pending links. The entry becomes Closed in every
        // case, and no change event is raised here.
        if (connectionStateDictionary[userID] == ConnectionState.Connected ||
            connectionStateDictionary[userID] == ConnectionState.RequestedConnection ||
            connectionStateDictionary[userID] == ConnectionState.AcceptedConnection)
        {
            Net.Close(userID);
        }
        connectionStateDictionary[userID] = ConnectionState.Closed;
    }

    public void AcceptConnectionRequest(ulong userID)
    {
        // Unknown IDs are ignored. A known ID is accepted whatever its current state.
        if(connectionStateDictionary.ContainsKey(userID))
        {
            connectionStateDictionary[userID] = ConnectionState.AcceptedConnection;
            Net.Accept(userID);
            if(OnConnectionStateChanged != null)
            {
                OnConnectionStateChanged(connectionStateDictionary);
            }
        }
    }    
}
