/*
 * Carries a chess match with a remote player over the Oculus Platform peer-to-peer connection.
 * Outgoing actions are packed into byte packets whose first byte is a MessageID. Moves, draw
 * offers and resignations go out reliably, avatar settings and head poses go out unreliably, and
 * SendPacket drops any packet when no connection is present. CheckForMessages, polled by the game,
 * drains the incoming queue, dispatches each packet on its first byte and raises the matching
 * event with the decoded data. PeerConnected must run before packets are sent or read.
 */
using UnityEngine;
using System;

public class ChessOpponentHuman : IChessOpponent
{
    /// <summary>
    /// Every packet starts with one of these bytes, so both peers must use the same values.
    /// CheckForMessages recognizes RuntimePlatform and RoomSettings but acts on neither.
    /// </summary>
    private static class MessageID
    {
        public const byte ChessMove = 100;
        public const byte ChessOfferDraw = 101;
        public const byte ChessAcceptDraw = 102;
        public const byte ChessResign = 103;
        public const byte AvatarSettings = 104;
        public const byte HeadPose = 105;
        public const byte RuntimePlatform = 106;
        public const byte RoomSettings = 107;
    }
    
    /// <summary>
    /// Three position floats plus four rotation floats; this fixes the head pose packet at 1 + 7 ×
    /// 4 = 29 bytes and the avatar packet at 33 bytes.
    /// </summary>
    private const int numberOfHeadPoseValues = 7;

    //----------------------------------------------------------
    // Connect and Disconnect
    
    private OculusPlatformNet P2P;
    /// <summary>
    /// Set by PeerConnected and cleared by Disconnected; SendPacket uses its ID to address the
    /// packet and to check the connection.
    /// </summary>
    private Oculus.Platform.Models.NetworkingPeer peer;
    
    /// <summary>
    /// Must be called before anything is sent or CheckForMessages runs, since both use P2P.
    /// </summary>
    public void PeerConnected(OculusPlatformNet P2PNetworking, Oculus.Platform.Models.NetworkingPeer connectedPeer)
    {
        P2P = P2PNetworking;
        peer = connectedPeer;
    }
    
    /// <summary>
    /// After this, SendPacket drops every outgoing packet at its null check.
    /// </summary>
    public void Disconnected()
    {
        P2P = null;
        peer = null;
    }

    //------------------------------------------------------------
    // Initialize and Reset

    public void Initialize()
    {

    }
    
    /// <summary>
    /// Reset and SetDifficulty leave the connection and the callbacks untouched.
    /// </summary>
    public void Reset()
    {

    }
    
    //------------------------------------------------------------
    // SetDifficulty

    public void SetDifficulty(int difficulty)
    {

    }

    //------------------------------------------------------------
    // Move

    public void Move(string move)
    {
        // Send chess move message to opponent
        
        SendMoveMessage(move);
    }
    
    //------------------------------------------------------------
    // OfferDraw, AcceptDraw, Resign
    
    public void OfferDraw()
    {
        // Draw offers, draw acceptance and resignation carry no data, so each is a one-byte packet
        // holding only its ID.
        SendSimpleChessMessage(MessageID.ChessOfferDraw);
    }
    
    public void AcceptDraw()
    {
        SendSimpleChessMessage(MessageID.ChessAcceptDraw);
    }
    
    public void Resign()
    {
        SendSimpleChessMessage(MessageID.ChessResign);
    }
    
    //------------------------------------------------------------
    // Avatar Settings and Head Pose

    public void SendUserAvatarSettings(int avatarID, float[] headPoseValues)
    {
        // The seven head pose values are expected in position-then-rotation order, as ChessGame
        // packs them.
        SendAvatarSettingsMessage(avatarID, headPoseValues);
    }
    
    public void SendUserHeadPose(float[] headPoseValues)
    {
        SendHeadPoseMessage(headPoseValues);
    }
    
    //------------------------------------------------------------
    // Register and Remove Callbacks
    
    private event Action<string> OnChessMoveMessageReceived;
    private event Action OnChessOfferDrawMessageReceived;
    private event Action OnChessAcceptDrawMessageReceived;
    private event Action OnChessResignMessageReceived;
    
    private event Action<int, float[]> OnAvatarSettingsMessageReceived;
    private event Action<float[]> OnHeadPoseMessageReceived;
    
    private event Action OnRuntimePlatformMessageReceived;
    private event Action OnRoomSettingsMessageReceived;

    /// <summary>
    /// The public register and remove methods only forward to private ones of the same kind, which
    /// change the events above.
    /// </summary>
    public void RegisterMoveCallback(Action<string> callback)
    {
        RegisterChessMoveCallback(callback);
    }
    
