using UnityEngine;
using System;

/// <summary>
/// Opponent backed by the cgEngine component on the same game object; moves are exchanged as
/// coordinate strings such as "e2e4", with a trailing 'q' for a queen promotion.
/// </summary>
public class InternalAI : MonoBehaviour, IChessOpponent
{
    private ChessSimulation chessSimulation;
    private cgEngine AIEngine;
    private cgSimpleMove AIEngineMove;
    private Action<string> OnMove;

    /// <summary>
    /// Search depths handed to cgEngine for one difficulty level; each value is cast to byte when
    /// applied.
    /// </summary>
    private struct DifficultySetting
    {
        public int weakSearchDepth;
        public int strongSearchDepth;
        public int endGameSearchDepth;

        public DifficultySetting(int weakSearchDepthValue, int strongSearchDepthValue, int endGameSearchDepthValue)
        {
            weakSearchDepth = weakSearchDepthValue;
            strongSearchDepth = strongSearchDepthValue;
            endGameSearchDepth = endGameSearchDepthValue;
        }
    }

    // NOTE: Sample difficulty settings that seems to giv reasonable results
    private DifficultySetting[] difficultySetting = new DifficultySetting[]
    {
        new DifficultySetting(0, 0, 0),
        new DifficultySetting(0, 1, 0),
        new DifficultySetting(1, 1, 1),
        new DifficultySetting(1, 2, 1),
        new DifficultySetting(2, 2, 2),
        new DifficultySetting(2, 3, 2),
        new DifficultySetting(3, 3, 3),
        new DifficultySetting(3, 4, 3),
        new DifficultySetting(3, 4, 3),
        new DifficultySetting(3, 4, 3)
    };

    /// <summary>
    /// While true, the engine callback only stores the move and the caller must poll GetMove; when
    /// false, the callback converts the move and raises OnMove itself.
    /// </summary>
    private bool useLegacyAIMoveHandling = true;

    public void RegisterMoveCallback(Action<string> callback)
    {
        OnMove += callback;
    }

    public void RemoveMoveCallback(Action<string> callback)
    {
        OnMove -= callback;
    }

    /// <summary>
    /// Initializes the component.
    /// </summary>
    public void Initialize()
    {
        chessSimulation = FindObjectOfType<ChessSimulation>();

        if (chessSimulation == null)
        {
            // Unable to find chess simulation.
            return;
        }

        AIEngine = GetComponent<cgEngine>();

        if (AIEngine == null)
        {
            // Unable to find the engine class attached on this game object.
            return;
        }

        // Depths are applied only after both the simulation and the engine are found, so an early
        // return leaves the engine on whatever depths it already had.
        SetDifficulty(0);
    }

    /// <summary>
    /// Resets the AI component to restart a new game.
    /// </summary>
    public void Reset()
    {
        AIEngineMove = null;
    }

    /// <summary>
    /// Sets the AI component's difficulty(intelligence) level. 
    /// </summary>
    /// <param name="difficultyLevel">Zero based difficulty level. 0 is easiest, n - 1 is the hardest. For internal(free) AI, n = 10.</param>
    public void SetDifficulty(int difficultyLevel)
    {
        if (AIEngine == null)
        {
            // Unable to proceed without AI engine attached.
            return;
        }

        // Out-of-range levels are clamped instead of rejected: -3 becomes 0 and 15 becomes 9 with
        // the ten entries above.
        if (difficultyLevel < 1)
        {
            difficultyLevel = 0;
        }
        if (difficultyLevel >= difficultySetting.Length)
        {
            difficultyLevel = difficultySetting.Length - 1;
        }

        AIEngine.SearchDepthWeak = (byte)difficultySetting[difficultyLevel].weakSearchDepth;
        AIEngine.SearchDepthStrong = (byte)difficultySetting[difficultyLevel].strongSearchDepth;
        AIEngine.SearchDepthEndGame = (byte)difficultySetting[difficultyLevel].endGameSearchDepth;
    }

    /// <summary>
    /// Sends a move(a user's move, for example) to the AI component.
    /// </summary>
    /// <param name="move">move string is given.</param>
    public void Move(string move)
    {
        if (AIEngine == null)
        {
            // Unable to proceed without AI engine attached.
            return;
        }

        // The move string is not parsed here; the engine searches from the simulation board, so
        // the user's move must already be applied to that board before this call.
        AIEngine.MakeMove(chessSimulation.SimulationBoard, false, AIEngineCallback);
    }

    private void AIEngineCallback(cgSimpleMove move)
    {
        AIEngineMove = move;

        if (useLegacyAIMoveHandling)
        {
            return;
        }

        if (move != null)
        {
            string AIMoveString;
            // Engine squares use the opposite rank order from the square string table, so both
            // ends are flipped before lookup.
            int moveFrom = chessSimulation.SwapRanks(move.from);
            int moveTo = chessSimulation.SwapRanks(move.to);
            if (move.queened)
                AIMoveString = ChessConstants.Chess.SquareStrings[moveFrom] + ChessConstants.Chess.SquareStrings[moveTo] + 'q';
            else
                AIMoveString = ChessConstants.Chess.SquareStrings[moveFrom] + ChessConstants.Chess.SquareStrings[moveTo];

            if (OnMove != null)
            {
                OnMove(AIMoveString);
            }
        }
    }

    /// <summary>
    /// Requests the AI component's opponent move.
    /// </summary>
    /// <param name="move">Out parameter for move string.</param>
    /// <returns>move string is returned.</returns>
    public bool GetMove(out string move)
    {
        // A stored move is handed out only once; clearing it afterwards makes later polls return
        // false until the engine answers again.
        if (useLegacyAIMoveHandling && AIEngineMove != null)
        {
            int AImoveFrom = chessSimulation.SwapRanks(AIEngineMove.from);
            int AImoveTo = chessSimulation.SwapRanks(AIEngineMove.to);
            if (AIEngineMove.queened)
                move = ChessConstants.Chess.SquareStrings[AImoveFrom] + ChessConstants.Chess.SquareStrings[AImoveTo] + 'q';
            else
                move = ChessConstants.Chess.SquareStrings[AImoveFrom] + ChessConstants.Chess.SquareStrings[AImoveTo];

            AIEngineMove = null;

            return true;
        }

        move = string.Empty;
        return false;
    }
}
