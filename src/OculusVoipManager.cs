/*
 * Tracks a VoIP connection state per peer ID over the Oculus Platform Voip API and raises events
 * as it changes. Initialize registers the request and state-change callbacks. Incoming requests
 * are accepted and outgoing calls started by Connect, each recording an in-progress state that
 * platform state changes turn into Connected, Timeout or Closed. SetAudioSource must come before
 * any accept or connect, since both write senderID on it. Accepts, connects and platform callbacks
 * pass the live dictionary to OnConnectionStateChanged; Disconnect updates it without an event.
 */
using Oculus.Platform;
using Oculus.Platform.Models;
using System.Collections.Generic;

public class OculusVoipManager
{
	/// <summary>
	/// RequestedConnection and AcceptedConnection are the in-progress states; with Connected they
	/// count as active and block a new start or accept.
	/// </summary>
	public enum ConnectionState
	{
		Undefined,
		RequestedConnection,
		AcceptedConnection,
		Connected,
		Timeout,
		Closed
	}

	private VoipAudioSourceHiLevel voipAudioSource;

	private Dictionary<ulong, ConnectionState> connectionStateDictionary = new Dictionary<ulong, ConnectionState>();

	/// <summary>
	/// Receives the live dictionary, not a copy.
	/// </summary>
	public event System.Action<Dictionary<ulong, ConnectionState>> OnConnectionStateChanged;

	public event System.Action<Oculus.Platform.Models.NetworkingPeer> OnConnect;

	public event System.Action<Oculus.Platform.Models.NetworkingPeer> OnTimeout;

	public event System.Action<Oculus.Platform.Models.NetworkingPeer> OnDisconnect;

	/// <summary>
	/// Until this runs, no requests or state changes reach this class.
	/// </summary>
	public void Initialize()
	{
		Oculus.Platform.Voip.SetVoipConnectRequestCallback(VoipConnectRequestCallback);
		Oculus.Platform.Voip.SetVoipStateChangeCallback(VoipStateChangedCallback);
	}

	/// <summary>
	/// Error messages go to HandleError, which does nothing, so they change no state.
	/// </summary>
	private void VoipConnectRequestCallback(Message<NetworkingPeer> msg)
	{
		if (msg.IsError)
		{
			HandleError(msg);
		}
		else
		{
			HandleConnectRequest(msg.Data);
		}
	}

	private void VoipStateChangedCallback(Message<NetworkingPeer> msg)
	{
		if (msg.IsError)
		{
			HandleError(msg);
		}
		else
		{
			HandleConnectionStateChanged(msg.Data);
		}
	}

	/// <summary>
	/// An unknown peer is added as Undefined and then accepted; an active peer is ignored, so
	/// repeated requests don't accept twice.
	/// </summary>
	private void HandleConnectRequest(Oculus.Platform.Models.NetworkingPeer peer)
	{
		ulong userID = peer.ID;
		if (!connectionStateDictionary.ContainsKey(userID))
		{
			connectionStateDictionary.Add(userID, ConnectionState.Undefined);
		}
		if (connectionStateDictionary[userID] != ConnectionState.Connected && connectionStateDictionary[userID] != ConnectionState.RequestedConnection && connectionStateDictionary[userID] != ConnectionState.AcceptedConnection)
		{
			connectionStateDictionary[userID] = ConnectionState.AcceptedConnection;
			// The audio source is pointed at the peer most recently accepted or started.
			voipAudioSource.senderID = userID;
			Oculus.Platform.Voip.Accept(userID);
			if (this.OnConnectionStateChanged != null)
			{
				this.OnConnectionStateChanged(connectionStateDictionary);
			}
		}
	}