    public void RemoveMoveCallback(Action<string> callback)
    {
        RemoveChessMoveCallback(callback);
    }
    
    public void RegisterOfferDrawCallback(Action callback)
    {
        RegisterChessOfferDrawCallback(callback);
    }
    
    public void RemoveOfferDrawCallback(Action callback)
    {
        RemoveChessOfferDrawCallback(callback);
    }
    
    public void RegisterAcceptDrawCallback(Action callback)
    {
        RegisterChessAcceptDrawCallback(callback);
    }
    
    public void RemoveAcceptDrawCallback(Action callback)
    {
        RemoveChessAcceptDrawCallback(callback);
    }
    
    public void RegisterResignCallback(Action callback)
    {
        RegisterChessResignCallback(callback);
    }
    
    public void RemoveResignCallback(Action callback)
    {
        RemoveChessResignCallback(callback);
    }
    
    public void RegisterAvatarSettingsUpdateCallback(Action<int, float[]> callback)
    {
        RegisterAvatarSettingsCallback(callback);
    }

    public void RemoveAvatarSettingsUpdateCallback(Action<int, float[]> callback)
    {
        RemoveAvatarSettingsCallback(callback);
    }
    
    public void RegisterHeadPoseUpdateCallback(Action<float[]> callback)
    {
        RegisterHeadPoseCallback(callback);
    }
    
    public void RemoveHeadPoseUpdateCallback(Action<float[]> callback)
    {
        RemoveHeadPoseCallback(callback);
    }
    
    
    //------------------------------------------------------------
    // Send Message Methods

//--------------------------

void SendMoveMessage(string move)
{
    // 1 + moveLength bytes
    // byteValue : messageID
    // string : move
    
    int bytesIndex = 0;
    
    // Sized from the UTF-8 byte count plus the ID byte: the move e2e4 gives 1 + 4 = 5 bytes.
    byte[] packetData = new byte[1 + System.Text.Encoding.UTF8.GetByteCount(move)];
    
    // byteValue : messageID
    
    packetData[bytesIndex] = MessageID.ChessMove;
    bytesIndex += 1;
    
    // string : move
    
    System.Text.Encoding.UTF8.GetBytes(move, 0, move.Length, packetData, bytesIndex );
    
    // Moves use the reliable policy, while the pose updates below use the unreliable one and may
    // be lost.
    SendPacket(packetData, Oculus.Platform.SendPolicy.Reliable);
}

//--------------------------

void SendSimpleChessMessage(byte messageID)
{
    // 1 bytes
    // byteValue : messageID
    
    int bytesIndex = 0;
    
    byte[] packetData = new byte[1];
    
    packetData[bytesIndex] = messageID;
    
    SendPacket(packetData, Oculus.Platform.SendPolicy.Reliable);
}

//--------------------------

void SendAvatarSettingsMessage(int avatarID, float[] headPoseValues)
{
    // 33 bytes
    // byteValue : messageID
    // int : userAvatarID
    // Vector3 : headPosition
    // Quaternion : headRotation
    
    int bytesIndex = 0;
    
    // One ID byte, 4 bytes for the avatar ID and 28 for seven floats, giving 33 bytes.
    byte[] packetData = new byte[1 + 4 + 4*numberOfHeadPoseValues];
    
    // byteValue : messageID
    
    packetData[bytesIndex] = MessageID.AvatarSettings;
    bytesIndex += 1;
    
    // float[] : headPoseValues
    // avatarID, headPosition, headRotation
    
    // int : avatarID
    
    System.Buffer.BlockCopy(BitConverter.GetBytes(avatarID), 0, packetData, bytesIndex, 4);
    // BitConverter writes in this machine's byte order, and the receiver reads with BitConverter
    // too, so both ends must share that order.
    bytesIndex += 4;
    
    for (int i = 0 ; i < numberOfHeadPoseValues ; ++i)
    {
        System.Buffer.BlockCopy(BitConverter.GetBytes(headPoseValues[i]), 0, packetData, bytesIndex, 4);
        bytesIndex += 4;
    }
    
    // Sent unreliably, so an avatar update can be lost without notice.
    SendPacket(packetData, Oculus.Platform.SendPolicy.Unreliable);
}

//--------------------------

void SendHeadPoseMessage(float[] headPoseValues)
{
    // 29 bytes
    // byteValue : messageID
    // float[] : headPoseValues
    // headPosition, headRotation
    
    int bytesIndex = 0;
    
    // One ID byte and 28 for seven floats, giving 29 bytes.
    byte[] packetData = new byte[1 + 4*numberOfHeadPoseValues];
    
    // byteValue : messageID
    
    packetData[bytesIndex] = MessageID.HeadPose;
    bytesIndex += 1;
    
    // float[] : headPoseValues
    // headPosition, headRotation
    
    for (int i = 0 ; i < numberOfHeadPoseValues ; ++i)
    {
        // Each float takes the 4 bytes produced by BitConverter.GetBytes, written one after
        // another.
        System.Buffer.BlockCopy(BitConverter.GetBytes(headPoseValues[i]), 0, packetData, bytesIndex, 4);
        bytesIndex += 4;
    }
    
    SendPacket(packetData, Oculus.Platform.SendPolicy.Unreliable);
}

//--------------------------

