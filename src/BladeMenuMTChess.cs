/*
 * Drives the chess gaze menu. It wraps each button object in a GazeUIElement, forwards presses to
 * ChessGame or to platform matchmaking, and saves the difficulty and chessboard choices in
 * PlayerPrefs. ChessGame multiplayer callbacks switch the menu between two states. In the setup
 * state the start, invite, set, board and material buttons are live; in the in-game state those
 * are off and resign is on. Initialize must run before the other members, since they use the
 * wrapped elements, and Dispose removes the callbacks Initialize registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class BladeMenuMTChess : GUIWindow
{
	public GameObject startSingleplayerButtonObject;
    public GameObject inviteMultiplayerButtonObject;
	public GameObject randomMultiplayerButtonObject;
	public GameObject resignButtonObject;
    public GameObject exitMatchButtonObject;

	public GameObject difficultyButtonObject;
	public GameObject chessPieceSetButtonObject;
	public GameObject chessBoardButtonObject;
	public GameObject chessMaterialButtonObject;

    [Space(10)]
    [Space(10)]
	public ChessGame chessGame;

	GUIWindow.GazeUIElement startSingleplayerButton;
    GUIWindow.GazeUIElement inviteMultiplayerButton;
	GUIWindow.GazeUIElement randomMultiplayerButton;
	GUIWindow.GazeUIElement resignButton;

	GUIWindow.GazeUIElement difficultyButton;
	GUIWindow.GazeUIElement chessPieceSetButton;
	GUIWindow.GazeUIElement chessBoardButton;
	GUIWindow.GazeUIElement chessMaterialButton;

    [Space(10)]
    public GUIWindow randomMatchMakerPopup;

    OculusPlatform oculusPlatform;



    public override void Initialize()
	{
		base.Initialize();

		// Each wrapper is built once here. Focus, Enable and Disable calls below act on these
		// wrappers, not on the raw objects.
		startSingleplayerButton = new GUIWindow.GazeUIElement( startSingleplayerButtonObject );
		inviteMultiplayerButton = new GUIWindow.GazeUIElement( inviteMultiplayerButtonObject );
		randomMultiplayerButton = new GUIWindow.GazeUIElement( randomMultiplayerButtonObject );
		resignButton = new GUIWindow.GazeUIElement( resignButtonObject );

		difficultyButton = new GUIWindow.GazeUIElement( difficultyButtonObject );
		chessPieceSetButton = new GUIWindow.GazeUIElement( chessPieceSetButtonObject );
		chessBoardButton = new GUIWindow.GazeUIElement( chessBoardButtonObject );
		chessMaterialButton = new GUIWindow.GazeUIElement( chessMaterialButtonObject );

        // The inspector reference wins, and a scene search only fills it when it is left
        // unassigned.
        if ( chessGame == null )
		{
            chessGame = FindObjectOfType< ChessGame >();
        }

		// register on offer/accept draw callback
		chessGame.RegisterOpponentOfferDrawCallback( OpponentOfferedDraw );
		chessGame.RegisterOpponentAcceptDrawCallback( OpponentAcceptedDraw );
		chessGame.RegisterOpponentResignCallback( OpponentResigned );
		chessGame.RegisterCallbackMultiplayerGameStarted( MultiplayerGameStarted );
		chessGame.RegisterCallbackMultiplayerGameEnded( MultiplayerGameEnded );

        if ( chessGame == null )
		{
			Debug.LogError( "BladeMenuMain: ChessGame object not found." );
		}

		// Runs the difficulty element's click handling once at start-up. SetSavedStates repeats
		// this same call after it loads the saved value.
		difficultyButton.OnClick();
        // default state for resign button
		resignButton.Disable();
		
		// The OculusPlatform component is taken from the Main object. That object must exist and
		// carry the component for the matchmaking handlers to work.
		Main mainApplication = FindObjectOfType< Main >();
		oculusPlatform = (OculusPlatform)mainApplication.GetComponent( typeof( OculusPlatform ) ); 
	}
    
	public override void Dispose()
	{
		base.Dispose();

		// Removes the same five handlers Initialize registered, so ChessGame stops calling into
		// this menu after disposal.
		chessGame.RemoveOpponentOfferDrawCallback( OpponentOfferedDraw );
		chessGame.RemoveOpponentAcceptDrawCallback( OpponentAcceptedDraw );
		chessGame.RemoveOpponentResignCallback( OpponentResigned );
		chessGame.UnregisterCallbackMultiplayerGameStarted( MultiplayerGameStarted );
		chessGame.UnregisterCallbackMultiplayerGameEnded( MultiplayerGameEnded );
	}

	public override void Hide()
    {
        // The null check lets Hide run before Initialize has built the wrappers. The invite button
        // is reset before the window itself hides.
        if( inviteMultiplayerButton != null )
        {
            inviteMultiplayerButton.Reset();
        }

        base.Hide();
    }

	public override void SetSavedStates()
	{
		// difficulty
		Slider difficultySlider = ( difficultyButton.uiElement as Slider );
		// GetInt returns 0 when the key was never saved, so on a first run the slider goes to 0
		// and chessboard index 0 is used.
		difficultySlider.value = PlayerPrefs.GetInt( "MTC_Setting_Difficulty" );
		difficultyButton.OnClick();
		
		// chess board
		chessGame.UseChessboard( PlayerPrefs.GetInt( "MTC_Setting_Chessboard" ) );
	}

    public void OnStopGameButtonPressed()
    {
        // The buttons are restored only after the game calls. This leaves them in the same state
        // MultiplayerGameEnded produces.
        chessGame.NewGame();
        chessGame.EndSinglePlayerGame();
        chessGame.Resign();
        EnableChessOptions();
        resignButton.Disable();
    }

    public void OnStartSingleplayerButtonPressed()
    {
        chessGame.StartSinglePlayerGame();
        // Locks the setup buttons while a game runs. Difficulty stays enabled here, unlike in
        // MultiplayerGameStarted.
        DisableChessOptions();
		resignButton.Enable();
    }

    public void OnRandomMatchMakerButtonPressed()
    {
        // Queueing and showing the popup go together. OnRandomMatchMakerDismissed undoes both, and
        // MultiplayerGameStarted hides the popup when a match begins.
        oculusPlatform.QueueForRandomMatch();
        randomMatchMakerPopup.Show();
    }
    public void OnRandomMatchMakerDismissed()
    {
        oculusPlatform.LeaveQueue();
        randomMatchMakerPopup.Hide();
    }
    
    public void OnNewGameButtonPressed()
	{

	}

	public void OnDifficultyButtonPressed()
	{
		
	}

	public void OnChessSetButtonPressed()
	{
		chessGame.UseNextChessSet();
	}

	public void OnChessBoardButtonPressed()
	{
		// UseNextChessboard returns the index it switched to, and SetSavedStates later passes that
		// stored index back to UseChessboard.
		int chessboardIndex = chessGame.UseNextChessboard();
		PlayerPrefs.SetInt( "MTC_Setting_Chessboard", chessboardIndex );
	}

	public void OnChessMaterialButtonPressed()
	{

	}

	public void OnChessDifficultyChanged( float value )
	{
		chessGame.SetDifficulty( value );
		
		// The slider's float is truncated for storage, so 2.7 is saved as 2, while the game itself
		// receives the untruncated value.
		PlayerPrefs.SetInt( "MTC_Setting_Difficulty", (int)value );
	}

	public void OnOfferDrawButtonPressed()
	{
		DisableAllPopups();

		chessGame.OfferDraw();
	}

	public void OnAcceptDrawButtonPressed()
	{
		DisableAllPopups();
		
		chessGame.AcceptDraw();
	}

	public void OnDeclineDrawButtonPressed()
	{
		DisableAllPopups();
	}

	public void OnResignButtonPressed()
	{
		DisableAllPopups();

		chessGame.Resign();
	}

	/// <summary>
	/// Called by ChessGame when a multiplayer match begins; the host flag is not used. The popup
	/// check tolerates a menu with no matchmaking popup assigned.
	/// </summary>
	void MultiplayerGameStarted( bool host )
	{
		DisableChessOptions();
		difficultyButton.Disable();
		resignButton.Enable();

        if (randomMatchMakerPopup != null)
        {
            randomMatchMakerPopup.Hide();
        }        
	}

	/// <summary>
	/// Mirrors MultiplayerGameStarted step for step, so the two callbacks leave the buttons in
	/// opposite states.
	/// </summary>
	void MultiplayerGameEnded()
	{
		EnableChessOptions();
		difficultyButton.Enable();
		resignButton.Disable();
	}

	void OpponentOfferedDraw()
	{
		DisableAllPopups();
	}

	void OpponentAcceptedDraw()
	{
		DisableAllPopups();
	}

	void OpponentResigned()
	{
		DisableAllPopups();
	}

	void DisableAllPopups()
    {
	}

	public override void GainFocus()
	{
		base.GainFocus();

		// Passes focus to each wrapped element. A new button must be added both here and in
		// LoseFocus.
		startSingleplayerButton.GainFocus();
		inviteMultiplayerButton.GainFocus();
		randomMultiplayerButton.GainFocus();
		resignButton.GainFocus();
		
		difficultyButton.GainFocus();
		chessPieceSetButton.GainFocus();
		chessBoardButton.GainFocus();
		chessMaterialButton.GainFocus();
	}

	public override void LoseFocus()
	{
		base.LoseFocus();
		
		startSingleplayerButton.LoseFocus();
		inviteMultiplayerButton.LoseFocus();
		randomMultiplayerButton.LoseFocus();
		resignButton.LoseFocus();
		
		difficultyButton.LoseFocus();
		chessPieceSetButton.LoseFocus();
		chessBoardButton.LoseFocus();
		chessMaterialButton.LoseFocus();
	}

	/// <summary>
	/// Restores every option that DisableChessOptions turned off.
	/// </summary>
	void EnableChessOptions()
	{
		startSingleplayerButton.Enable();
        inviteMultiplayerButton.Enable();
        randomMultiplayerButton.Enable();
		chessPieceSetButton.Enable();
		chessBoardButton.Enable();
		chessMaterialButton.Enable();
	}

	void DisableChessOptions()
	{
		// Turns off every option except difficulty and resign, which callers set on their own.
		startSingleplayerButton.Disable();
        inviteMultiplayerButton.Disable();
        randomMultiplayerButton.Disable();
		chessPieceSetButton.Disable();
		chessBoardButton.Disable();
		chessMaterialButton.Disable();
	}
}
