using System;
using System.Collections.Generic;
using UnityEngine;

public class ChessSimulation : MonoBehaviour
{
    private cgBoard simulationBoard;
    private bool isChecked = false;
    private bool isGameOver = false;

    private List<cgSimpleMove> revertedMoves = new List<cgSimpleMove>();

    public event Action OnMove;

    public event Action OnCheck;

    public event Action OnWin;

    public event Action OnLoss;

    public event Action OnDraw;

    public event Action<int> OnTakeBackMoves;

    public cgBoard SimulationBoard
    {
        get { return simulationBoard; }
    }

    public bool IsChecked
    {
        get { return isChecked; }
    }

    public bool IsGameOver
    {
        get { return isGameOver; }
    }

    public void Initialize()
    {

    }

    public void Reset()
    {
        // A fresh board replaces the old one, and a new game has no taken-back moves to replay.
        simulationBoard = new cgBoard(null);
        revertedMoves.Clear();
        isChecked = false;
        isGameOver = false;
    }

    public bool IsSquareOccupiedByBlack(int square)
    {
        // Negative square values are black pieces and positive ones are white; the zero case falls
        // into neither.
        return (simulationBoard.squares[SwapRanks(square)] < 0);
    }

    public bool IsSquareOccupiedByWhite(int square)
    {
        return (simulationBoard.squares[SwapRanks(square)] > 0);
    }

    public void Move(cgSimpleMove validatedMove)
    {
        simulationBoard.move(validatedMove);
        if (OnMove != null)
        {
            OnMove();
        }
    }

    public cgSimpleMove PeekLastHalfMove()
    {
        if (simulationBoard.moves.Count == 0)
        {
            return null;
        }

        return simulationBoard.moves[simulationBoard.moves.Count - 1];
    }

    public cgSimpleMove GetLastHalfMove()
    {
        if (simulationBoard.moves.Count == 0)
        {
            return null;
        }

        // The reverted move is kept so GetNextHalfMove can replay it later.
        revertedMoves.Add(simulationBoard.moves[simulationBoard.moves.Count - 1]);
        simulationBoard.revert();

        return revertedMoves[revertedMoves.Count - 1];
    }

    public cgSimpleMove GetNextHalfMove()
    {
        if (revertedMoves.Count == 0)
        {
            return null;
        }

        simulationBoard.move(revertedMoves[revertedMoves.Count - 1]);
        revertedMoves.RemoveAt(revertedMoves.Count - 1);

        return simulationBoard.moves[simulationBoard.moves.Count - 1];
    }

    public void TakeBackMoves()
    {
        // A new line of play starts here, so redo history is dropped.
        revertedMoves.Clear();
    }

    public int SwapRanks(int squareIndex)
    {
        // Flips the upper three bits and keeps the low three: 0 becomes 56 and 63 becomes 7.
        int rank = squareIndex >> 3;
        int file = squareIndex & 7;
        int swappedRank = 7 - rank;
        return ((swappedRank << 3) | file);
    }

    public cgSimpleMove ValidateMove(int fromSquare, int toSquare, bool whiteMovesNext)
    {
        cgSimpleMove validatedMove = null;

        List<cgSimpleMove> candidates;
        candidates = simulationBoard.findLegalMoves(whiteMovesNext);
        foreach (cgSimpleMove move in candidates)
        {
            // Inputs use the flipped rank order, so they are converted before comparing them with
            // engine squares.
            if (move.from == SwapRanks(fromSquare) && move.to == SwapRanks(toSquare))
            {
                validatedMove = move;
            }
        }

        // findLegalMoves candidates still need verifyLegality before being accepted.
        if (validatedMove != null && simulationBoard.verifyLegality(validatedMove))
        {
            return validatedMove;
        }

        return null;
    }

    public bool CheckGameState(bool userMovesNext)
    {
        isChecked = simulationBoard.isChecked(simulationBoard.whiteTurnToMove);

        List<cgSimpleMove> candidates;
        candidates = simulationBoard.findLegalMoves(simulationBoard.whiteTurnToMove);
        // Runs backwards so RemoveAt does not shift candidates that have not been checked yet.
        for (int i = candidates.Count; i > 0; i--)
        {
            if (!simulationBoard.verifyLegality(candidates[i - 1]))
            {
                candidates.RemoveAt(i - 1);
            }
        }

        if (candidates.Count == 0 && isChecked)
        {
            if (userMovesNext)
            {
                if (OnLoss != null)
                {
                    OnLoss();
                }
            }
            else
            {
                if (OnWin != null)
                {
                    OnWin();
                }
            }

            isGameOver = true;

            return true;
        }
        else if (isChecked)
        {
            if (userMovesNext)
            {
                if (OnCheck != null)
                {
                    OnCheck();
                }
            }
        }
        else
        {
            // No legal moves while not in check is stalemate.
            if (candidates.Count == 0 && !isChecked)
            {
                if (OnDraw != null)
                {
                    OnDraw();
                }

                isGameOver = true;

                return true;
            }

            // Insufficient material: any piece with absolute value 1, 2 or 5, or a second piece of
            // value 3 or 4, means play continues; otherwise a draw is raised.
            int majorPieceCount = 0;

            for (int i = 0; i < simulationBoard.squares.Count; i++)
            {
                int piece = Mathf.Abs(simulationBoard.squares[i]);

                switch (piece)
                {
                    case 1:
                    case 2:
                    case 5:
                        return false;
                    case 3:
                    case 4:
                        {
                            if (++majorPieceCount > 1)
                            {
                                return false;
                            }
                        }
                        break;
                }
            }

            if (OnDraw != null)
            {
                OnDraw();
            }

            isGameOver = true;

            return true;
        }

        return false;
    }

    public void UserMove(string move)
    {
    }

    public void OpponentMove()
    {
    }
}
