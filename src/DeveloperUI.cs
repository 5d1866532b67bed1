/*
 * Drives a set of developer menus for a VR scene. Initialize finds each named menu object, hides
 * it, and subscribes handlers to the platform's events. Those handlers rewrite text panels with
 * user, friend, room and connection details as updates arrive. SetPlatform has to be called before
 * Initialize and Dispose, since both use oculusPlatform for subscribing and unsubscribing.
 * ShowMenu keeps at most one menu visible through currentMenu. While displayWhenUpdated is false,
 * updates change text without bringing a menu forward, and incoming connection requests are not
 * accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Oculus.Platform;
using Oculus.Platform.Models;

public class DeveloperUI : MonoBehaviour
{
	/// <summary>
	/// Shared line break used by the default texts and by every string the update handlers build.
	/// </summary>
	private static string newline = Environment.NewLine;
    private OculusPlatform oculusPlatform;
	private GameObject currentMenu;
	private GameObject mainMenu;
	private GameObject userInfoMenu;
	private GameObject friendsListMenu;
	private GameObject roomInfoMenu;
	private GameObject connectionInfoMenu;
	/// <summary>
	/// Gate for automatic display: when true, room and connection updates show their menu and
	/// incoming connection requests are accepted.
	/// </summary>
	private bool displayWhenUpdated;
	/// <summary>
	/// Fallback texts restored whenever an update carries a null user, a null room or no
	/// connections.
	/// </summary>
	private string defaultUserInfoText = "<b>User Info</b>" + newline;
	private string defaultRoomInfoText = "<b>Room Info</b>" + newline + newline + "Not in a room";
	private string defaultConnectionInfoText = "<b>Connection Info</b>" + newline + newline + "No connections";
	private Text userInfoText;
	private Text roomInfoText;
	private Text connectionInfoText;
	/// <summary>
	/// Main camera transform that PositionMenu places menus around; menus cannot be positioned
	/// while it is null.
	/// </summary>
	private Transform lookAtTransform;



	/// <summary>
	/// Each menu is looked up by its exact object name, and a missing menu leaves its field null,
	/// so showing it only hides the current menu. Text panels use the first Text found among the
	/// menu's children.
	/// </summary>
	public void Initialize()
    {
		// Throws if the scene has no camera tagged MainCamera, because Camera.main is then null.
		lookAtTransform = Camera.main.transform;



		mainMenu = GameObject.Find("Menu_Developer");
		if (mainMenu != null)
        {
			mainMenu.gameObject.SetActive(false);
        }
		userInfoMenu = GameObject.Find("Menu_UserInfo");
		if (userInfoMenu != null)
		{
			userInfoText = userInfoMenu.GetComponentInChildren<Text>();
			userInfoMenu.gameObject.SetActive(false);
		}
		friendsListMenu = GameObject.Find("Menu_FriendsList");
		if (friendsListMenu != null)
		{
			UIUserListBox userListBox = friendsListMenu.GetComponentInChildren<UIUserListBox>();
			if (userListBox != null)
            {
				// The list box caches its row slots here, so this has to happen before
				// UpdateLoggedInUserFriends adds any rows.
				userListBox.Initialize();
            }
			friendsListMenu.gameObject.SetActive(false);
		}
		roomInfoMenu = GameObject.Find("Menu_RoomInfo");
		if (roomInfoMenu != null)
		{
			roomInfoText = roomInfoMenu.GetComponentInChildren<Text>();
			// The room panel reads "Not in a room" until the first room update arrives.
			roomInfoText.text = defaultRoomInfoText;
			roomInfoMenu.gameObject.SetActive(false);
		}
		connectionInfoMenu = GameObject.Find("Menu_ConnectionInfo");
		if (connectionInfoMenu != null)
		{
			connectionInfoText = connectionInfoMenu.GetComponentInChildren<Text>();
			connectionInfoText.text = defaultConnectionInfoText;
			connectionInfoMenu.gameObject.SetActive(false);
		}



		displayWhenUpdated = false;



		// Both friend events feed one handler, so whichever list arrives last decides what the box
		// shows.
		oculusPlatform.OnGetLoggedInUser += SetUser;                                                         // Callback returns: User loggedInUser.
		oculusPlatform.OnGetLoggedInUserFriends += UpdateLoggedInUserFriends;                                // Callback returns: UserList userList.
		oculusPlatform.OnGetInvitableUserFriends += UpdateLoggedInUserFriends;                               // Callback returns: UserList userList.
		oculusPlatform.OnRoomUpdateNotification += UpdateRoomInfo;                                           // Callback returns: Room room.
		oculusPlatform.OnP2PReceivedConnectionRequest += ReceivedConnectionRequest;                          // Callback returns: ulong userID.
		oculusPlatform.OnP2PConnectionStateChanged += UpdateConnectionInfo;                                  // Callback returns: Dictionary<ulong, P2PConnectionState> P2PConnectionStateDictionary.
	}

	/// <summary>
	/// Removes the same six handlers Initialize added, which only works against the same platform
	/// instance that was set then.
	/// </summary>
	public void Dispose()
	{
		oculusPlatform.OnGetLoggedInUser -= SetUser;                                                         // Callback returns: User loggedInUser.
		oculusPlatform.OnGetLoggedInUserFriends -= UpdateLoggedInUserFriends;                                // Callback returns: UserList userList.
		oculusPlatform.OnGetInvitableUserFriends -= UpdateLoggedInUserFriends;                               // Callback returns: UserList userList.
		oculusPlatform.OnRoomUpdateNotification -= UpdateRoomInfo;                                           // Callback returns: Room room.
		oculusPlatform.OnP2PReceivedConnectionRequest -= ReceivedConnectionRequest;                          // Callback returns: ulong userID.
		oculusPlatform.OnP2PConnectionStateChanged -= UpdateConnectionInfo;                                  // Callback returns: Dictionary<ulong, P2PConnectionState> P2PConnectionStateDictionary.
	}

	public void SetPlatform(OculusPlatform platform)
	{
		oculusPlatform = platform;
	}

	/// <summary>
	/// Places the menu radius units straight ahead of the camera, then swings it around the
	/// camera's up axis by angle degrees, which also turns the menu. For example, radius 2 and
	/// angle 30 puts it 2 units away and 30 degrees to the right of the view.
	/// </summary>
	private void PositionMenu(Transform menuTransform, float radius, float angle)
	{
		if (lookAtTransform == null)
        {
			return;
        }
		menuTransform.position = lookAtTransform.position + lookAtTransform.forward * radius;
		menuTransform.RotateAround(lookAtTransform.position, lookAtTransform.up, angle);
	}

	/// <summary>
	/// Hides the previous menu before activating the new one so only one stays open; passing null
	/// behaves like HideMenu.
	/// </summary>
	private void ShowMenu(GameObject menu)
	{
		if (currentMenu != null)
        {
			currentMenu.SetActive(false);
        }
		currentMenu = menu;
		if (currentMenu != null)
        {
			currentMenu.SetActive(true);
        }
	}

	private void HideMenu()
	{
		if (currentMenu != null)
        {
			currentMenu.SetActive(false);
        }
		currentMenu = null;
	}

	public void ShowMainMenu()
	{
		ShowMenu(mainMenu);
	}

	public void ShowUserInfo()
    {
		ShowMenu(userInfoMenu);
	}

	public void ShowFriendsList()
    {
		ShowMenu(friendsListMenu);
		// Opening the list also requests a fresh friend list, which comes back through
		// UpdateLoggedInUserFriends.
		oculusPlatform.GetLoggedInUserFriends();
	}

	public void ShowRoomInfo()
    {
		ShowMenu(roomInfoMenu);
	}

	public void ShowConnectionInfo()
    {
		ShowMenu(connectionInfoMenu);
	}

	/// <summary>
	/// A null user resets the panel to the header alone.
	/// </summary>
	public void SetUser(User user)
	{
		if (user != null)
		{
			userInfoText.text = "<b>User Info</b>" + newline +
											"Oculus ID: " + user.OculusID + newline +
											"ID: " + user.ID + newline;
		}
		else
		{
			userInfoText.text = defaultUserInfoText;
		}
	}

	/// <summary>
	/// Only online friends are listed, each wired to connect to that user when its button is
	/// pressed. Each list replaces the entries of the one before.
	/// </summary>
	public void UpdateLoggedInUserFriends(UserList userList)
    {
		UIUserListBox userListBox = friendsListMenu.GetComponentInChildren<UIUserListBox>();
		if(userListBox != null)
        {
			// Clearing also drops the old rows' click callbacks, so a reused row cannot connect to
			// a previously listed user.
			userListBox.Clear();
			foreach (User user in userList)
			{
				if (user.PresenceStatus == UserPresenceStatus.Online)
				{
					// True makes each row's connect button visible, and the box ignores users
					// beyond its number of rows.
					userListBox.AddUserListBoxItem(user.OculusID, user.ID, true, oculusPlatform.ConnectToUser);
				}
			}
        }
	}

	/// <summary>
	/// Lists the room ID, the owner's name and the user count, followed by at most the first two
	/// user names. A room with 3 users shows "Users: 3" and then two names.
	/// </summary>
	public void UpdateRoomInfo(Room room)
	{
		if (room != null)
		{
			roomInfoText.text = "<b>Room Info</b>" + newline + newline +
											"ID: " + room.ID + newline +
											"Owner: " + room.Owner.OculusID + newline +
											"Users: " + room.Users.Count + newline;
			if (room.Users.Count > 0)
			{
				roomInfoText.text += room.Users[0].OculusID + newline;
			}
			if (room.Users.Count > 1)
			{
				roomInfoText.text += room.Users[1].OculusID + newline;
			}
		}
		else
		{
			roomInfoText.text = defaultRoomInfoText;
		}

		if(displayWhenUpdated)
        {
			ShowRoomInfo();
        }
	}

	/// <summary>
	/// When displayWhenUpdated is false, the request is neither shown nor accepted.
	/// </summary>
	public void ReceivedConnectionRequest(ulong userID)
	{
		if (displayWhenUpdated)
		{
			ShowConnectionInfo();
			oculusPlatform.AcceptConnectionRequest(userID);
		}
	}

	/// <summary>
	/// A null or empty dictionary shows the default text. Otherwise the text gets an ID line and a
	/// State line per peer, so two peers give four lines under the header.
	/// </summary>
	public void UpdateConnectionInfo(Dictionary<ulong, OculusPlatform.P2PConnectionState> P2PConnectionStateDictionary)
	{
		if(P2PConnectionStateDictionary != null)
		{
			if (P2PConnectionStateDictionary.Count > 0)
			{
				connectionInfoText.text = "<b>Connection Info</b>" + newline + newline;
				foreach(KeyValuePair<ulong, OculusPlatform.P2PConnectionState> entry in P2PConnectionStateDictionary)
                {
					connectionInfoText.text += "ID: " + entry.Key + newline +
												"State: " + entry.Value + newline;
				}
			}
			else
			{
				connectionInfoText.text = defaultConnectionInfoText;
			}
		}
        else
        {
			connectionInfoText.text = defaultConnectionInfoText;
		}

		if (displayWhenUpdated)
		{
			ShowConnectionInfo();
		}
	}

	/// <summary>
	/// Static wrapper that writes a line to the Unity console.
	/// </summary>
	public static void LogLine(string line)
    {
		UnityEngine.Debug.Log(line);
	}
}
