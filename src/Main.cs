/*
 * Coordinates the application. At Awake it sets VR render scale, crash reporting and performance
 * levels, and caches the camera rig, avatar manager, UI and platform components. At Start it
 * registers rooms and games, starts room bundle loading, starts analytics and subscribes to
 * platform events. Rooms and games are kept by token in two dictionaries, with currentRoom and
 * currentGame marking the active ones; requests made before a room exists wait in coroutines until
 * bundle loading sets currentRoom. Peer-to-peer events switch the chess game between single and
 * multiplayer, move the player and set up voice, and listeners subscribe to pause, player-move and
 * user events through the callback methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using Random = UnityEngine.Random;
using Oculus.Platform.Models;
using System;

public class Main : MonoBehaviour
{
	/// <summary>
	/// NoSupport uses only rooms already in the scene and shows the reference room at once; any
	/// other value loads rooms from asset bundles, and no shown code tells OnStartup and Runtime
	/// apart.
	/// </summary>
	enum BundleSupport
	{
		NoSupport,
		OnStartup,
		Runtime
	};
	#region FIELDS

	[SerializeField]
	public AudioClip butonClickSound;

	[SerializeField]
	public AudioClip butonEnterSound;

	// Bundle Support
	BundleSupport bundleSupport = BundleSupport.Runtime;

	// DeltaDNA
	bool isDeltaDNALive=true;

	// Game state data
	bool isApplicationPaused;
	/// <summary>
	/// True while EnterExitGame has placed the player inside the chessboard.
	/// </summary>
	bool inGame;

	// Core components (cached via GetComponent())
	Transform cameraRoot;
	/// <summary>
	/// Transform of the VRCameraUI object found by FindMainCamera; its parent, cameraRoot, is what
	/// teleporting moves, rotates and scales.
	/// </summary>
	Transform cameraTransform;
	OculusPlatform oculusPlatform;
	/// <summary>
	/// With bundle support this holds the scene's reference room plus each room RoomLoaded adds as
	/// its bundle arrives.
	/// </summary>
	protected Dictionary<string, GameRoom> roomDictionary = new Dictionary<string, GameRoom>();
	protected Dictionary<string, MagicTableGame> gameDictionary = new Dictionary<string, MagicTableGame>();
	protected GameRoom currentRoom;
	protected MagicTableGame currentGame;
	protected AvatarManager avatarManager;
	AudioSource soundEffectsPlayer;
	GUICoordinator uiCoordinator;
	DeveloperUI developerUI;

	// Asset bundling and PC builds
	[SerializeField]
	public GameObject RPGTablePrefab;
	DLC_Manager dlcManager;

	#endregion

	#region hidden fields

	/// <summary>
	/// Raised for listeners added through the RegisterCallback methods; each raise checks for null
	/// because an event with no subscribers is null.
	/// </summary>
	event Action OnApplicationPaused;
	event Action OnApplicationUnpaused;
	event Action<Vector3, Quaternion> OnPlayerRootTransformChanged;
	/// <summary>
	/// OnGetUser carries the opponent, including null after a peer disconnects.
	/// </summary>
	event Action<User> OnGetUser;
	event Action<User> OnGetLocalUser;

	#endregion

	#region UNITY_INHERITANCE
	void Awake()
	{
		// All Awake calls finish before any Start, so Activate in Start runs after every object
		// has done its own Awake setup.
		Initialize();
	}

	void Start()
	{
		Activate();
	}

	#endregion

	#region APPLICATION_SETUP
	protected void Initialize()
	{
        // Crash reporting is started only in player builds.
        if( !Application.isEditor )
        {
            UnityEngine.CrashLog.CrashReporting.Init( "YOUR_CRASH_REPORTING_PROJECT_ID", string.Empty, string.Empty );
        }

        // Set current render scale
        if( Application.isEditor )
        {
            VRSettings.renderScale = 1.0f;
        }
        else if( Application.platform == RuntimePlatform.WindowsPlayer )
        {
            // The Windows player renders at 1.5 times resolution; the editor and Android keep
            // native scale.
            VRSettings.renderScale = 1.5f;
        }
        else if( Application.platform == RuntimePlatform.Android )
        {
            VRSettings.renderScale = 1.0f;
        }
        else
        {
            // Any other platform throws here, so Initialize stops before the components below are
            // cached.
            throw new NotImplementedException( "Platform not supported." );
        }

        // Recentering the HMD means setting it's initial transform offset to zero.
        InputTracking.Recenter();

		oculusPlatform = GetComponent<OculusPlatform>();
		// cameraRoot is set only when a VRCameraUI exists; TeleportUser and the player getters
		// need it.
		cameraTransform = FindMainCamera();
		if( cameraTransform != null )
		{
			cameraRoot = cameraTransform.parent;
		}

        dlcManager = FindObjectOfType<DLC_Manager>();

        //======================
        // Get the avatar on start-up
        avatarManager = FindObjectOfType<AvatarManager>();
        if( avatarManager != null )
        {
			avatarManager.Initialize(cameraTransform);
        }

		// Grab the audio source for music and sound effects
		soundEffectsPlayer = GetComponent<AudioSource>();

        // Get sound coordination for the UI
        foreach (Button button in FindObjectsOfType(typeof(Button)) as Button[])
        {
            // Only buttons carrying a VRGazeTarget get click and gaze-enter sounds, and
            // FindObjectsOfType skips buttons that are inactive at this point.
            VRGazeTarget uiSensor = button.gameObject.GetComponent<VRGazeTarget>();

            if (uiSensor != null)
            {
                uiSensor.OnClick += this.ButtonClick;
            }

            if (uiSensor != null)
            {
                uiSensor.OnGazeEnter += this.ButtonEnter;
            }
        }

		// Initialize UI
        uiCoordinator = FindObjectOfType<GUICoordinator>();
		if( uiCoordinator != null )
		{
			uiCoordinator.Initialize();
		}

		// Find dev UI
		developerUI = GetComponent<DeveloperUI>();
		if( developerUI != null )
		{
			developerUI.SetPlatform( oculusPlatform );
			developerUI.Initialize();
		}

        OVRManager.cpuLevel = 0;
        OVRManager.gpuLevel = 2;
	}
	#endregion
	#region PUBLIC_INTERFACE

    public void HandleUserConnectRequest(ulong userID)
    {
        // Both handlers forward the user ID to the platform component; games register the
        // disconnect one during Activate.
        oculusPlatform.ConnectToUser(userID);
    }

    public void HandleUserDisconnectRequest(ulong userID)
    {
        oculusPlatform.DisconnectFromUser(userID);
    }

	/// <summary>
	/// The host moves to the room's default spot, ends single-player chess and restarts it as
	/// multiplayer with the host flag true, routes voice to the avatar's mouth and opens voice to
	/// the peer. GetUser later raises OnGetUser via HandleP2POpponentChanged. A missing chess entry
	/// throws KeyNotFoundException.
	/// </summary>
	public void HandleP2PConnectAsHost( NetworkingPeer peer )
	{
        MovePlayerToDefaultLocation();
		gameDictionary["chess"].EndSinglePlayerGame();
		gameDictionary["chess"].StartMultiplayerGame( oculusPlatform.P2P, peer, true );

		// Connect to another player's voice
		oculusPlatform.SetVoipAudioSource( avatarManager.GetMouthObject() );
        oculusPlatform.VoipConnect(peer.ID);
        oculusPlatform.GetUser(peer.ID);
    }

	/// <summary>
	/// Mirrors the host path with the opponent location and the host flag false; the guest does not
	/// call VoipConnect here.
	/// </summary>
	public void HandleP2PConnectAsGuest( NetworkingPeer peer )
	{
		MovePlayerToDefaultOpponentLocation();
		gameDictionary["chess"].EndSinglePlayerGame();
		gameDictionary["chess"].StartMultiplayerGame( oculusPlatform.P2P, peer, false );

		// Connect to another player's voice
		oculusPlatform.SetVoipAudioSource( avatarManager.GetMouthObject() );

        oculusPlatform.GetUser(peer.ID);
    }

	/// <summary>
	/// Returns the player to the default spot, leaves multiplayer, closes voice and tells opponent
	/// listeners there is now no opponent by passing null.
	/// </summary>
	public void HandleP2PDisconnect( NetworkingPeer peer )
	{
        MovePlayerToDefaultLocation();
		gameDictionary["chess"].ExitMultiplayerGame();

		// Disconnect from another player's voice
		oculusPlatform.VoipDisconnect( peer.ID );
        HandleP2POpponentChanged(null);
    }
	public void HandleSetAudioSource(GameObject audioSource)
	{
		oculusPlatform.SetVoipAudioSource( audioSource );
	}
	public void SetMicrophoneMute( bool value ) 
	{
		oculusPlatform.VoipSetMicrophoneMute( value );
	}
    public void SetOpponentMicrophoneMute( bool value )
    {
        avatarManager.SetOpponentMicrophoneMute( value );
    }

    void OnApplicationQuit()
    {
		// Stops the analytics SDK started in Activate, then tears down chess and the developer UI.
		DeltaDNA.DDNA.Instance.StopSDK();
		gameDictionary["chess"].Destroy();
		developerUI.Dispose();
    }

	/// <summary>
	/// Runs from Start: registers rooms, then either activates the reference room or starts bundle
	/// loading, registers games and starts chess, starts analytics, and subscribes to platform
	/// events before initializing the platform, so the handlers are attached when initialization
	/// begins.
	/// </summary>
	void Activate()
	{
		#region Load Rooms
		GameRoom[] roomArray = FindObjectsOfType(typeof(GameRoom)) as GameRoom[];
		foreach( GameRoom gr in roomArray )
		{
			// Check that the game room has a token and that hasn't been added before.
			if( gr.Token.Length == 0 ) continue;
			if( roomDictionary.ContainsKey( gr.Token ) ) continue;

			// Without bundles every tokened room is registered; with bundles only the reference
			// room is, the rest arriving through RoomLoaded. The if covers only the Add, so every
			// tokened room is still initialized and deactivated.
			if( bundleSupport == BundleSupport.NoSupport || gr.Token == "referenceroom" )
			roomDictionary.Add( gr.Token, gr );
			gr.Initialize();
			gr.Deactivate();
		}		

		// Without bundles the view fades in now; with bundles BundleLoadingComplete does the fade
		// once a room is chosen.
		if( bundleSupport == BundleSupport.NoSupport )
		{
			currentRoom = roomDictionary[ "referenceroom" ];
			currentRoom.Activate();
			cameraTransform.GetComponent<VRStandardAssets.Utils.VRCameraFade>().FadeIn(2.0f, false);
		}
		else
		{
			LoadBundles();	
		}
		#endregion

		#region Load Games
		MagicTableGame[] gameList = FindObjectsOfType(typeof(MagicTableGame)) as MagicTableGame[];
		foreach (MagicTableGame game in gameList)
		{
			// Check that the game has a token and that hasn't been added before.
			if (game.Token.Length == 0) continue;
			if (gameDictionary.ContainsKey(game.Token)) continue;

			gameDictionary.Add(game.Token, game);
			game.Initialize();
			// Quitting a game deactivates it through ShowMainMenu.
			game.OnQuit += this.ShowMainMenu;

			// Register callback to get local/opponent avatar entitlements
			game.RegisterCallbackDisconnectFromUser( HandleUserDisconnectRequest );
			game.Deactivate();
		}

		// Load the startup game, ie Attract mode
		bool success = gameDictionary.TryGetValue("chess", out currentGame);
		// When chess is missing, currentGame stays null and no game is started.
		if (success)
		{
			LoadStartupGame();
		}
		else
		{
			Debug.LogError("Main: Attract Game Mode Not Found!");
		}

		// Setup Delta DNA
		DeltaDNA.DDNA.Instance.Settings.DebugMode = false;
		DeltaDNA.DDNA.Instance.ClientVersion = "1.0.0";
		string envKey;
		if (isDeltaDNALive)
			envKey = "YOUR_DELTADNA_LIVE_ENVIRONMENT_KEY";
		else
		    envKey = "YOUR_DELTADNA_TEST_ENVIRONMENT_KEY";
		
		String collectUrl =  "http://collect.analytics.example/collect/api";
		String engageUrl =  "http://engage.analytics.example";
		DeltaDNA.DDNA.Instance.StartSDK(envKey, collectUrl, engageUrl, null);

		// Register callback for platform events
		oculusPlatform.OnIsUserEntitledToApplication += this.HandleIsUserEntitledToApplication;
		oculusPlatform.OnP2PConnectAsHost += this.HandleP2PConnectAsHost;
		oculusPlatform.OnP2PConnectAsGuest += this.HandleP2PConnectAsGuest;
		oculusPlatform.OnP2PDisconnect += this.HandleP2PDisconnect;
		oculusPlatform.OnGetLoggedInUser += this.HandleLocalUserChanged;
        oculusPlatform.OnGetUser += this.HandleP2POpponentChanged;
		// Initialize is called only after all handlers above are attached.
		oculusPlatform.Initialize();

		#endregion
	}

    public void HandleIsUserEntitledToApplication( bool entitlementFailed )
    {
        // True means the entitlement check failed, so the application quits.
        if( entitlementFailed == true )
        {
            Application.Quit();
        }
    }

	void Update()
	{
		CheckHeadsetState();
	}

	public void MoveToNextLocation()
	{
		// Both advance through the current room's locations and do nothing before a room is set.
		if( currentRoom != null )
		{
			TeleportUser( currentRoom.GetNextTeleportLocation() );
		}
	}

	public void MoveToNextVantagePoint()
	{
		if( currentRoom != null )
		{
			TeleportUser( currentRoom.GetNextVantagePoint() );
		}
	}

	public void MovePlayerToDefaultLocation()
	{
		if( currentRoom != null )
		{
			TeleportUser( currentRoom.GetDefaultLocation() );
		}
		else
		{
			Debug.LogWarning( "MovePlayerToDefaultLocation: No room set, cannot move to room's default location" );
		}
	}

	public void MovePlayerToDefaultOpponentLocation()
	{
		if( currentRoom != null )
		{
			TeleportUser( currentRoom.GetDefaultOpponentLocation() );
		}
		else
		{
			Debug.LogWarning( "MovePlayerToDefaultOpponentLocation: No room set, cannot move to room's default location" );
		}
	}

	void TeleportUser( Transform locator )
	{
        // A null locator is ignored and no listener is notified.
        if (locator == null)
        {
            return;
        }

		// The root takes the locator's scale as well as its pose, then listeners and the avatar
		// manager receive the new position and rotation.
		cameraRoot.localScale = locator.localScale;
		cameraRoot.position = locator.position;
		cameraRoot.rotation = locator.rotation;

		PlayerRootTransformChanged();
	}

	void EnterExitGame()
	{
		// Entering sets the root's position and a 0.02 scale directly, so listeners are not
		// notified; leaving goes through TeleportUser and does notify them.
		if( inGame )
		{
			// Move back to the game room from the table
			inGame = false;
			MovePlayerToDefaultLocation();
		}
		else
		{
			// Throw player into the chessboard
			inGame = true;
			cameraRoot.position = new Vector3( 4f, 0.6f, 4f );
			cameraRoot.localScale = new Vector3( 0.02f, 0.02f, 0.02f );
		}
	}

	#region ROOM_COMMANDS

	public void ShowMainMenu()
	{
		// Only deactivates the game; currentGame keeps pointing at it.
		if (currentGame != null)
			currentGame.Deactivate();
	}



	/// <summary>
	/// Sets the room based on a token.
	/// This function will load the room (but won't deactivate the current room)
	/// </summary>
	/// <param name="token"></param>
	public void SetRoom( string token )
	{
		// Unity's object test is false for null and for a destroyed room. With a room present an
		// unknown token is ignored; before any room exists the switch is deferred to SetRoomAsync.
		if (currentRoom)
        {
			if (roomDictionary.ContainsKey(token))
			{
                currentRoom.Deactivate();
                currentRoom = this.roomDictionary[token];
                currentRoom.Activate();
                MovePlayerToDefaultLocation();
			}
        }
    	else
    	{
	    	StartCoroutine(SetRoomAsync(token));   	
    	}
	}

	/// <summary>
	/// Polls once per frame until BundleLoadingComplete or another caller sets currentRoom, then
	/// switches only if the token is registered; if no room ever becomes current it keeps waiting.
	/// </summary>
	IEnumerator SetRoomAsync(string token)
	{
    	// Wait for current room to load
        while (!currentRoom)
        {
	        yield return null;   	
    	}
    	
    	// Then load the new room
		if (roomDictionary.ContainsKey(token))
			{
                currentRoom.Deactivate();
                currentRoom = this.roomDictionary[token];
                currentRoom.Activate();
                MovePlayerToDefaultLocation();
			}
	}

	// Call this function from global controller to switch rooms.
	public string UseNextRoom()
	{
		string nextToken;
		// Alternates rooms: from the study room it goes to the starship lounge, from any other
		// room (for example the reference room) to the study room. The lookup throws until the
		// study room is registered, and the returned token is the one requested even if SetRoom
		// ignores or defers it.
		if( currentRoom == roomDictionary["studyroom"] )
		{
			nextToken = "starshiplounge";
		}
		else
		{
			nextToken = "studyroom";
		}

		SetRoom( nextToken );

		return nextToken;
	}

	public void UseReferenceRoom()
	{
		SetRoom( "referenceroom" );
	}

	public void UseStarshipLounge()
	{
		SetRoom( "starshiplounge" );
	}

	public void UseStudyRoom()
	{
		SetRoom( "studyroom" );
	}
	#endregion

	#region Assetbundle_Loading

	/// <summary>
	/// Requests two rooms, each with a background that names its room as parent. BundleLoaded runs
	/// per bundle and BundleLoadingComplete at the end.
	/// </summary>
	void LoadBundles()
	{
		List<AssetBundleInfo> requestBundles = new List<AssetBundleInfo>();
		requestBundles.Add(new AssetBundleInfo("studyroom", 0, Vector3.zero, AssetBundleType.BUNDLETYPE_ROOM,null, false));
		requestBundles.Add(new AssetBundleInfo("bg_mountain", 0, Vector3.zero, AssetBundleType.BUNDLETYPE_BACKGROUND, "studyroom",false));
		requestBundles.Add(new AssetBundleInfo("starshiplounge", 0, Vector3.zero, AssetBundleType.BUNDLETYPE_ROOM, null, false));
		requestBundles.Add(new AssetBundleInfo("bg_asteroids", 0, Vector3.zero, AssetBundleType.BUNDLETYPE_BACKGROUND, "starshiplounge", false));
		DLC_Manager.DLC_LoadComplete loadedParams = new DLC_Manager.DLC_LoadComplete(this.BundleLoaded);
		DLC_Manager.DLC_LoadComplete allcomplete = new DLC_Manager.DLC_LoadComplete(this.BundleLoadingComplete);
		StartCoroutine(this.dlcManager.StartLoadingAssetBundles(requestBundles, loadedParams, allcomplete));
	}

	void BundleLoaded(AssetBundleInfo bundleInfo, bool success, List<GameObject> loadedObjects)
	{
		// Failed bundles are ignored; a room bundle is registered through RoomLoaded, a background
		// bundle is attached to its parent room, and that room then saves its skybox.
		if (success)
		{
			switch (bundleInfo.type)
			{
				case AssetBundleType.BUNDLETYPE_ROOM:
					RoomLoaded(loadedObjects);
					break;
				case AssetBundleType.BUNDLETYPE_BACKGROUND:
					// A parent room that failed to load is not in roomDictionary: its background is
					// left where it loaded.
					GameRoom parentRoom;
					roomDictionary.TryGetValue(bundleInfo.parent, out parentRoom);
					BackgroundLoaded(parentRoom,loadedObjects);
					if (parentRoom != null)
					{
						parentRoom.SaveSkybox();
					}
					break;
			}
		}
	}

		/// <summary>
		/// Treats the final bundle like any other, gives the starship lounge the RPG table, then
		/// picks the study room, falling back to the reference room registered in Activate. Setting
		/// currentRoom here releases any waiting SetRoomAsync or DisplayPictureSetAsync coroutine.
		/// </summary>
		void BundleLoadingComplete(AssetBundleInfo bundleInfo, bool success, List<GameObject> loadedObjects)
		{
			BundleLoaded(bundleInfo, success, loadedObjects);

			GameRoom starshipRoom;
			bool roomFound = roomDictionary.TryGetValue("starshiplounge", out starshipRoom);
			if (roomFound)
			{
				starshipRoom.InstantiateRPGTable(RPGTablePrefab);
			}

			GameRoom room;
			roomFound = roomDictionary.TryGetValue("studyroom", out room);
			if (!roomFound)
			{
				UnityEngine.Debug.LogError("Could not set current room to studyroom.");
				roomFound = roomDictionary.TryGetValue("referenceroom", out room);
			}



			if (roomFound)
			{
				currentRoom = room;
				currentRoom.Activate();
				MovePlayerToDefaultLocation();
				cameraTransform.GetComponent<VRStandardAssets.Utils.VRCameraFade>().FadeIn(2.0f, false);
			}
			else
			{
				UnityEngine.Debug.LogError("Could not set current room to studyroom or referenceroom.");
			}
		}

	void RoomLoaded(List<GameObject> loadedObjects)
	{
		// Loaded objects are parented here first so GetComponentInChildren can find the room;
		// earlier rooms were detached the same way, so they no longer sit under this object.
		foreach(GameObject go in loadedObjects)
		{
			// Maintain the parent structure while the object are being processed.
			go.transform.parent = this.transform;
		}

		GameRoom room = this.gameObject.GetComponentInChildren<GameRoom>();
        if (room == null)
        {
            return;
        }

		// Allow the room game object to be disconnected from this game object
		Transform t = room.transform;
		t.parent = null;

		// The room object itself now has a null parent and is skipped, so it is not parented to
		// itself; every other loaded object moves under the room.
		foreach(GameObject go in loadedObjects)
		{
			if(go.transform.parent == null)
			{
				continue;
			}

			go.transform.parent = t;
		}

        // A token already registered makes Add throw.
        roomDictionary.Add(room.Token, room);
		room.Initialize();
		room.Deactivate();
	}

	void BackgroundLoaded(GameRoom room,List<GameObject> loadedObjects)
	{
		if(room==null)
		{
			return;
		}
		// Add the skybox to the room.
		foreach(GameObject go in loadedObjects)
		{
			// Parenting makes the background follow the room's transform.
			go.transform.parent = room.transform;
		}	
	}
	#endregion

	#region PictureFrames
	/// <summary>
	/// Displays a set of art in each picture frame based on a set.
	/// </summary>
	/// <param name="pictureSetIndex"></param>

	public void DisplayPictureSet( int pictureSetIndex )
	{
		// Before a room exists the request waits in DisplayPictureSetAsync, as SetRoom does.
		if (currentRoom)
        {
        	currentRoom.DisplayPictureSet( pictureSetIndex );
        }
    	else
    	{
	    	StartCoroutine(DisplayPictureSetAsync(pictureSetIndex));
    	}
	}
	
	IEnumerator DisplayPictureSetAsync(int pictureSetIndex)
	{
    	// Wait for current room to load
        while (!currentRoom)
        {
	        yield return null;   	
    	}
    	
    	this.currentRoom.DisplayPictureSet( pictureSetIndex );
    }

	/// <summary>
	/// Displays the next set of art in each picture frame.
	/// </summary>
	/// <returns></returns>
	public int DisplayNextPictureSet()
	{
		// Unlike DisplayPictureSet this does not wait and needs a current room.
		return currentRoom.DisplayNextPictureSet();
	}
	#endregion

	/// <summary>
	/// Deactivates the current game and activates the game specified by the token.
	/// </summary>
	/// <param name="token">Token.</param>
	public void StartGame( string token )
	{
		// Deactiveate the current game.
		if (currentGame != null)
		{
			currentGame.Deactivate();
		}
		// An unregistered token throws here, after the previous game has already been deactivated.
		currentGame = gameDictionary[token];
		currentGame.Activate();
	}

	public void StartAttractMode()
	{
		StartGame("attractmode");
	}

	public void StartChess()
	{
		StartGame("chess");
	}

	public void StartE7RPG()
	{
		
	}

	public void ButtonClick()
	{
		// Plays at 0.15 volume; with no clip assigned, nothing plays. ButtonEnter follows the same
		// rule.
		if( butonClickSound != null )
		{
			soundEffectsPlayer.PlayOneShot( butonClickSound, 0.15f );
		} 
	}

	public void ButtonEnter()
	{
		if( butonEnterSound != null )
		{
			soundEffectsPlayer.PlayOneShot( butonEnterSound, 0.15f );
		} 
	}

	public Transform FindMainCamera()
	{
		// Returns the first VRCameraUI found, or null when there is none.
		VRStandardAssets.Utils.VRCameraUI vruiCamera = GameObject.FindObjectOfType<VRStandardAssets.Utils.VRCameraUI>();
		if( vruiCamera )
		{
			return vruiCamera.transform;
		}
		else
		{
			return null;
		}
	}

	private void LoadStartupGame()
	{
		// currentGame was set by the TryGetValue in Activate.
		currentGame.Activate();
	}

	#region GETTERS_AND_SETTERS

	public Vector3 GetPlayerLocation()
	{
		return cameraRoot.position;
	}

	public Quaternion GetPlayerRotation()
	{
		return cameraRoot.rotation;
	}
	#endregion

	void CheckHeadsetState()
	{
		// Edge-triggered: starting with the flag false, losing VR focus fires ApplicationPaused
		// once and regaining it fires ApplicationUnpaused once, rather than every frame.
		if( OVRManager.hasVrFocus && isApplicationPaused )
		{
			isApplicationPaused = false;
			ApplicationUnpaused();
		}
		else if( !OVRManager.hasVrFocus && !isApplicationPaused )
		{
			isApplicationPaused = true;
			ApplicationPaused();
		}
	}

	public bool IsCurrentRoomLoaded()
	{
		// With bundles this becomes true once BundleLoadingComplete picks a room.
		return ( currentRoom != null );
	}

	#endregion

    #region CALLBACK_FUNCTIONS
    /// <summary>
    /// Each Register adds a delegate and each Unregister removes it; removing one never added has
    /// no effect, and registering twice gives two calls per raise.
    /// </summary>
    public void RegisterCallbackApplicationPaused( Action callback )
    {
        OnApplicationPaused += callback;
    }

    public void RegisterCallbackApplicationUnpaused( Action callback )
    {
        OnApplicationUnpaused += callback;
    }

    public void RegisterCallbackPlayerRootTransformChanged( Action<Vector3, Quaternion> callback )
    {
        OnPlayerRootTransformChanged += callback;
    }

    public void RegisterCallbackGetOpponentChanged( Action<User> callback )
    {
        OnGetUser += callback;
    }

	public void RegisterCallbackGetLocalUser( Action<User> callback )
	{
        OnGetLocalUser += callback;
	}

    public void UnregisterCallbackApplicationPaused( Action callback )
    {
        OnApplicationPaused -= callback;
    }

    public void UnregisterCallbackApplicationUnpaused( Action callback )
    {
        OnApplicationUnpaused -= callback;
    }

    public void UnregisterCallbackPlayerRootTransformChanged( Action<Vector3, Quaternion> callback )
    {
        OnPlayerRootTransformChanged -= callback;
    }

    public void UnregisterCallbackGetOpponentChanged( Action<User> callback )
    {
        OnGetUser -= callback;
    }

	public void UnregisterCallbackGetLocalUser( Action<User> callback )
	{
        OnGetLocalUser -= callback;
	}

    void ApplicationPaused()
    {
        if( OnApplicationPaused != null )
        {
            OnApplicationPaused();
        }
    }

    void ApplicationUnpaused()
    {
        if( OnApplicationUnpaused != null )
        {
            OnApplicationUnpaused();
        }
    }

    void PlayerRootTransformChanged()
    {
        if( OnPlayerRootTransformChanged != null )
        {
			// Listeners receive the pose first, then the avatar manager receives the same pose.
			OnPlayerRootTransformChanged( GetPlayerLocation(), GetPlayerRotation() );
        }
        avatarManager.PlayerRootTransformChanged( GetPlayerLocation(), GetPlayerRotation() );
    }
    void HandleLocalUserChanged( User user )
    {
        // Fired for the logged-in user reported by the platform.
        if( OnGetLocalUser != null )
        {
            OnGetLocalUser( user );
        }
    }
    void HandleP2POpponentChanged( User user )
    {
        // Also called by HandleP2PDisconnect with null.
        if( OnGetUser != null )
        {
            OnGetUser( user );
        }
    }
    #endregion
}
