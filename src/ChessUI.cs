/*
 * Turns gaze input on a VR chessboard into moves and mirrors every move onto the board visuals.
 * Initialize wires in the simulation and the board UI, and AttachVisualization then links the
 * board and its gaze events. A two-step selection state picks a piece and then a target. Move
 * validates each move through the simulation, updates pieces, highlights and sound, logs the move
 * and hands over the turn. Take-back and replay walk the history half a move at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


public class ChessUI : MonoBehaviour
{
	/// <summary>
	/// Zero is SelectingFromSquare, so a fresh component accepts piece picks until UserMovesNext or
	/// OpponentMovesNext sets the state; in NotSelecting, gaze locks do nothing and take-back and
	/// replay return early.
	/// </summary>
	private enum SelectionState
	{
		SelectingFromSquare = 0,
		SelectingToSquare = 1,
		NotSelecting = 2,
	}
	

	// Canvases
	public ChessGUI chessGUIModule;

	// References  
	[NonSerialized]
	private ChessSimulation chessSimulation;
	[NonSerialized]
	private ChessVisualization chessVisualization;
	[NonSerialized]
	private Chessboard chessboard;
	[NonSerialized]
	private ChessboardUI chessboardUI;
	[NonSerialized]
	private VRGazeTarget chessboardGazeTarget;
	

	// Data  
	private float chessboardSquareSize;
	/// <summary>
	/// Polled every frame by PawnPromotionInputMove, where NoType means no piece has been chosen
	/// yet.
	/// </summary>
	private ChessConstants.PieceType pawnPromotionPiece;
	private ChessConstants.PieceColor userColor;
	
	// State  
	private SelectionState selectionState;
	/// <summary>
	/// Square of the lifted piece in board numbering; it is read while picking a target and by the
	/// put-back paths.
	/// </summary>
	private int selectedSquare;
	private Canvas[] activeCanvases;

	// Sounds  
	[SerializeField]
	private List<AudioClip> chessPiecePlacementSounds;
	[NonSerialized]
	private AudioSource soundEffectsPlayer;

	// Settings  
	private int lastSquareGazedAt;

	// Delegate / Event types  
	public event Action<string> OnMove;
	public event Action<ChessMoveInfo> OnLog;

	#region APIs -- Exposed to the module

	#region Getters and Setters  
	public ChessConstants.PieceColor UserColor
	{
		get
		{
			return userColor;
		}
		set
		{
			userColor = value;
		}

	}
	#endregion // Getters and Setters

	public bool UserIsPlayingBlack()
	{
		return (userColor == ChessConstants.PieceColor.Black);
	}

	public bool UserIsPlayingWhite()
	{
		return (userColor == ChessConstants.PieceColor.White);
	}

	/// <summary>
	/// Must run before AttachVisualization, which calls into chessboardUI without checking it. The
	/// simulation and the AudioSource come from this GameObject and the board UI from its children,
	/// and both the board UI and the GUI start hidden.
	/// </summary>
	public void Initialize()
	{
		// Make local references  
		chessSimulation = GetComponent<ChessSimulation>();
		if (chessSimulation != null)
		{
			// Register for events from the chess simulation  
			chessSimulation.OnMove += HandleMove;
			chessSimulation.OnCheck += HandleCheck;
			chessSimulation.OnWin += HandleWin;
			chessSimulation.OnLoss += HandleLoss;
			chessSimulation.OnDraw += HandleDraw;
		}

		chessboardUI = gameObject.GetComponentInChildren<ChessboardUI>();
		if (chessboardUI != null)
		{
			chessboardUI.Initialize();
			chessboardUI.Deactivate();
		}

		soundEffectsPlayer = GetComponent<AudioSource>();
		
		// Report an error if the chess GUI reference is null  
		if (chessGUIModule != null)
		{
			chessGUIModule.Initialize();
			chessGUIModule.gameObject.SetActive(false);
		}
		else Debug.LogError("Chess GUI is not set!");
		
	}

	public void Activate()
	{
		chessGUIModule.Activate();
	}
	public void Deactivate()
	{
		chessGUIModule.Deactivate();
	}

	/// <summary>
	/// Requires Initialize first. Every overlay takes the board's square size as its side length,
	/// and the four gaze events are subscribed again on each call, so calling twice runs every
	/// handler twice.
	/// </summary>
	public void AttachVisualization(ChessVisualization visualization)
	{
		chessVisualization = visualization;
		chessboard = chessVisualization.Chessboard;
		chessboardSquareSize = chessboard.SquareSize;

		chessboardUI.SetCursorSize(chessboardSquareSize);
		chessboardUI.SetCursorMaterial(chessboard.CursorMaterial);
		chessboardUI.SetSelectionHighlightSize(chessboardSquareSize);
		chessboardUI.SetSelectionHighlightMaterial(chessboard.SelectedPieceMaterial);
		chessboardUI.SetLastMoveHighlightsSize(chessboardSquareSize);
		chessboardUI.SetLastMoveHighlightsMaterial(chessboard.LastMoveMaterial);

		chessboardGazeTarget = chessVisualization.ChessboardGazeTarget;
		if (chessboardGazeTarget != null)
		{
			chessboardGazeTarget.OnGazeEnter += HandleChessboardGazeEnter;
			chessboardGazeTarget.OnChessboardGaze += HandleChessboardGaze;
			chessboardGazeTarget.OnGazeLeave += HandleChessboardGazeLeave;
			chessboardGazeTarget.OnChessboardGazeLock += HandleChessboardSelection;
		}
	}

	public void Reset()
	{
		chessGUIModule.Reset();
		HideMoveHighlights();
		HideSelectionHighlight();
	}

	public void MatchmakingStarted()
	{
		chessGUIModule.MatchmakingStarted();
	}

	public void GameStarted()
	{
		chessGUIModule.GameStarted();
		chessVisualization.SetPlayersColor(userColor);
	}

	/// <summary>
	/// False for any colour other than White or Black, since neither clause can then hold.
	/// </summary>
	public bool IsSquareOccupiedByPlayer(int square)
	{
		return (UserIsPlayingWhite() && chessSimulation.IsSquareOccupiedByWhite(square)) || (UserIsPlayingBlack() && chessSimulation.IsSquareOccupiedByBlack(square));
	}

	/// <summary>
	/// An out-of-range square such as -1 returns before anything changes, so the cursor stays put.
	/// While picking a piece, the cursor and the gaze lock show only over the user's own pieces.
	/// While picking a target, they show over empty or enemy squares and over the selected square
	/// itself.
	/// </summary>
	private void NewSquareGazedAt(int square)
	{
		if (square < 0 || square > 63) return;

		lastSquareGazedAt = square;

		bool squareOccupiedByPlayer = IsSquareOccupiedByPlayer(square);

		switch (selectionState)
		{

			case SelectionState.SelectingFromSquare:
			{
				chessboardUI.SetCursorActive(squareOccupiedByPlayer);
				chessboardGazeTarget.SetGazeEnabled(squareOccupiedByPlayer);

				break;
			}

			case SelectionState.SelectingToSquare:
			{
				chessboardUI.SetCursorActive(!squareOccupiedByPlayer || (square == selectedSquare));
				chessboardGazeTarget.SetGazeEnabled(!squareOccupiedByPlayer || (square == selectedSquare));

				break;
			}

		}

		chessboardUI.SetCursorPosition(chessboard.SquareToPosition(square));
	}

	#region Event Handlers
	private void HandleChessboardGazeEnter()
	{
		chessboardUI.SetCursorActive(true);

		NewSquareGazedAt(chessboard.PositionToSquare(chessboardGazeTarget.RaycastHit.point));
	}

	/// <summary>
	/// lastSquareGazedAt starts at 0, and entry is handled by HandleChessboardGazeEnter; after
	/// that, the timers restart only when the gaze crosses into another square.
	/// </summary>
	private void HandleChessboardGaze(RaycastHit hit)
	{
		int squareNumber = chessboard.PositionToSquare(hit.point);

		if (squareNumber != lastSquareGazedAt)
		{
			chessboardGazeTarget.ResetGazeTimers();
			NewSquareGazedAt(squareNumber);
		}
	}

	/// <summary>
	/// Looking off the board while a piece is lifted cancels the selection: the piece goes back and
	/// picking starts over.
	/// </summary>
	private void HandleChessboardGazeLeave()
	{
		chessboardUI.SetCursorActive(false);

		switch (selectionState)
		{

			case SelectionState.SelectingToSquare:
			{
				chessVisualization.PutBackPiece(selectedSquare);
				HideSelectionHighlight();
				UserMovesNext();

				break;
			}

		}
	}

	/// <summary>
	/// While picking a piece, a lock on an empty or enemy square is ignored. While picking a
	/// target, every lock is tried as a user move, and a rejected one puts the piece back through
	/// Move's failure branch.
	/// </summary>
	private void HandleChessboardSelection(RaycastHit hit)
	{
		int squareNumber = chessboard.PositionToSquare(hit.point);

		switch (selectionState)
		{

			case SelectionState.SelectingFromSquare:
			{
				if (IsSquareOccupiedByPlayer(squareNumber))
				{
					selectedSquare = squareNumber;
					chessVisualization.PickUpPiece(selectedSquare);
					HighlightSelection(selectedSquare);
					UserSelectedPiece();
				}

				break;
			}

			case SelectionState.SelectingToSquare:
			{
				Move(selectedSquare, squareNumber, true);
				break;
			}

		}
	}
	#endregion  


	private void HighlightSelection(int square)
	{
		chessboardUI.SetSelectionHighlightPosition(chessboard.SquareToPosition(square));
		chessboardUI.SetSelectionHighlightActive(true);
	}

	private void HideSelectionHighlight()
	{
		chessboardUI.SetSelectionHighlightActive(false);
	}

	private void HighlightMove(int fromSquare, int toSquare)
	{
		chessboardUI.SetLastMoveHighlightsPositions(chessboard.SquareToPosition(fromSquare), chessboard.SquareToPosition(toSquare));
		chessboardUI.SetLastMoveHighlightsActive(true);
	}

	private void HideMoveHighlights()
	{
		chessboardUI.SetLastMoveHighlightsActive(false);
	}

	/// <summary>
	/// Characters 0–1 and 2–3 are square names looked up to indices, and anything after them, such
	/// as a promotion letter, is ignored, so the promotion type stays NoType. A null, short or
	/// unknown string returns false before any state changes.
	/// </summary>
	public bool Move(string move)
	{
		if (move == null) return false;
		if (move.Length < 4) return false;

		string fromSquareString = move.Substring(0, 2);
		string toSquareString = move.Substring(2, 2);

		int fromSquare;
		if (!ChessConstants.Chess.SquareIndexDictionary.TryGetValue(fromSquareString, out fromSquare)) return false;
		int toSquare;
		if (!ChessConstants.Chess.SquareIndexDictionary.TryGetValue(toSquareString, out toSquare)) return false;

		return Move(fromSquare, toSquare, false);
	}

	private bool Move(int fromSquare, int toSquare, bool userMove, ChessConstants.PieceType promotionPieceType = ChessConstants.PieceType.NoType)
	{
		chessSimulation.TakeBackMoves();

		// For example, user Black with userMove false gives true, because the opponent plays
		// White.
		bool isWhiteMoving = ((userMove && (userColor == ChessConstants.PieceColor.White)) || (!userMove && (userColor != ChessConstants.PieceColor.White)));
		cgSimpleMove moveInfo = chessSimulation.ValidateMove(fromSquare, toSquare, isWhiteMoving);

		if (moveInfo != null)
		{
			// NoType unless the call came from PawnPromotionInputMove, which passes the chosen
			// piece.
			moveInfo.promotionPieceType = promotionPieceType;

			chessSimulation.Move(moveInfo);

			MovePiece(fromSquare, toSquare, true);

			if (moveInfo is cgCastlingMove)
			{
				int secondFrom = chessSimulation.SwapRanks((moveInfo as cgCastlingMove).secondFrom); //Local ChessSimulation's numbering is the opposite of chessVisualization.
				int secondTo = chessSimulation.SwapRanks((moveInfo as cgCastlingMove).secondTo);
				MovePiece(secondFrom, secondTo, false); //Visuals are drawn upside-down.
				// MovePiece for the second piece cleared the highlights, so the first piece's
				// squares are highlighted again.
				HighlightMove(fromSquare, toSquare);
			}
			else if (moveInfo is cgEnPassantMove)
			{
				int attackingSquare = chessSimulation.SwapRanks((moveInfo as cgEnPassantMove).attackingSquare); //Local ChessSimulation's numbering is the opposite of chessVisualization.
				chessVisualization.Capture(attackingSquare);
			}
			else if (moveInfo.queened)
			{
				// Queen the pawn if reached the end of the chess board.
				chessVisualization.Promote(toSquare);
			}

			// check the state of the board
			bool isGameOver = chessSimulation.CheckGameState(!userMove);

			// Logged after CheckGameState so the check and game-over flags read by
			// GetSimpleFormattedMove describe the position after this move.
			LogMove(moveInfo);

			// On game over, selection is shut off whichever side moved, but a finishing user move
			// is still sent through OnMove.
			if (isGameOver)
			{
				// game is over
				chessVisualization.DisableSelection();
				selectionState = SelectionState.NotSelecting;

				if (userMove && (OnMove != null))
				{
					if (moveInfo.queened)
						OnMove(ChessConstants.Chess.SquareStrings[fromSquare] + ChessConstants.Chess.SquareStrings[toSquare] + 'q');
					else
						OnMove(ChessConstants.Chess.SquareStrings[fromSquare] + ChessConstants.Chess.SquareStrings[toSquare]);
				}

				return true;
			}

			if (userMove)
			{
				OpponentMovesNext();

				if (OnMove != null)
				{
					// Only a queen promotion is encoded, as a trailing 'q'; otherwise the string
					// is the two square names joined.
					if (moveInfo.queened)
						OnMove(ChessConstants.Chess.SquareStrings[fromSquare] + ChessConstants.Chess.SquareStrings[toSquare] + 'q');
					else
						OnMove(ChessConstants.Chess.SquareStrings[fromSquare] + ChessConstants.Chess.SquareStrings[toSquare]);
				}
			}
			else
			{
				UserMovesNext();
			}

			return true;

		}
		else
		{
			// A rejected user move returns the lifted piece and lets the user pick again; a
			// rejected opponent move leaves the turn with the opponent.
			if (userMove)
			{
				chessVisualization.PutBackPiece(selectedSquare);
				HideSelectionHighlight();
				UserMovesNext();
			}
			else
			{
				OpponentMovesNext();
			}
		}

		return false;
	}

	/// <summary>
	/// Both highlights are cleared before every move. Random.Range with int bounds excludes the
	/// upper one, so with three clips the index runs 0 to 2, and the clip list must not be empty.
	/// </summary>
	private void MovePiece(int fromSquare, int toSquare, bool highlightMove)
	{
		HideMoveHighlights();
		HideSelectionHighlight();

		chessVisualization.MovePiece(fromSquare, toSquare);

		if (highlightMove)
		{
			HighlightMove(fromSquare, toSquare);
		}

		AudioClip pieceMovedClip = chessPiecePlacementSounds[UnityEngine.Random.Range(0, chessPiecePlacementSounds.Count)];
		if (pieceMovedClip != null) soundEffectsPlayer.PlayOneShot(pieceMovedClip, 0.15f);
	}

	/// <summary>
	/// Undoes the last two half-moves so the same side is to move again, and does nothing while
	/// NotSelecting. With only one half-move in history, the second call finds null and returns at
	/// once.
	/// </summary>
	public void TakeBackMove()
	{
		if (selectionState == SelectionState.NotSelecting) return;

		chessGUIModule.HandleMove();
		TakeBackHalfMove();
		TakeBackHalfMove();
	}

	/// <summary>
	/// Runs a move backward: from is the move's destination and to is its origin, both passed
	/// through SwapRanks. A castling partner and a promotion are undone first. A captured piece
	/// returns only after the destination is vacated, on that square or, for en passant, on the
	/// attacking square.
	/// </summary>
	private void TakeBackHalfMove()
	{
		cgSimpleMove moveInfo = chessSimulation.GetLastHalfMove();
		if (moveInfo == null) return;

		int from = chessSimulation.SwapRanks(moveInfo.to);
		int to = chessSimulation.SwapRanks(moveInfo.from);

		if (moveInfo is cgCastlingMove)
		{
			int secondFrom = chessSimulation.SwapRanks((moveInfo as cgCastlingMove).secondTo);
			int secondTo = chessSimulation.SwapRanks((moveInfo as cgCastlingMove).secondFrom);
			MovePiece(secondFrom, secondTo, false);
		}
		else if (moveInfo.queened)
		{
			chessVisualization.TakeBackPromotion(from);
		}

		MovePiece(from, to, false);

		if (moveInfo.capturedType != ChessConstants.PieceType.NoType)
		{
			if (moveInfo is cgEnPassantMove)
			{
				int attackingSquare = chessSimulation.SwapRanks((moveInfo as cgEnPassantMove).attackingSquare);
				chessVisualization.TakeBackCapture(attackingSquare);
			}
			else chessVisualization.TakeBackCapture(from);
		}

		// Highlights the half-move now last in history; its squares are passed reversed, but both
		// markers share one material, so the swap does not show.
		cgSimpleMove previousHalfMove = chessSimulation.PeekLastHalfMove();
		if (previousHalfMove == null) return;

		from = chessSimulation.SwapRanks(previousHalfMove.to);
		to = chessSimulation.SwapRanks(previousHalfMove.from);
		HighlightMove(from, to);
	}

	public void ReplayMove()
	{
		if (selectionState == SelectionState.NotSelecting) return;

		chessGUIModule.HandleMove();
		ReplayHalfMove();
		ReplayHalfMove();
	}

	/// <summary>
	/// Only en passant gets an explicit capture here, made before the mover arrives, because its
	/// taken pawn is not on the destination square.
	/// </summary>
	private void ReplayHalfMove()
	{
		cgSimpleMove moveInfo = chessSimulation.GetNextHalfMove();
		if (moveInfo == null) return;

		int from = chessSimulation.SwapRanks(moveInfo.from);
		int to = chessSimulation.SwapRanks(moveInfo.to);

		if (moveInfo.capturedType != ChessConstants.PieceType.NoType)
		{
			if (moveInfo is cgEnPassantMove)
			{
				int attackingSquare = chessSimulation.SwapRanks((moveInfo as cgEnPassantMove).attackingSquare);
				chessVisualization.Capture(attackingSquare);
			}
		}

		MovePiece(from, to, true);

		if (moveInfo is cgCastlingMove)
		{
			int secondFrom = chessSimulation.SwapRanks((moveInfo as cgCastlingMove).secondFrom);
			int secondTo = chessSimulation.SwapRanks((moveInfo as cgCastlingMove).secondTo);
			MovePiece(secondFrom, secondTo, false);
			HighlightMove(from, to);
		}
		else if (moveInfo.queened)
		{
			chessVisualization.Promote(to);
		}
	}

	#endregion // APIs -- Exposed to the module  

	/// <summary>
	/// Hands the turn to the user: picking a piece is allowed again and board selection is
	/// re-enabled.
	/// </summary>
	public void UserMovesNext()
	{
		selectionState = SelectionState.SelectingFromSquare;
		chessVisualization.SetBoardSelection(true);
	}
	public void UserSelectedPiece()
	{
		selectionState = SelectionState.SelectingToSquare;
	}
	public void UserDeselectedPiece()
	{
		
	}
	public void OpponentMovesNext()
	{
		chessVisualization.DisableSelection();
		selectionState = SelectionState.NotSelecting;
	}
	
	#region Event Handlers  
	private void HandleMove()
	{
		chessGUIModule.HandleMove();
	}
	
	private void HandleCheck()
	{
		chessGUIModule.HandleCheck();
	}
	private void HandleWin()
	{
		chessGUIModule.HandleWin();
	}
	
	private void HandleLoss()
	{
		chessGUIModule.HandleLoss();
	}
	
	private void HandleDraw()
	{
		chessGUIModule.HandleDraw();
	}
	#endregion // Event Handlers  

	#region Helper Functions  
	/// <summary>
	/// Sends the move with its readable and raw notations to any OnLog listener, for the user's
	/// moves and the opponent's alike.
	/// </summary>
	public void LogMove(cgSimpleMove move)
	{
		ChessMoveInfo moveInfo = new ChessMoveInfo(move, GetSimpleFormattedMove(move), GetRawFormattedMove(move));
		if (OnLog != null) OnLog(moveInfo);
	}

	/// <summary>
	/// Castling is told apart only by move.to in simulation numbering: 2 or 58 gives "0-0-0", and
	/// any other destination, such as 62, gives "0-0". Other moves go through SwapRanks before
	/// their squares are named.
	/// </summary>
	private string GetSimpleFormattedMove(cgSimpleMove move)
	{
		string moveString = string.Empty;

		if (move is cgCastlingMove)		//Castling
		{
			if ((move.to == 2) || (move.to == 58))	// By checking the move.to we can determine if its queen side or king side.
				moveString += "0-0-0";  // "move.to == 2" Queen side move. "move.to == 58" Queen side move for black
			else
				moveString += "0-0";  // King side
		}
		else			// Regular move.
		{
			int fromSquare = chessSimulation.SwapRanks(move.from);
			int toSquare = chessSimulation.SwapRanks(move.to);

			// From square: format moveString: a4
			moveString += ChessConstants.Chess.SquareStrings[fromSquare];  // Get the string for the move.from square.

			// Action: format moveString: a4x or a4-
			moveString += (move.capturedType != ChessConstants.PieceType.NoType ? "x" : "-");  // If capture use 'x'. Use '-' otherwise.

			// To square: format moveString: a4xb5
			moveString += ChessConstants.Chess.SquareStrings[toSquare];	// Same as move.from

			// Promotion: format moveString: a4xb5=Q
			moveString += (move.queened ? "=Q" : string.Empty); // if pawn is being promoted add "=Q"

			// Check / Check Mate: format moveString: a4xb5=Q+ or a4xb5 = Q++
			moveString += (chessSimulation.IsChecked ? "+" : string.Empty);  // use "+" if a Check takes place as a result of the move.
			// Appends a second "+" on a game over with check, so a mate reads "++"; a draw gets no
			// mark.
			moveString += (chessSimulation.IsChecked && chessSimulation.IsGameOver ? "+" : string.Empty); // use "++" if a Check Mate takes place as a result of the move.
		}

		return moveString;
	}

	/// <summary>
	/// Unlike the readable form, castling is written as its first piece's two squares, matching the
	/// strings sent through OnMove.
	/// </summary>
	private string GetRawFormattedMove(cgSimpleMove move)
	{
		string moveString = string.Empty;
		int fromSquare = chessSimulation.SwapRanks(move.from);
		int toSquare = chessSimulation.SwapRanks(move.to);

		// From square: format moveString: a4
		moveString += ChessConstants.Chess.SquareStrings[fromSquare];

		// To square: format moveString: a4b5
		moveString += ChessConstants.Chess.SquareStrings[toSquare];

		// Promotion: format moveString: a4b5q
		moveString += (move.queened ? "q" : string.Empty);

		return moveString;
	}

	/// <summary>
	/// Uses board numbering: a black pawn reaching 0–7 or a white pawn reaching 56–63 counts as
	/// promoting, so a white pawn moving to 60 returns true.
	/// </summary>
	private bool MoveIsPawnPromotion(int fromSquare, int toSquare)
	{
		ChessConstants.PieceType fromSquarePieceType = chessVisualization.GetChessPieceType(fromSquare);
		ChessConstants.PieceColor fromSquarePieceColor = chessVisualization.GetChessPieceColor(fromSquare);

		if (fromSquarePieceType == ChessConstants.PieceType.Pawn)
		{
			if ((toSquare < 8) && (fromSquarePieceColor == ChessConstants.PieceColor.Black))
			{
				return true;
			}
			else if ((toSquare > 55) && (fromSquarePieceColor == ChessConstants.PieceColor.White))
			{
				return true;
			}
		}
		
		return false;
	}
	#endregion // Helper Functions  

	#region Piece Promotion  
	/// <summary>
	/// Any value other than NoType releases the waiting PawnPromotionInputMove on its next frame.
	/// </summary>
	public void SetPawnPromotionPiece(ChessConstants.PieceType pieceType)
	{
		pawnPromotionPiece = pieceType;
	}
	
	/// <summary>
	/// Has to be started as a coroutine. Selection stays off and the promotion window stays open
	/// until SetPawnPromotionPiece supplies a piece, and then the move is made with that piece.
	/// </summary>
	private IEnumerator PawnPromotionInputMove(int fromSquare, int toSquare, bool userMove)
	{
		// Disable the board selection  
		chessVisualization.SetBoardSelection(false);
		
		// Reset the chess piece for promotion buffer  
		pawnPromotionPiece = ChessConstants.PieceType.NoType;
		
		// Show the pawn promotion UI (in the ChessGUI module)  
		chessGUIModule.ShowPawnPromotionWindow();
		
		// Wait for one of the promotion buttons to be clicked  
		while (pawnPromotionPiece == ChessConstants.PieceType.NoType)
		{
			yield return null;
		}
		
		// Re-enable the board selection  
		chessVisualization.SetBoardSelection(true);
		
		// Hide the pawn promotion UI (in the ChessGUI module)  
		chessGUIModule.HidePawnPromotionWindow();
		
		Move(fromSquare, toSquare, userMove, pawnPromotionPiece);
	}
	#endregion  
}