    void SendPacket(byte[] packetData, Oculus.Platform.SendPolicy sendPolicy)
    {    
        // Packets are dropped silently when no connection was stored or when the peer is no longer
        // connected.
        if (P2P == null)
        {
            return;
        }
        
        if (!P2P.IsConnected(peer.ID))
        {
            return;
        }
        
        P2P.SendPacket(peer.ID, packetData, sendPolicy);
    }
    
    //------------------------------------------------------------
    // RegisterRemoveCallback Type methods

    void RegisterChessMoveCallback(Action<string> callback)
    {
        // Registering the same callback twice makes it run twice per message.
        OnChessMoveMessageReceived += callback;
    }
    
    void RegisterChessOfferDrawCallback(Action callback)
    {
        OnChessOfferDrawMessageReceived += callback;
    }
    
    void RegisterChessAcceptDrawCallback(Action callback)
    {
        OnChessAcceptDrawMessageReceived += callback;
    }
    
    void RegisterChessResignCallback(Action callback)
    {
        OnChessResignMessageReceived += callback;
    }
    
    void RegisterAvatarSettingsCallback(Action<int, float[]> callback)
    {
        OnAvatarSettingsMessageReceived += callback;
    }

    void RegisterHeadPoseCallback(Action<float[]> callback)
    {
        OnHeadPoseMessageReceived += callback;
    }
    
    void RegisterRuntimePlatformCallback(Action callback)
    {
        OnRuntimePlatformMessageReceived += callback;
    }
    
    void RegisterRoomSettingsCallback(Action callback)
    {
        OnRoomSettingsMessageReceived += callback;
    }
    
    void RemoveChessMoveCallback(Action<string> callback)
    {
        // Removes one occurrence of the callback; removing one that was never added does nothing.
        OnChessMoveMessageReceived -= callback;
    }
    
    void RemoveChessOfferDrawCallback(Action callback)
    {
        OnChessOfferDrawMessageReceived -= callback;
    }
    
    void RemoveChessAcceptDrawCallback(Action callback)
    {
        OnChessAcceptDrawMessageReceived -= callback;
    }
    
    void RemoveChessResignCallback(Action callback)
    {
        OnChessResignMessageReceived -= callback;
    }
    
    void RemoveAvatarSettingsCallback(Action<int, float[]> callback)
    {
        OnAvatarSettingsMessageReceived -= callback;
    }
    
    void RemoveHeadPoseCallback(Action<float[]> callback)
    {
        OnHeadPoseMessageReceived -= callback;
    }

    void RemoveRuntimePlatformCallback(Action callback)
    {
        OnRuntimePlatformMessageReceived -= callback;
    }

    void RemoveRoomSettingsCallback(Action callback)
    {
        OnRoomSettingsMessageReceived -= callback;
    }
    
    //------------------------------------------------------------
    // CheckForMessages
    
    public void CheckForMessages()
    {
        Oculus.Platform.Packet packet;
        
        // One 1024-byte buffer is reused for every packet in the loop, so bytes past the current
        // packet's size hold leftovers from earlier packets; ReadBytes copies into it and returns
        // the number of bytes copied.
        byte[] bytesRead = new byte[1024];
        
        // Keeps reading until ReadPacket returns null, so one call handles every queued packet.
        while ((packet = P2P.ReadPacket()) != null)
        {
            int packetSize = (int)packet.ReadBytes(bytesRead);
            
            // Packet is read as an array of bytes
            // Index its element from 0, to index it correctly we need to subtract its messageID field length from its position
            
            switch (bytesRead[0])
            {
                // Dispatch is on the first byte; any ID not listed here is skipped.
                case MessageID.ChessMove:
                    HandleChessMoveMessage(bytesRead, packetSize);
                    break;
                    
                case MessageID.ChessOfferDraw:
                    HandleChessOfferDrawMessage();
                    break;
                    
                case MessageID.ChessAcceptDraw:
                    HandleChessAcceptDrawMessage();
                    break;
                    
                case MessageID.ChessResign:
                    HandleChessResignMessage();
                    break;
                    
                case MessageID.AvatarSettings:
                    HandleAvatarSettingsMessage(bytesRead);
                    break;
                    
                case MessageID.HeadPose:
                    HandleHeadPoseMessage(bytesRead);
                    break;
                    
                // Recognized but consumed without any action.
                case MessageID.RuntimePlatform:
                    break;
                    
                case MessageID.RoomSettings:
                    break;
            }
        }
    }
    
