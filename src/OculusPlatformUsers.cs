/*
 * Sends the SDK's user and invitable-user queries and turns each completed request into a typed C#
 * event. Each public method starts one asynchronous request, and its OnComplete callback runs
 * later, when Request.RunCallbacks is pumped. A successful result is raised on the matching event.
 * An error result is dropped, so listeners hear nothing about a failed request.
 */
using System;
using UnityEngine;
using Oculus.Platform;
using Oculus.Platform.Models;

public class OculusPlatformUsers
{
    // Events
    public event Action<User> OnGetUser;
    public event Action<OrgScopedID> OnGetOrgScopedID;
    public event Action<User> OnGetLoggedInUser;
    public event Action<UserList> OnGetLoggedInUserFriends;
    public event Action<string> OnGetAccessToken;
    public event Action<UserProof> OnGetUserProof;
    public event Action<UserList> OnGetInvitableUsers;
    public event Action<UserList> OnGetNextUserListPage;

    // Initialization
    public void Initialize()
    {

    }

    // Requests
    public void GetUser(UInt64 userID)
    {
        var request = Users.Get(userID);
        request.OnComplete(GetUserCallback);
    }
    public void GetOrgScopedID(UInt64 userID)
    {
        var request = Users.GetOrgScopedID(userID);
        request.OnComplete(GetOrgScopedIDCallback);
    }
    public void GetLoggedInUser()
    {
        var request = Users.GetLoggedInUser();
        request.OnComplete(GetLoggedInUserCallback);
    }
    public void GetLoggedInUserFriends()
    {
        var request = Users.GetLoggedInUserFriends();
        request.OnComplete(GetLoggedInUserFriendsCallback);
    }
    public void GetAccessToken()
    {
        var request = Users.GetAccessToken();
        request.OnComplete(GetAccessTokenCallback);
    }
    public void GetUserProof()
    {
        var request = Users.GetUserProof();
        request.OnComplete(GetUserProofCallback);
    }
    public void GetInvitableUsers()
    {
        // Passes null as the room options. Both overloads report through GetInvitableUsersCallback
        // and OnGetInvitableUsers.
        var request = Rooms.GetInvitableUsers2(null);
        request.OnComplete(GetInvitableUsersCallback);
    }
    public void GetInvitableUsers(RoomOptions roomOptions)
    {
        var request = Rooms.GetInvitableUsers2(roomOptions);
        request.OnComplete(GetInvitableUsersCallback);
    }   
    public void GetNextUserListPage(UserList userList)
    {
        // Takes a list from an earlier reply and fetches the page after it. The result arrives on
        // OnGetNextUserListPage, not on the event of the original query.
        var request = Users.GetNextUserListPage(userList);
        request.OnComplete(GetNextUserListPageCallback);
    }

    // Callbacks
    void GetUserCallback(Message<User> msg)
    {
        if (msg.IsError)
        {
            // Errors end here with no event, as in every callback below.
            return;
        }
        if (OnGetUser != null)
        {
            OnGetUser(msg.Data);
        }
    }
    void GetOrgScopedIDCallback(Message<OrgScopedID> msg)
    {
        if (msg.IsError)
        {
            return;
        }
        if (OnGetOrgScopedID != null)
        {
            OnGetOrgScopedID(msg.Data);
        }
    }
    void GetLoggedInUserCallback(Message<User> msg)
    {
        if (msg.IsError)
        {
            return; 
        }
        if (OnGetLoggedInUser != null)
        {
            // OculusPlatform listens here to cache the user and pass it on to matchmaking.
            OnGetLoggedInUser(msg.Data);
        }
    }
    void GetLoggedInUserFriendsCallback(Message<UserList> msg)
    {
        if (msg.IsError)
        {
            return;
        }
        if (OnGetLoggedInUserFriends != null)
        {
            OnGetLoggedInUserFriends(msg.Data);
        }
    }
    void GetAccessTokenCallback(Message<string> msg)
    {
        if (msg.IsError)
        {
            return;
        }
        if (OnGetAccessToken != null)
        {
            // The token string is handed over as the SDK returned it.
            OnGetAccessToken(msg.Data);
        }
    }
    void GetUserProofCallback(Message<UserProof> msg)
    {
        if (msg.IsError)
        {
            return;
        }
        if (OnGetUserProof != null)
        {
            OnGetUserProof(msg.Data);
        }
    }
    void GetInvitableUsersCallback(Message<UserList> msg)
    {
        if (msg.IsError)
        {
            return;
        }
        if (OnGetInvitableUsers != null)
        {
            // Both GetInvitableUsers overloads end here, so listeners can't tell which one was
            // called.
            OnGetInvitableUsers(msg.Data);
        }
    }    
    void GetNextUserListPageCallback(Message<UserList> msg)
    {
        if (msg.IsError)
        {
            return;
        }
        if (OnGetNextUserListPage != null)
        {
            // Each page is raised on its own. Listeners that want the whole list must join the
            // pages themselves.
            OnGetNextUserListPage(msg.Data);
        }
    }
}
