/*
 * Wraps the SDK's Net peer-to-peer API. Most methods pass straight through, and Initialize
 * registers the SDK notifications that feed OnPeerConnectRequest and OnConnectionStateChanged.
 * These notifications and the ping reply fire only while Request.RunCallbacks is pumped. Error
 * messages are dropped without raising any event.
 */
using System;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class OculusPlatformNet
{
    // Events
    public event Action<PingResult> OnEchoReply;
    public event Action<NetworkingPeer> OnPeerConnectRequest;
    public event Action<NetworkingPeer> OnConnectionStateChanged;

    // Initialization
    public void Initialize()
    {
        // Must run before any peer request or state change can be reported.
        Net.SetPeerConnectRequestCallback(PeerConnectRequestCallback);
        Net.SetConnectionStateChangedCallback(ConnectionStateChangedCallback);
    }

    // Base methods
    public Packet ReadPacket()
    {
        return Net.ReadPacket();
    }
    public bool SendPacket(UInt64 userID, byte[] bytes, SendPolicy sendPolicy)
    {
        return Net.SendPacket(userID, bytes, sendPolicy);
    }
    public void Connect(UInt64 userID)
    {
        Net.Connect(userID);
    }
    public void Accept(UInt64 userID)
    {
        Net.Accept(userID);
    }
    public void Close(UInt64 userID)
    {
        Net.Close(userID);
    }
    public bool IsConnected(UInt64 userID)
    {
        return Net.IsConnected(userID);
    }
    public Request<PingResult> Ping(UInt64 userID)
    {
        // The caller gets the request back and can chain more handlers. A successful result also
        // goes to OnEchoReply.
        return Net.Ping(userID).OnComplete(EchoReplyCallback);
    }

    // Convenience methods for public rooms
    public bool SendPacketToCurrentRoom(byte[] bytes, SendPolicy sendPolicy)
    {
        return Net.SendPacketToCurrentRoom(bytes, sendPolicy);
    }
    public bool AcceptForCurrentRoom()
    {
        return Net.AcceptForCurrentRoom();
    }
    public void CloseForCurrentRoom()
    {
        Net.CloseForCurrentRoom();
    }

    // Callbacks
    void EchoReplyCallback(Message<PingResult> msg)
    {
        if (msg.IsError)
        {
            // Failed pings raise nothing, so listeners can't tell a failure from a reply that
            // hasn't arrived.
            return;
        }
        if (OnEchoReply != null)
        {
            OnEchoReply(msg.Data);
        }
    }
    void PeerConnectRequestCallback(Message<NetworkingPeer> msg)
    {
        if (msg.IsError)
        {
            // A failed notification is dropped, so HandleP2PConnectRequest never sees it.
            return;
        }
        if (OnPeerConnectRequest != null)
        {
            OnPeerConnectRequest(msg.Data);
        }
    }

    void ConnectionStateChangedCallback(Message<NetworkingPeer> msg)
    {
        if (msg.IsError)
        {
            // Error states never reach the state-change listeners.
            return;
        }
        if (OnConnectionStateChanged != null)
        {
            OnConnectionStateChanged(msg.Data);
        }
    }
}