    //------------------------------------------------------------
    // Handle Methods
    
    void HandleChessMoveMessage(byte[] bytesRead, int packetSize)
    {
        // Skips the ID byte; only this packet's bytes are decoded, not the rest of the buffer.
        int bytesIndex = 1; // bytesIndex starts at 1
        
        // The move is the packetSize - 1 bytes after the ID: a 5-byte packet yields the
        // 4-character move e2e4.
        string move = System.Text.Encoding.UTF8.GetString(bytesRead, bytesIndex, packetSize - 1);
        
        if (OnChessMoveMessageReceived != null)
        {
            OnChessMoveMessageReceived(move);
        }
    }
    
    //--------------------------
    
    void HandleChessOfferDrawMessage()
    {
        if (OnChessOfferDrawMessageReceived != null)
        {
            OnChessOfferDrawMessageReceived();
        }
    }
    
    //--------------------------
    
    void HandleChessAcceptDrawMessage()
    {
        if (OnChessAcceptDrawMessageReceived != null)
        {
            OnChessAcceptDrawMessageReceived();
        }
    }
    
    //--------------------------
    
    void HandleChessResignMessage()
    {
        if (OnChessResignMessageReceived != null)
        {
            OnChessResignMessageReceived();
        }
    }
    
    //--------------------------
    
    void HandleAvatarSettingsMessage(byte[] bytesRead)
    {
        // 33 bytes
        // byteValue : messageID
        // int : userAvatarID
        // Vector3 : headPosition
        // Quaternion : headRotation
        
        int bytesIndex = 1; // bytesIndex starts at 1
        
        // int : userAvatarID
        
        int avatarID = BitConverter.ToInt32(bytesRead, bytesIndex);
        // The avatar ID occupies bytes 1 to 4, and the seven floats follow at offsets 5, 9, ...,
        // 29.
        bytesIndex += 4;
        
        // float[] : headPoseValues
        // headPosition, headRotation
        
        float[] headPoseValues = new float[ChessOpponentHuman.numberOfHeadPoseValues];
        
        for (int i = 0 ; i < ChessOpponentHuman.numberOfHeadPoseValues ; ++i)
        {
            headPoseValues[i] = BitConverter.ToSingle(bytesRead, bytesIndex);
            bytesIndex += 4;
        }
        
        if (OnAvatarSettingsMessageReceived != null)
        {
            OnAvatarSettingsMessageReceived(avatarID, headPoseValues);
        }
    }
    
    //--------------------------
    
    void HandleHeadPoseMessage(byte[] bytesRead)
    {
        // 29 bytes
        // byteValue : messageID
        // float[] : headPoseValues
        // headPosition, headRotation
        
        int bytesIndex = 1; // bytesIndex starts at 1
        
        // float[] : headPoseValues
        // headPosition, headRotation
        
        float[] headPoseValues = new float[ChessOpponentHuman.numberOfHeadPoseValues];
        
        // Reads seven floats at offsets 1, 5, ..., 25, the layout that SendHeadPoseMessage writes.
        for (int i = 0 ; i < ChessOpponentHuman.numberOfHeadPoseValues ; ++i)
        {
            headPoseValues[i] = BitConverter.ToSingle(bytesRead, bytesIndex);
            bytesIndex += 4;
        }
        
        if (OnHeadPoseMessageReceived != null)
        {
            OnHeadPoseMessageReceived(headPoseValues);
        }
    }
    
    //------------------------------------------------------------
    // Message Methods
    
    public bool GetMove(out string move)
    {  
        // Always returns false; a peer's moves arrive through the move event raised from
        // CheckForMessages rather than through this polling call.
        move = "";
        
        return false;
    }
    
    public Oculus.Platform.Models.NetworkingPeer GetPeer()
    {
        // Null before PeerConnected and after Disconnected; ChessGame.Resign passes it to
        // DisconnectFromOpponent.
        return peer;
    }
}
