/*
 * Runs a social panel that pages the logged-in user's friends four at a time, asking
 * OculusPlatform for the friend list every 15 seconds while the panel is shown. OculusPlatform
 * events drive the rest: the friend list repaints the slots, P2P connection-state reports show
 * popups and decide whether connect buttons are enabled, and connects and disconnects switch the
 * voice controls on and off. Each slot's connect button calls OculusPlatform.ConnectToUser with
 * that friend's ID. An incoming request is stored so the invite popup's accept button can answer
 * it. Initialize subscribes the handlers and Dispose removes the same ones.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;

public class BladeMenuSocial : GUIWindow {
	public GUIWindow requestPopup;
	public GUIWindow timeOutPopup;
	public GUIWindow disconnectPopup;
	public GUIWindow invitedPopup;
	public GUIWindow VOIPPopup;
	[Space(10)]
	public GameObject slot1Object;
	public GameObject slot2Object;
	public GameObject slot3Object;
	public GameObject slot4Object;
	[Space(10)]
	public GameObject previousButtonObject;
	public GameObject nextButtonObject;
	public Text pageOfText;
	[Space(10)]
	public GameObject localVoiceSlotObject;
	public GameObject opponentVoiceSlotObject;
	[Space(10)]
	public GameObject muteSelfButtonObject;
	public GameObject unmuteSelfButtonObject;
	public GameObject muteOpponentButtonObject;
	public GameObject unmuteOpponentButtonObject;
	[Space(10)]
	public Image playerVOIPStatus;
	public Image opponentVOIPStatus;

	public float popUpTime = 3.0f;
	public float VOIPPopUpTime = 4.0f;
	public Color inactiveColor = Color.gray;
	public Color mutedColor = Color.red;
	public Color unmutedColor = Color.green;

	/// <summary>
	/// Four fixed slots, matching usersPerPage; UpdateCurrentPage maps page entry i to slot i -
	/// firstIndex.
	/// </summary>
	private SocialUIElement[] slot;
	private GazeUIElement previousButton;
	private GazeUIElement nextButton;
	private SocialUIElement localVoiceSlot;

	/// <summary>
	/// A null opponentUser means no opponent is known; ConnectionRequested and HandleP2PConnect
	/// branch on it.
	/// </summary>
	private SocialUIElement opponentSlot;
	private Oculus.Platform.Models.User opponentUser;

	private GazeUIElement muteSelfButton;
	private GazeUIElement unmuteSelfButton;
	private GazeUIElement muteOpponentButton;
	private GazeUIElement unmuteOpponentButton;
	private Main main;
	private OculusPlatform oculusPlatform;
	private Oculus.Platform.Models.UserList friendsList;
	/// <summary>
	/// Zero-based page index into friendsList.
	/// </summary>
	private int currentPage;
	private readonly int usersPerPage = 4;
	private Coroutine friendsListUpdateCoroutine;
	private readonly float friendsListUpdateFrequency = 15f;
	/// <summary>
	/// Set by ConnectionRequested so that accepting the invite answers the user who asked.
	/// </summary>
	private ulong requestingUserID;
	/// <summary>
	/// Passed to SetUser as allowConnection. It is false while a connection is requested, accepted
	/// or open, which disables online friends' connect buttons.
	/// </summary>
	private bool allowConnectToFriends;
	/// <summary>
	/// Holds the last state seen for each user ID, so a repeated report of the same state does not
	/// show its popup again or refresh the page.
	/// </summary>
	private Dictionary<ulong, OculusPlatform.P2PConnectionState> lastP2PConnectionStateDictionary;

	public override void Initialize() {
		base.Initialize();

		slot = new SocialUIElement[4];
		slot[0] = new SocialUIElement(slot1Object);
		slot[1] = new SocialUIElement(slot2Object);
		slot[2] = new SocialUIElement(slot3Object);
		slot[3] = new SocialUIElement(slot4Object);
		previousButton = new GazeUIElement(previousButtonObject);
		nextButton = new GazeUIElement(nextButtonObject);
		pageOfText.text = string.Empty;
		localVoiceSlot = new SocialUIElement(localVoiceSlotObject);
		opponentSlot = new SocialUIElement(opponentVoiceSlotObject);
		muteSelfButton = new GazeUIElement(muteSelfButtonObject);
		unmuteSelfButton = new GazeUIElement(unmuteSelfButtonObject);
		muteOpponentButton = new GazeUIElement(muteOpponentButtonObject);
		unmuteOpponentButton = new GazeUIElement(unmuteOpponentButtonObject);

		main = FindObjectOfType<Main>();
		main.RegisterCallbackGetLocalUser(UpdateLocalUser);
		main.RegisterCallbackGetOpponentChanged(UpdateOpponent);
		oculusPlatform = main.GetComponent<OculusPlatform>();
		oculusPlatform.OnGetLoggedInUserFriends += UpdateLoggedInUserFriends;
		oculusPlatform.OnP2PConnectionStateChanged += UpdateConnectionInfo;
		oculusPlatform.OnP2PReceivedConnectionRequest += ConnectionRequested;
		oculusPlatform.OnP2PDisconnect += HandleP2PDisconnect;
		// Host and guest connects share one handler.
		oculusPlatform.OnP2PConnectAsHost += HandleP2PConnect;
		oculusPlatform.OnP2PConnectAsGuest += HandleP2PConnect;
		allowConnectToFriends = true;
		// The voice buttons stay disabled until a P2P connection opens.
		DisableVOIPButtons();
		previousButton.Disable();
		nextButton.Disable();
		lastP2PConnectionStateDictionary = new Dictionary<ulong, OculusPlatform.P2PConnectionState>();
	}

	public override void Dispose() {
		base.Dispose();

		main.UnregisterCallbackGetLocalUser(UpdateLocalUser);
		main.UnregisterCallbackGetOpponentChanged(UpdateOpponent);
		oculusPlatform.OnGetLoggedInUserFriends -= UpdateLoggedInUserFriends;
		oculusPlatform.OnP2PConnectionStateChanged -= UpdateConnectionInfo;
		oculusPlatform.OnP2PReceivedConnectionRequest -= ConnectionRequested;
		oculusPlatform.OnP2PDisconnect -= HandleP2PDisconnect;
		oculusPlatform.OnP2PConnectAsHost -= HandleP2PConnect;
		oculusPlatform.OnP2PConnectAsGuest -= HandleP2PConnect;
	}

	public override void Show() {
		base.Show();
		// Starts the periodic friend-list refresh each time the panel is shown; Hide stops it and
		// clears the handle.
		friendsListUpdateCoroutine = StartCoroutine(UpdateFriendsList());
	}

	public override void Hide() {
		if (friendsListUpdateCoroutine != null) {
			StopCoroutine(friendsListUpdateCoroutine);
			friendsListUpdateCoroutine = null;
		}

		base.Hide();
	}

	public void OnPreviousButtonPressed() {
		// Integer division gives the last zero-based page: 9 friends give 8 / 4 = 2. Min pulls the
		// page back if the list has shrunk since.
		int maxPageCount = (friendsList.Count - 1) / usersPerPage;
		if (currentPage > 0) {
			currentPage = Mathf.Min(currentPage - 1, maxPageCount);
			UpdateCurrentPage();
		}
	}

	public void OnNextButtonPressed() {
		int maxPageCount = (friendsList.Count - 1) / usersPerPage;
		if (currentPage < maxPageCount) {
			currentPage++;
			UpdateCurrentPage();
		}
	}

	/// <summary>
	/// Each mute handler swaps which button of its pair is shown and sets the status colour before
	/// telling Main.
	/// </summary>
	public void OnMuteSelfButtonPressed() {
		muteSelfButton.Hide();
		unmuteSelfButton.Show();
		playerVOIPStatus.color = mutedColor;
		main.SetMicrophoneMute(true);
	}

	public void OnUnmuteSelfButtonPressed() {
		unmuteSelfButton.Hide();
		muteSelfButton.Show();
		playerVOIPStatus.color = unmutedColor;
		main.SetMicrophoneMute(false);
	}

	public void OnMuteOpponentButtonPressed() {
		muteOpponentButton.Hide();
		unmuteOpponentButton.Show();
		opponentVOIPStatus.color = mutedColor;
		main.SetOpponentMicrophoneMute(true);
	}

	public void OnUnmuteOpponentButtonPressed() {
		unmuteOpponentButton.Hide();
		muteOpponentButton.Show();
		opponentVOIPStatus.color = unmutedColor;
		main.SetOpponentMicrophoneMute(false);
	}

	public void OnAcceptInviteButtonPressed() {
		// Accepts the request from the user recorded by ConnectionRequested.
		oculusPlatform.AcceptConnectionRequest(requestingUserID);
		invitedPopup.Hide();
	}

	public void OnDeclineInviteButtonPressed() {
		invitedPopup.Hide();
	}

	private void UpdateLocalUser(Oculus.Platform.Models.User user) {
		// The null callback gives the local slot no connect action, and its name is made white
		// whatever the user's presence.
		localVoiceSlot.SetUser(user, null);
		localVoiceSlot.SetTextColor(Color.white);
	}

	private void UpdateOpponent(Oculus.Platform.Models.User user) {
		opponentSlot.SetUser(user, null);
		opponentUser = user;
	}

	private void UpdateLoggedInUserFriends(Oculus.Platform.Models.UserList userList) {
		friendsList = userList;
		UpdateCurrentPage();
	}

	private void UpdateConnectionInfo(Dictionary<ulong, OculusPlatform.P2PConnectionState> P2PConnectionStateDictionary) {
		// For each entry, all four popups are hidden first. The action for the state then runs
		// only if it differs from the stored state, so a user reported Closed twice shows the
		// disconnect popup once. The stored state is updated after the switch so that the
		// comparison sees the previous report.
		if (P2PConnectionStateDictionary != null && P2PConnectionStateDictionary.Count > 0) {
			foreach (KeyValuePair<ulong, OculusPlatform.P2PConnectionState> entry in P2PConnectionStateDictionary) {
				DisableAllPopups();
				switch(entry.Value) {
					case OculusPlatform.P2PConnectionState.RequestedConnection:
						if (IsNewConnectionEntry(entry)) {
							requestPopup.Show();
							allowConnectToFriends = false;
							UpdateCurrentPage();
						}
						break;
					case OculusPlatform.P2PConnectionState.AcceptedConnection:
						if (IsNewConnectionEntry(entry)) {
							allowConnectToFriends = false;
							UpdateCurrentPage();
						}
						break;
					case OculusPlatform.P2PConnectionState.Closed:
						if (IsNewConnectionEntry(entry)) {
							disconnectPopup.Show(popUpTime);
							allowConnectToFriends = true;
							UpdateCurrentPage();
						}
						break;
					case OculusPlatform.P2PConnectionState.Timeout:
						if (IsNewConnectionEntry(entry)) {
							timeOutPopup.Show(popUpTime);
							allowConnectToFriends = true;
							UpdateCurrentPage();
						}
						break;
				}
				UpdateP2PEntryState(entry);
			}
		}
	}

	private bool IsNewConnectionEntry(KeyValuePair<ulong, OculusPlatform.P2PConnectionState> entry) {
		// True for a user not seen before, or one whose state has changed.
		return (!lastP2PConnectionStateDictionary.ContainsKey(entry.Key) || lastP2PConnectionStateDictionary[entry.Key] != entry.Value);
	}

	private void UpdateP2PEntryState(KeyValuePair<ulong, OculusPlatform.P2PConnectionState> entry) {
		if (!lastP2PConnectionStateDictionary.ContainsKey(entry.Key)) {
			lastP2PConnectionStateDictionary.Add(entry.Key, entry.Value);
		} else {
			lastP2PConnectionStateDictionary[entry.Key] = entry.Value;
		}
	}

	private void ConnectionRequested(ulong userID) {
		// The invite popup appears only when no opponent is set; otherwise nothing is shown for
		// the request.
		if (opponentUser == null) {
			requestingUserID = userID;
			invitedPopup.Show();
		}
	}

	private void HandleP2PConnect(Oculus.Platform.Models.NetworkingPeer peer) {
		allowConnectToFriends = false;
		UpdateCurrentPage();
		EnableVOIPButtons();
		playerVOIPStatus.color = unmutedColor;
		opponentVOIPStatus.color = unmutedColor;
		VOIPPopup.Show(VOIPPopUpTime);
		// Without opponent user data, the slot shows a placeholder name.
		if (opponentUser == null) {
			opponentSlot.SetText("Online Player");
			opponentSlot.SetTextColor(Color.white);
			opponentSlot.SetActive(true);
		}
	}

	private void HandleP2PDisconnect(Oculus.Platform.Models.NetworkingPeer peer) {
		allowConnectToFriends = true;
		UpdateCurrentPage();
		DisableVOIPButtons();
		// The inactive colour marks both voice statuses as off until the next connect.
		playerVOIPStatus.color = inactiveColor;
		opponentVOIPStatus.color = inactiveColor;
	}

	private void UpdatePageButtons() {
		// Previous is off on the first page and next is off on the last; with a single page, both
		// are off.
		int maxPageCount = (friendsList.Count - 1) / usersPerPage;
		if (currentPage == 0) {
			previousButton.Disable();
		} else {
			previousButton.Enable();
		}
		if (currentPage == maxPageCount) {
			nextButton.Disable();
		} else {
			nextButton.Enable();
		}
	}

	private void UpdateCurrentPage() {
		// Until the first friends list arrives there is no page to show.
		if (friendsList == null) {
			return;
		}
		// For example, 9 friends on page 2 give firstIndex 8 and lastIndex min(11, 8) = 8. Slot 0
		// gets friend 8, and slots 1 to 3 are cleared with a null user.
		int firstIndex = currentPage * usersPerPage;
		int lastIndex = Mathf.Min(firstIndex + usersPerPage - 1, friendsList.Count - 1);

		for (int i = firstIndex; i < firstIndex + usersPerPage; i++) {
			if (i <= lastIndex) {
				slot[i - firstIndex].SetUser(friendsList[i], oculusPlatform.ConnectToUser, allowConnectToFriends);
			} else {
				slot[i - firstIndex].SetUser(null, null);
			}
		}

		// The page total rounds up: (9 + 3) / 4 = 3 gives "Page 3 of 3".
		pageOfText.text = "Page " + (currentPage + 1) + " of " + (friendsList.Count + usersPerPage - 1) / usersPerPage;
		UpdatePageButtons();
	}

	private IEnumerator UpdateFriendsList() {
		// Loops until Hide stops it. Each request's result arrives later through
		// OnGetLoggedInUserFriends, whose handler stores the list and repaints the page.
		while(true) {
			oculusPlatform.GetLoggedInUserFriends();
			yield return new WaitForSeconds(friendsListUpdateFrequency);
		}
	}

	private void DisableAllPopups() {
		requestPopup.Hide();
		timeOutPopup.Hide();
		disconnectPopup.Hide();
		invitedPopup.Hide();
	}

	private void EnableVOIPButtons() {
		muteSelfButton.Enable();
		unmuteSelfButton.Enable();
		muteOpponentButton.Enable();
		unmuteOpponentButton.Enable();
	}

	private void DisableVOIPButtons() {
		muteSelfButton.Disable();
		unmuteSelfButton.Disable();
		muteOpponentButton.Disable();
		unmuteOpponentButton.Disable();
	}

	public override void GainFocus() {
		base.GainFocus();
		// Passes the window's focus change on to every slot's connect button and to the paging and
		// voice buttons.
		for (int i = 0; i < slot.Length; i++) {
			slot[i].GainFocus();
		}
		previousButton.GainFocus();
		nextButton.GainFocus();
		muteSelfButton.GainFocus();
		unmuteSelfButton.GainFocus();
		muteOpponentButton.GainFocus();
		unmuteOpponentButton.GainFocus();
	}

	public override void LoseFocus() {
		base.LoseFocus();
		for (int i = 0; i < slot.Length; i++) {
			slot[i].LoseFocus();
		}
		previousButton.LoseFocus();
		nextButton.LoseFocus();
		muteSelfButton.LoseFocus();
		unmuteSelfButton.LoseFocus();
		muteOpponentButton.LoseFocus();
		unmuteOpponentButton.LoseFocus();
	}

	/// <summary>
	/// Wraps one name slot: its first child Text shows the OculusID, and its first child Button, if
	/// there is one, raises OnConnectUser with the slot's user ID.
	/// </summary>
	private class SocialUIElement {
		private GameObject element;
		private Text playerName;
		private GazeUIElement connectButton;

		public SocialUIElement(GameObject newObject) {
			// An unassigned slot leaves element and playerName null, so the methods that check
			// them do nothing.
			if (newObject == null) {
				Debug.LogWarning("SocialUIElement is unassigned.");
				return;
			}

			element = newObject;
			playerName = element.GetComponentInChildren<Text>();

			Button connectButtonObject = element.GetComponentInChildren<Button>();
			if (connectButtonObject) {
				connectButton = new GazeUIElement(connectButtonObject.gameObject);
				// The listener is added once here; which action a click runs changes through
				// OnConnectUser, not by adding listeners again.
				connectButtonObject.onClick.AddListener(HandleActionButtonOnClickEvent);
			}

			// A new slot starts empty and hidden.
			Clear();
		}

		public event Action<ulong> OnConnectUser;

		public Oculus.Platform.Models.User user { get; private set; }

		public void SetUser(Oculus.Platform.Models.User oculusUser, Action<ulong> connectUser, bool allowConnection = true) {
			if (element == null) {
				return;
			}
			user = oculusUser;
			// Clearing the event first means at most one handler, the connectUser of this call, is
			// attached.
			OnConnectUser = null;
			if (oculusUser == null) {
				Clear();
			} else {
				playerName.text = user.OculusID;
				// Online users are shown white, with their connect button following
				// allowConnection; all other users are gray, with the button disabled.
				if (user.PresenceStatus == Oculus.Platform.UserPresenceStatus.Online) {
					playerName.color = Color.white;
					if (connectButton != null) {
						if (allowConnection) {
							connectButton.Enable();
						} else {
							connectButton.Disable();
						}
					}
				} else {
					playerName.color = Color.gray;
					if (connectButton != null) {
						connectButton.Disable();
					}
				}
				element.gameObject.SetActive(true);
				// A null connectUser leaves the event empty, so clicking does nothing.
				OnConnectUser += connectUser;
			}
		}

		public void SetTextColor(Color color) {
			if (playerName != null) {
				playerName.color = color;
			}
		}

		public void SetText(string text) {
			if (playerName != null) {
				playerName.text = text;
			}
		}

		public void SetActive(bool active) {
			if (element != null) {
				element.gameObject.SetActive(active);
			}
		}

		public ulong GetUserID() {
			if (user == null) {
				// Returns 0 when the slot has no user.
				return 0;
			} else {
				return user.ID;
			}
		}

		private void Clear() {
			if (element == null) {
				return;
			}
			playerName.text = string.Empty;
			element.gameObject.SetActive(false);
			OnConnectUser = null;
		}

		public void GainFocus() {
			if (connectButton != null) {
				connectButton.GainFocus();
			}
		}

		public void LoseFocus() {
			if (connectButton != null) {
				connectButton.LoseFocus();
			}
		}

		private void HandleActionButtonOnClickEvent() {
			// The check means a click on a slot with no attached action does nothing.
			if (OnConnectUser != null) {
				OnConnectUser.Invoke(user.ID);
			}
		}
	}
}
