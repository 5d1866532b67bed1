/*
 * Runs Oculus Platform matchmaking for a single fixed pool. When a match-found notification
 * arrives, it stores the room ID, joins the room, and reports every user other than the local one
 * through OnRemoteUserAdded. Room updates for that same room repeat the report. Initialize must
 * run first to register the notifications, and SetUser must be called before any room callback
 * because localUser.ID is read there.
 */
using System;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class OculusMatchmakingManager
{

    private const string poolKey = "RANDOM_NO_SKILL";
    private User localUser, remoteUser;
    /// <summary>
    /// A value of 0 means no room is joined.
    /// </summary>
    private ulong roomID;

    public event Action<ulong> OnRemoteUserAdded, OnLeaveMatch;
    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check, unlike the other two
    /// events.
    /// </summary>
    public event Action<Room> OnRoomUpdate = delegate { };

    public virtual void Initialize()
    {
        Matchmaking.SetMatchFoundNotificationCallback(MatchFoundNotificationCallback);
        Rooms.SetUpdateNotificationCallback(RoomUpdateNotificationCallback);
    }

    public void SetUser(User user)
    {
        localUser = user;
    }

    public void QueueForRandomMatch()
    {
        Matchmaking.Enqueue(poolKey).OnComplete(MatchmakingEnqueueCallback);
    }

    public void LeaveQueue()
    {
        Matchmaking.Cancel();
        LeaveMatch();
    }

    public void LeaveMatch()
    {
        // The room is left only when one was joined. OnLeaveMatch receives the remote user's ID,
        // or 0 if none was seen.
        if (roomID != 0)
        {
            Rooms.Leave(roomID);
            roomID = 0;
        }
        if (OnLeaveMatch != null)
        {
            if (remoteUser != null)
            {
                OnLeaveMatch(remoteUser.ID);
            }
            else
            {
                OnLeaveMatch(0);
            }
        }
        remoteUser = null;
    }

    private void MatchFoundNotificationCallback(Message<Room> msg)
    {
        // Stored before joining so that room updates for this room pass the ID filter.
        roomID = msg.Data.ID;
        Matchmaking.JoinRoom(msg.Data.ID, true).OnComplete(JoinRoomCallback);
    }

    private void JoinRoomCallback(Message<Room> msg)
    {
        if (msg.IsError)
        {
            HandleError(msg);
            return;
        }
        OnRoomUpdate(msg.Data);

        foreach (User user in msg.Data.Users)
        {
            // Every non-local user raises OnRemoteUserAdded, so a later update raises it again for
            // the same user. remoteUser ends up as the last such user.
            if (user.ID != localUser.ID)
            {
                remoteUser = user;
                if (OnRemoteUserAdded != null)
                {
                    OnRemoteUserAdded(user.ID);
                }
            }
        }
    }

    private void RoomUpdateNotificationCallback(Message<Room> msg)
    {
        if (msg.IsError)
        {
            HandleError(msg);
            return;
        }

        // Updates for any other room are ignored.
        if (msg.Data.ID != roomID)
            return;
        OnRoomUpdate(msg.Data);

        foreach (User user in msg.Data.Users)
        {
            if (user.ID != localUser.ID)
            {
                remoteUser = user;
                if (OnRemoteUserAdded != null)
                {
                    OnRemoteUserAdded(remoteUser.ID);
                }
            }
        }
    }

    private void MatchmakingEnqueueCallback(Message msg)
    {
        if (msg.IsError)
        {
            HandleError(msg);
            return;
        }
    }

    private void HandleError(Message msg)
    {
        DeveloperUI.LogLine(msg.GetError().Message);
    }
}
