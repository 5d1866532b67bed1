using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// StockfishAI is a HoloLens chess opponent using Stockfish.
/// </summary>
public class StockfishAI : MonoBehaviour, IChessOpponent
{
    [Header("UCI Stockfish Settings")]
    [Range(0, 20)] public int skillLevel = 0;
    [Range(0, 100)] public int randomPercent = 100; //自コードで乱数を用いて最善手を指してくれない手を指してくれる実装によるランダム率。
    public int multiPV = 16; //候補手（＝思考結果出力）の数。候補手が多いほど思考結果の出力は遅くなる。
    public int searchDepth = 1; // 通常の先読み深さ
    public int searchTime = 1;
    private IEnumerator OpponentMoveUpdateCoroutine;

    UCIState currentUCIState;
    ChessEngineInterface uci;

    /// <summary>
    /// The difficulty tables below are indexed together by the clamped level 0 to 9 in
    /// SetDifficulty(float).
    /// </summary>
    int[] difficultySkillLevel = {
        0, // ルール上の最小値0。
        1,
        2,
        3,
        4,
        5,
        7,
        10,
        15,
        20
    };

    int[] difficultyRandomPercent = {
        100,
        80,
        60,
        40,
        20,
        0,
        0,
        0,
        0,
        0
    };

    int[] difficultyMultiPV = {
        16,
        16,
        16,
        16,
        8,
        8,
        4,
        4,
        1,
        1
    };

    int[] difficultySearchDepth = {
        1,
        1,
        1,
        1,
        2,
        2,
        3,
        4,
        5,
        6
    };

    int[] difficultySearchTime = {
        1,
        1,
        1,
        5,
        10,
        20,
        50,
        100,
        200,
        400
    };

    float opponentMoveUpdateWaitTime = 2.0f;

    /// <summary>
    /// Initializes the component.
    /// </summary>
    public void Initialize()
    {
        currentUCIState = new UCIState();
    }

    /// <summary>
    /// Resets the AI component to restart a new game.
    /// </summary>
    public void Reset()
    {
        if (uci != null)
        {
            uci.Reset();
        }
    }

    public void Activate()
    {
        if (uci == null)
        {
            uci = GetComponent<ChessEngineInterface>();

            // Options are pushed right after the process starts so its settings match the
            // inspector values.
            if (uci != null)
            {
                uci.Initialize();
                SendUCIStateChanges();
            }
        }
    }

    /// <summary>
    /// Starts a new game.
    /// </summary>
    public void StartGame()
    {
        if (uci == null)
        {
            // Unable to proceed without AI engine(stockfish) attached.
            return;
        }
        uci.Reset();
    }

    /// <summary>
    /// Sets the AI component's difficulty(intelligence) level. 
    /// </summary>
    /// <param name="difficulty">Zero based difficulty level.</param>
    public void SetDifficulty(int difficulty)
    {
    }

    /// <summary>
    /// Sends a move(a user's move, for example) to the AI component.
    /// </summary>
    /// <param name="move"></param>
    public void Move(string move)
    {
        if (uci != null)
        {
            SendUCIStateChanges();
            // The user's move is added to the engine's move list, and a search is started with the
            // current depth and time.
            uci.Request(move, searchTime, searchDepth); // ユーザの手を指し、更に、AIへの指し手を求める
        }
    }

    /// <summary>
    /// Requests the AI component's opponent move.
    /// </summary>
    /// <param name="move"></param>
    /// <returns></returns>
    public bool GetMove(out string move)
    {
        move = string.Empty;
        return false;
    }

    private void SendUCIStateChanges()
    {
        if (uci == null)
        {
            return;
        }

        // Only changed values are sent, so repeated moves do not resend unchanged options.
        if (currentUCIState.multiPV != multiPV)
        {
            currentUCIState.multiPV = multiPV;
            uci.SetOption("multiPV", multiPV);
        }

        if (currentUCIState.skillLevel != skillLevel)
        {
            currentUCIState.skillLevel = skillLevel;
            uci.SetOption("Skill Level", skillLevel);
        }

        if (currentUCIState.randomPercent != randomPercent)
        {
            currentUCIState.randomPercent = randomPercent;
            uci.SetOption("Random Percent", randomPercent);
        }
    }

    public void SetDifficulty(float difficulty)
    {
        // Fractions are truncated before clamping: 3.9 gives level 3.
        int index = Mathf.Clamp((int)difficulty, 0, difficultySkillLevel.Length - 1);
        skillLevel = difficultySkillLevel[index];
        randomPercent = difficultyRandomPercent[index];
        multiPV = difficultyMultiPV[index];
        searchDepth = difficultySearchDepth[index];
        searchTime = difficultySearchTime[index];
    }

    private IEnumerator OpponentMoveUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (uci == null)
            {
                yield break;
            }

            string move;
            if (uci.GetMove(out move))
            {
                // After a move arrives, polling pauses longer before checking again.
                yield return new WaitForSeconds(opponentMoveUpdateWaitTime);
            }
        }
    }
}
