/*
 * Runs the main gaze menu. Its buttons step through rooms, picture sets, seats and view heights on
 * Main, toggle music, and open the avatar window. Room and picture-set choices are written to
 * PlayerPrefs, and SetSavedStates replays them together with a stored music flag. While a
 * multiplayer game runs, the seat and room buttons are disabled through callbacks registered on a
 * MagicTableGame found in the scene.
 */
using UnityEngine;



public class BladeMenuMain : GUIWindow
{
	public GameObject avatarButtonObject;
    public GameObject environmentButtonObject;
    public GameObject picutreButtonObject;
    public GameObject musicPlayButtonObject;
    public GameObject musicPauseButtonObject;
    public GameObject seatHeightButtonObject;
    public GameObject seatSelectionButtonObject;


    [Space(10)]
    public MusicPlayer musicPlayer;
    
    public Main mainApplication;


	GUIWindow.GazeUIElement avatarButton;
    GUIWindow.GazeUIElement environmentButton;
    GUIWindow.GazeUIElement pictureButton;
    GUIWindow.GazeUIElement musicPlayButton;
    GUIWindow.GazeUIElement musicPauseButton;
    GUIWindow.GazeUIElement seatHeightButton;
    GUIWindow.GazeUIElement seatSelectionButton;

	public GameObject avatarToRotate;
	public GUIWindow avatarWindow;
    

    public override void SetSavedStates()
	{
        // music
        if( PlayerPrefs.HasKey( "Platform_Setting_MusicPlaying" ) )
        {
            // A stored 1 means playing, and any other stored value selects pause. With no key at
            // all, the music starts playing.
            if( PlayerPrefs.GetInt( "Platform_Setting_MusicPlaying" ) == 1 )
            {
                musicPlayButton.OnClick();
            }
            else
            {
                musicPauseButton.OnClick();
            }
        }
		else
		{
			musicPlayButton.OnClick();
		}

        // environment
		if( PlayerPrefs.HasKey( "Platform_Setting_Room" ) )
		{
        	// The room is restored only when a name was saved. The picture set below is always
        	// applied and falls back to index 0, since GetInt returns 0 for a missing key.
        	mainApplication.SetRoom( PlayerPrefs.GetString( "Platform_Setting_Room" ) );
		}

        mainApplication.DisplayPictureSet( PlayerPrefs.GetInt( "Platform_Setting_RoomArtIndex" ) );
    }

	public override void Initialize()
	{
		base.Initialize();

		avatarButton = new GUIWindow.GazeUIElement( avatarButtonObject );
        environmentButton = new GUIWindow.GazeUIElement( environmentButtonObject );
        pictureButton = new GUIWindow.GazeUIElement( picutreButtonObject );
        musicPlayButton = new GUIWindow.GazeUIElement( musicPlayButtonObject );
        musicPauseButton = new GUIWindow.GazeUIElement( musicPauseButtonObject );
        seatHeightButton = new GUIWindow.GazeUIElement( seatHeightButtonObject );
        seatSelectionButton = new GUIWindow.GazeUIElement( seatSelectionButtonObject );

        // Missing references are first looked up in the scene, and any still missing are then
        // logged. The avatar window has no fallback search.
        if ( musicPlayer == null )
		{
            musicPlayer = FindObjectOfType< MusicPlayer >();
        }

        if ( mainApplication == null )
		{
            mainApplication = FindObjectOfType< Main >();
        }

        if ( musicPlayer == null )
		{
            Debug.LogError( "BladeMenuMain: MusicPlayer object not found." );
        }

        if ( mainApplication == null )
		{
            Debug.LogError( "BladeMenuMain: Main object not found." );
        }
        
        if( avatarWindow == null )
        {
            Debug.LogError( "BladeMenuMain: Avatar window is not assigned." );
        }

		// The multiplayer callbacks are registered only if a MagicTableGame exists. Without one,
		// the seat and room buttons stay enabled.
		MagicTableGame game = FindObjectOfType< MagicTableGame >();
		
		if ( game )
		{
			game.RegisterCallbackMultiplayerGameStarted( OnMultiplayerGameStarted );
			game.RegisterCallbackMultiplayerGameEnded( OnMultiplayerGameEnded );
		}
		else
		{
			Debug.Log( "BladeMenuMain:Initialize: ChessGame object not found." );
		}
	}
    
   
    public void OnReturnHomeButtonPressed()
	{
        
    }
    
	public void OnMultiplayerStarted()
	{

    }

	public void OnMusicPlayButtonPressed()
	{
        // The play and pause buttons swap visibility, so only the button that would change the
        // current state is shown.
        musicPlayer.Play();
		musicPlayButton.Hide();
		musicPauseButton.Show();
	}

	public void OnMusicPauseButtonPressed()
	{
        musicPlayer.Pause();
		musicPauseButton.Hide();
        musicPlayButton.Show();
	}

	public void OnRoomTogglePressed()
	{
        // UseNextRoom returns the room name, which is saved so that SetSavedStates can pass it
        // back to SetRoom.
        string newRoom = mainApplication.UseNextRoom();
        PlayerPrefs.SetString( "Platform_Setting_Room", newRoom );
	}

	public void OnArtTogglePressed()
	{
        // The returned index is saved, and SetSavedStates passes it to DisplayPictureSet at the
        // next start.
        int pictureSetIndex = mainApplication.DisplayNextPictureSet();
        PlayerPrefs.SetInt("Platform_Setting_RoomArtIndex", pictureSetIndex);
	}

	public void OnViewHeightButtonPressed()
	{
        mainApplication.MoveToNextVantagePoint();
	}

	public void OnSeatButtonPressed()
	{
        mainApplication.MoveToNextLocation();
	}

	public void OnAvatarButtonPressed()
	{
        avatarWindow.Show();
	}

	public override void GainFocus()
	{
		base.GainFocus();

		avatarButton.GainFocus();
        environmentButton.GainFocus();
        pictureButton.GainFocus();
        musicPlayButton.GainFocus();
        musicPauseButton.GainFocus();
        seatHeightButton.GainFocus();
        seatSelectionButton.GainFocus();
    }

	public override void LoseFocus()
	{
		base.LoseFocus();
        
		avatarButton.LoseFocus();
        environmentButton.LoseFocus();
        pictureButton.LoseFocus();
        musicPlayButton.LoseFocus();
        musicPauseButton.LoseFocus();
        seatHeightButton.LoseFocus();
        seatSelectionButton.LoseFocus();
    }
	
	/// <summary>
	/// The host flag is ignored. Seat and room changes are blocked for the match and restored by
	/// OnMultiplayerGameEnded.
	/// </summary>
	public void OnMultiplayerGameStarted( bool host )
	{
        seatSelectionButton.Disable();
        environmentButton.Disable();
    }
	
	public void OnMultiplayerGameEnded()
	{
        seatSelectionButton.Enable();
        environmentButton.Enable();
    }
}
