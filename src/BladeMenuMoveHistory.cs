/*
 * Keeps a scrolling list of chess moves, one entry per move that ChessUI reports through OnLog,
 * with one highlighted entry marking the current position. Undo and redo move that highlight and
 * call ChessGame to take back or replay a move. Adding a move while the highlight is behind the
 * newest entry drops the entries after it. The highlight index and the entry list are state shared
 * by every method, so Initialize must run before the rest. Multiplayer start and end callbacks
 * lock the undo and redo buttons and switch the name labels between default names and the players'
 * OculusIDs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BladeMenuMoveHistory: GUIWindow {
	public Text player1Name;
	public Text player2Name;
	public Text player1Time;
	public Text player2Time;
	public Transform historyPanel;
	public GameObject moveUIPrefab;
	public GameObject hintButtonObject;
	public GameObject switchSideButtonObject;
	public GameObject undoButtonObject;
	public GameObject redoButtonObject;
	[Space(10)]
	public ChessGame chessGame;
	public ChessUI chessUI;
	private Main main;
	[Space(10)]
	public bool logMoveHistory;

	private bool isHost;
	private bool inMultiplayerGame;
	[Space(10)]
	public string player1NameDefault = "White";
	public string player2NameDefault = "Black";
	public string onlinePlayerDefaultName = "Online Player";
	private string localPlayerName;
	private string opponentPlayerName;
	/// <summary>
	/// -1 means no entry is highlighted; otherwise it indexes moveHistory and stays within -1 to
	/// Count-1.
	/// </summary>
	private int highlightIndex = -1;
	private GazeUIElement hintButton;
	private GazeUIElement switchSideButton;
	private GazeUIElement undoButton;
	private GazeUIElement redoButton;
	private List<HistoryUIElement> moveHistory;
	private ScrollRect historyRect;
	/// <summary>
	/// True while a multiplayer game runs; SetButtonStates then keeps undo and redo disabled
	/// whatever the highlight is.
	/// </summary>
	private bool disableHistoryChanges;
	private OculusPlatform oculusPlatform;

	public override void Initialize() {
		base.Initialize();

		opponentPlayerName = onlinePlayerDefaultName;
		hintButton = new GazeUIElement(hintButtonObject);
		switchSideButton = new GazeUIElement(switchSideButtonObject);
		undoButton = new GazeUIElement(undoButtonObject);
		redoButton = new GazeUIElement(redoButtonObject);
		hintButton.Disable();
		undoButton.Disable();
		redoButton.Disable();
		moveHistory = new List<HistoryUIElement>();
		// Takes the first ScrollRect among the children; ScrollHistoryToBottom relies on one
		// existing.
		historyRect = GetComponentInChildren<ScrollRect>();

		if (chessGame == null) chessGame = FindObjectOfType<ChessGame>();
		if (chessUI == null) chessUI = FindObjectOfType<ChessUI>();
		if (chessGame == null) Debug.LogError("BladeMenuMoveHistory: ChessGame object not found.");
		if (chessUI == null) Debug.LogError("BladeMenuMoveHistory: ChessUI object not found.");

		// Each subscription here has a matching removal in Dispose that uses the same method
		// group, so -= removes exactly what was added.
		chessUI.OnLog += AddNewMove;
		chessGame.RegisterCallbackMultiplayerGameStarted(MultiplayerGameStarted);
		chessGame.RegisterCallbackMultiplayerGameEnded(MultiplayerGameEnded);
		chessGame.RegisterCallbackGameReset(ResetHistory);
		main = FindObjectOfType<Main>();

		main.RegisterCallbackGetLocalUser(UpdateLocalUser);
		main.RegisterCallbackGetOpponentChanged(UpdateOpponent);

		// No multiplayer callback has run yet, so inMultiplayerGame is false and the default names
		// are shown.
		SetPlayerNames();
		SetPlayer1Time(0);
		SetPlayer2Time(0);
		undoButton.Disable();
		redoButton.Disable();
		logMoveHistory = true;
	}

	public override void Dispose() {
		base.Dispose();

		chessUI.OnLog -= AddNewMove;
		chessGame.UnregisterCallbackMultiplayerGameStarted(MultiplayerGameStarted);
		chessGame.UnregisterCallbackMultiplayerGameEnded(MultiplayerGameEnded);
		chessGame.UnregisterCallbackGameReset(ResetHistory);

		main.UnregisterCallbackGetLocalUser(UpdateLocalUser);
		main.UnregisterCallbackGetOpponentChanged(UpdateOpponent);
	}

	public override void Show() {
		base.Show();
		ScrollHistoryToBottom();
	}

	public void OnSwitchSideButtonPressed() {
	}

	public void OnUndoButtonPressed() {
	}

	public void OnRedoButtonPressed() {
	}

	public void SetPlayer1Name(string name) {
		if (player1Name != null) {
			player1Name.text = name;
		}
	}

	public void SetPlayer2Name(string name) {
		if (player2Name != null) {
			player2Name.text = name;
		}
	}

	private void SetPlayerNames() {
		if (inMultiplayerGame) {
			if (isHost) {
				SetPlayer1Name(localPlayerName);
				SetPlayer2Name(opponentPlayerName);
			} else {
				SetPlayer1Name(opponentPlayerName);
				SetPlayer2Name(localPlayerName);
			}
		} else {
			SetPlayer1Name(player1NameDefault);
			SetPlayer2Name(player2NameDefault);
		}
	}

	/// <summary>
	/// Formats m:ss. For example, 125 gives minutes 2 and seconds 5, padded to "2:05"; minutes are
	/// not padded, so 600 gives "10:00".
	/// </summary>
	public void SetPlayer1Time(int totalSeconds) {
		if (player1Time != null) {
			int minutes = totalSeconds / 60;
			int seconds = totalSeconds % 60;
			player1Time.text = minutes + ":" + (seconds >= 10 ? "" : "0") + seconds;
		}
	}

	public void SetPlayer2Time(int totalSeconds) {
		if (player2Time != null) {
			int minutes = totalSeconds / 60;
			int seconds = totalSeconds % 60;
			player2Time.text = minutes + ":" + (seconds >= 10 ? "" : "0") + seconds;
		}
	}

	public void AddNewMove(ChessMoveInfo moveInfo) {
		// After an undo the highlight sits behind the newest entry, and the entries after it are
		// dropped so the list ends at the highlight. For example, Count 6 and highlightIndex 3
		// give WipeMoves(2), which removes entries 5 and 4.
		if (highlightIndex != moveHistory.Count - 1) {
			WipeMoves((moveHistory.Count - 1) - highlightIndex);
		}

		// After the wipe, the highlighted entry, if there is one, is always the last one.
		if (moveHistory.Count != 0) {
			moveHistory[moveHistory.Count - 1].UnHighlight();
		}

		GameObject moveUI = Instantiate(moveUIPrefab);
		Text moveText = moveUI.GetComponentInChildren<Text>();
		moveText.text = moveInfo.formattedMove;
		// With worldPositionStays false, the entry is laid out relative to the panel rather than
		// keeping the prefab's world position.
		moveUI.transform.SetParent(historyPanel, false);

		moveHistory.Add(new HistoryUIElement(moveUI, moveInfo.formattedMove, moveInfo.rawMove));
		moveHistory[moveHistory.Count - 1].Highlight();
		highlightIndex = moveHistory.Count - 1;

		ScrollHistoryToBottom();
		LogMoveHistory();
		SetButtonStates();
	}

	public void LogMoveHistory() {
		// Joins every raw move string with spaces into one log line, and only when the
		// logMoveHistory flag is on.
		if (logMoveHistory && moveHistory != null) {
			string moveHistoryOutput = string.Empty;
			for (int i = 0; i < moveHistory.Count; i++) {
				moveHistoryOutput += moveHistory[i].GetMoveTextRaw() + " ";
			}
			Debug.Log("Move History: " + moveHistoryOutput);
		}
	}

	public void ResetHistory() {
		if (moveHistory != null) {
			// Destroys each entry's GameObject from the back, then empties the list.
			for (int i = moveHistory.Count - 1; i >= 0; i--) {
				moveHistory[i].Remove();
			}
			moveHistory.Clear();
		}

		highlightIndex = -1;
		SetButtonStates();
	}

	public void UndoMove() {
		// Moves the highlight back two entries. At 5, entry 5 is unhighlighted and entry 3
		// highlighted. At 1, the index becomes -1, which HighlightMove ignores.
		if (highlightIndex > 0) {
			Debug.Log("Taking Back Move");

			chessGame.TakeBackMove();
			UnHighlightMove(highlightIndex--);
			HighlightMove(--highlightIndex);
		}

		SetButtonStates();
	}

	public void RedoMove() {
		// Moves the highlight forward two entries. At 2 of 6 entries, entry 2 is unhighlighted and
		// entry 4 highlighted.
		if (highlightIndex != moveHistory.Count - 1) {
			Debug.Log("Redoing Move");

			chessGame.ReplayMove();
			UnHighlightMove(highlightIndex++);
			HighlightMove(++highlightIndex);
		}

		SetButtonStates();
	}

	public override void GainFocus() {
		base.GainFocus();
		hintButton.GainFocus();
		switchSideButton.GainFocus();
		undoButton.GainFocus();
		redoButton.GainFocus();
	}

	public override void LoseFocus() {
		base.LoseFocus();
		hintButton.LoseFocus();
		switchSideButton.LoseFocus();
		undoButton.LoseFocus();
		redoButton.LoseFocus();
	}

	private void WipeMoves(int moveCount) {
		// The clamp keeps the loop from indexing past the front. Each pass removes the last
		// element from the list before destroying its GameObject.
		moveCount = Mathf.Min(moveCount, moveHistory.Count);

		for (int i = 0; i < moveCount; i++) {
			HistoryUIElement element = moveHistory[moveHistory.Count - 1];
			moveHistory.RemoveAt(moveHistory.Count - 1);
			element.Remove();
		}
	}

	private void UnHighlightMove(int index) {
		// Indices out of range, including -1, are ignored.
		if (index > -1 && index < moveHistory.Count) {
			moveHistory[index].UnHighlight();
		}
	}

	private void HighlightMove(int index) {
		if (index > -1 && index < moveHistory.Count) {
			moveHistory[index].Highlight();
		}
	}

	private void SetButtonStates() {
		// Undo is enabled at any highlight of 0 or more; redo only when entries exist after the
		// highlight. For example, Count 4 and highlightIndex 2 enable both. While history changes
		// are disabled, both are off.
		if (highlightIndex < 0 || disableHistoryChanges) {
			undoButton.Disable();
		} else {
			undoButton.Enable();
		}

		if (highlightIndex >= moveHistory.Count - 1 || disableHistoryChanges) {
			redoButton.Disable();
		} else {
			redoButton.Enable();
		}
	}

	private void ScrollHistoryToBottom() {
		// The first forced update lets the ScrollRect see the size of newly added content before
		// scrolling; a vertical normalized position of 0 is the bottom.
		Canvas.ForceUpdateCanvases();
		historyRect.verticalNormalizedPosition = 0;
		Canvas.ForceUpdateCanvases();
	}

	private void DisableHistoryChanges() {
		disableHistoryChanges = true;
		SetButtonStates();
	}

	private void EnableHistoryChanges() {
		disableHistoryChanges = false;
		SetButtonStates();
	}

	/// <summary>
	/// History is locked first. The host flag decides which label gets the local name: the host is
	/// player 1, the guest player 2.
	/// </summary>
	private void MultiplayerGameStarted(bool host) {
		DisableHistoryChanges();
		isHost = host;
		inMultiplayerGame = true;
		SetPlayerNames();
	}

	private void MultiplayerGameEnded() {
		EnableHistoryChanges();
		inMultiplayerGame = false;
		// Resets the opponent name, so a later game shows the default name until UpdateOpponent
		// supplies one.
		opponentPlayerName = onlinePlayerDefaultName;
		SetPlayerNames();
	}

	private void UpdateLocalUser(Oculus.Platform.Models.User user) {
		localPlayerName = user.OculusID;
	}

	private void UpdateOpponent(Oculus.Platform.Models.User user) {
		// A null user falls back to the default online name, and the labels are refreshed at once.
		opponentPlayerName = (user == null ? onlinePlayerDefaultName : user.OculusID);
		SetPlayerNames();
	}

	/// <summary>
	/// Wraps one instantiated entry. Its Image colour shows the highlight (black when current,
	/// white otherwise), and it keeps both the formatted and the raw move text.
	/// </summary>
	private class HistoryUIElement {
		private GameObject element;
		private Image image;
		private string moveText;
		private string moveTextRaw;

		public HistoryUIElement(GameObject newObject, string move, string moveRaw) {
			element = newObject;
			image = element.GetComponent<Image>();
			moveText = move;
			moveTextRaw = moveRaw;
		}

		public void Highlight() {
			image.color = Color.black;
		}

		public void UnHighlight() {
			image.color = Color.white;
		}

		public string GetMoveText() {
			return moveText;
		}

		public string GetMoveTextRaw() {
			return moveTextRaw;
		}

		/// <summary>
		/// Destroys the GameObject and drops the references; Highlight or UnHighlight called
		/// afterwards would touch a null image.
		/// </summary>
		public void Remove() {
			Destroy(element);
			element = null;
			image = null;
		}
	}
}