	/// <summary>
	/// Timeout and Closed are recorded whatever the prior state; other platform states leave the
	/// entry as it is. The change event fires in every case, even when nothing changed.
	/// </summary>
	private void HandleConnectionStateChanged(Oculus.Platform.Models.NetworkingPeer peer)
	{
		ulong userID = peer.ID;
		if (!connectionStateDictionary.ContainsKey(userID))
		{
			connectionStateDictionary.Add(userID, ConnectionState.Undefined);
		}
		// Connected counts for peers we requested and for peers whose request we accepted.
		switch (peer.State)
		{
		case PeerConnectionState.Connected:
			if (connectionStateDictionary[userID] == ConnectionState.RequestedConnection || connectionStateDictionary[userID] == ConnectionState.AcceptedConnection)
			{
				connectionStateDictionary[userID] = ConnectionState.Connected;
				if (this.OnConnect != null)
				{
					this.OnConnect(peer);
				}
			}
			break;
		case PeerConnectionState.Timeout:
			connectionStateDictionary[userID] = ConnectionState.Timeout;
			if (this.OnTimeout != null)
			{
				this.OnTimeout(peer);
			}
			break;
		case PeerConnectionState.Closed:
			connectionStateDictionary[userID] = ConnectionState.Closed;
			if (this.OnDisconnect != null)
			{
				this.OnDisconnect(peer);
			}
			break;
		}
		if (this.OnConnectionStateChanged != null)
		{
			this.OnConnectionStateChanged(connectionStateDictionary);
		}
	}

	private void HandleError(Oculus.Platform.Message msg)
	{
	}

	public void SetAudioSource(VoipAudioSourceHiLevel voipAudioSource)
	{
		this.voipAudioSource = voipAudioSource;
	}

	/// <summary>
	/// Starts a call for a new peer or one that is Undefined, Timeout or Closed; active peers are
	/// ignored.
	/// </summary>
	public void Connect(ulong userID)
	{
		if (!connectionStateDictionary.ContainsKey(userID))
		{
			connectionStateDictionary.Add(userID, ConnectionState.RequestedConnection);
			voipAudioSource.senderID = userID;
			Oculus.Platform.Voip.Start(userID);
			if (this.OnConnectionStateChanged != null)
			{
				this.OnConnectionStateChanged(connectionStateDictionary);
			}
		}
		else if (connectionStateDictionary[userID] != ConnectionState.Connected && connectionStateDictionary[userID] != ConnectionState.RequestedConnection && connectionStateDictionary[userID] != ConnectionState.AcceptedConnection)
		{
			connectionStateDictionary[userID] = ConnectionState.RequestedConnection;
			voipAudioSource.senderID = userID;
			Oculus.Platform.Voip.Start(userID);
			if (this.OnConnectionStateChanged != null)
			{
				this.OnConnectionStateChanged(connectionStateDictionary);
			}
		}
	}

	/// <summary>
	/// True only when the system reports Muted.
	/// </summary>
	public bool IsMicrophoneMuted()
	{
		return Oculus.Platform.Voip.GetSystemVoipMicrophoneMuted() == VoipMuteState.Muted;
	}

	public void SetMicrophoneMute(bool value)
	{
		if (value)
		{
			Oculus.Platform.Voip.SetMicrophoneMuted(VoipMuteState.Muted);
		}
		else
		{
			Oculus.Platform.Voip.SetMicrophoneMuted(VoipMuteState.Unmuted);
		}
	}

	/// <summary>
	/// Unknown peers are ignored; Stop is only called for active peers, but every known peer ends
	/// up Closed.
	/// </summary>
	public void Disconnect(ulong userID)
	{
		if (!connectionStateDictionary.ContainsKey(userID))
		{
			return;
		}
		if (connectionStateDictionary[userID] == ConnectionState.Connected || connectionStateDictionary[userID] == ConnectionState.RequestedConnection || connectionStateDictionary[userID] == ConnectionState.AcceptedConnection)
		{
			Oculus.Platform.Voip.Stop(userID);
		}
		connectionStateDictionary[userID] = ConnectionState.Closed;
	}
}
