using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Built-in chess engine: alpha-beta negamax over a cgBoard, scoring material plus
/// cgBoard.PositionalValue. Depths count plies (half-moves):
/// - SearchDepthWeak: plies searched after the first one while much material is left (opening
///   and middle game); 0 still looks one ply ahead.
/// - SearchDepthEndGame: the same once little material is left (see IsEndGame).
/// - SearchDepthStrong: plies of captures and promotions followed after that, so exchanges are
///   played out before a position is scored; 0 scores where the full search stops.
/// A side left in check where the search stops is always tested for mate.
/// The search runs on the caller's board at once (each move is reverted, so the board is left as
/// it was) and the callback is called before MakeMove returns.
/// </summary>
public class cgEngine : MonoBehaviour
{
    private const int MateScore = 100000;
    private const int Infinity = MateScore + 1;
    private static readonly int[] pieceValues = { 0, 100, 500, 320, 330, 900, 0 };

    private bool endGame;

    public byte SearchDepthWeak { get; set; }
    public byte SearchDepthStrong { get; set; }
    public byte SearchDepthEndGame { get; set; }

    /// <summary>
    /// Finds the best legal move for one side and passes it to the callback, or null when that
    /// side has no legal move.
    /// </summary>
    public void MakeMove(cgBoard board, bool asWhite, Action<cgSimpleMove> completeCallback)
    {
        endGame = IsEndGame(board);
        int depth = 1 + (endGame ? SearchDepthEndGame : SearchDepthWeak);

        cgSimpleMove best = null;
        int bestScore = -Infinity;
        foreach (cgSimpleMove move in OrderedMoves(board, asWhite, false))
        {
            if (!TryMove(board, move, asWhite)) continue;
            int score = -Search(board, !asWhite, depth - 1, -Infinity, -bestScore, 1);
            board.revert();
            if (best == null || score > bestScore)
            {
                best = move;
                bestScore = score;
            }
        }

        if (completeCallback != null)
        {
            completeCallback(best);
        }
    }

    private int Search(cgBoard board, bool white, int depth, int alpha, int beta, int ply)
    {
        if (depth <= 0)
        {
            return SearchCaptures(board, white, SearchDepthStrong, alpha, beta, ply);
        }

        bool anyLegal = false;
        foreach (cgSimpleMove move in OrderedMoves(board, white, false))
        {
            if (!TryMove(board, move, white)) continue;
            anyLegal = true;
            int score = -Search(board, !white, depth - 1, -beta, -alpha, ply + 1);
            board.revert();
            if (score >= beta) return score;
            if (score > alpha) alpha = score;
        }

        if (!anyLegal)
        {
            // Mate (sooner is better for the winner) or stalemate.
            return board.isChecked(white) ? -MateScore + ply : 0;
        }
        return alpha;
    }

    /// <summary>
    /// Scores the position, following captures and promotions for `depth` more plies; the side to
    /// move may also stop capturing and keep the static score.
    /// </summary>
    private int SearchCaptures(cgBoard board, bool white, int depth, int alpha, int beta, int ply)
    {
        if (board.isChecked(white) && !HasLegalMove(board, white))
        {
            return -MateScore + ply;
        }

        int score = Evaluate(board, white);
        if (depth == 0 || score >= beta) return score;
        if (score > alpha) alpha = score;

        foreach (cgSimpleMove move in OrderedMoves(board, white, true))
        {
            if (!TryMove(board, move, white)) continue;
            score = -SearchCaptures(board, !white, depth - 1, -beta, -alpha, ply + 1);
            board.revert();
            if (score >= beta) return score;
            if (score > alpha) alpha = score;
        }
        return alpha;
    }

    /// <summary>
    /// Applies the move when it is legal for that side; the caller reverts it.
    /// </summary>
    private static bool TryMove(cgBoard board, cgSimpleMove move, bool white)
    {
        if (move is cgCastlingMove && !board.verifyLegality(move)) return false;

        board.move(move);
        if (board.isChecked(white))
        {
            board.revert();
            return false;
        }
        return true;
    }

    private static bool HasLegalMove(cgBoard board, bool white)
    {
        foreach (cgSimpleMove move in board.findLegalMoves(white))
        {
            if (TryMove(board, move, white))
            {
                board.revert();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Captures (most valuable victim, then least valuable attacker) and promotions first, then the
    /// rest by positional gain; `noisyOnly` keeps just the captures and promotions.
    /// </summary>
    private static List<cgSimpleMove> OrderedMoves(cgBoard board, bool white, bool noisyOnly)
    {
        List<cgSimpleMove> found = board.findLegalMoves(white);
        List<cgSimpleMove> ordered = new List<cgSimpleMove>(found.Count);
        List<int> keys = new List<int>(found.Count);

        foreach (cgSimpleMove move in found)
        {
            int mover = Math.Abs(board.squares[move.from]);
            int victim = move is cgEnPassantMove ? 1 : Math.Abs(board.squares[move.to]);
            int key = move.positionalVal;
            if (victim > 0) key += 10000 + pieceValues[victim] * 8 - mover;
            if (mover == 1 && (move.to < 8 || move.to > 55)) key += 10000 + pieceValues[5];
            if (noisyOnly && key < 5000) continue;

            int index = keys.Count;
            while (index > 0 && keys[index - 1] < key) index--;
            keys.Insert(index, key);
            ordered.Insert(index, move);
        }
        return ordered;
    }

    /// <summary>
    /// Material and position from the given side's view.
    /// </summary>
    private int Evaluate(cgBoard board, bool white)
    {
        int score = 0;
        for (int square = 0; square < 64; square++)
        {
            int piece = board.squares[square];
            if (piece == 0) continue;
            int type = Math.Abs(piece);
            int value = pieceValues[type] + cgBoard.PositionalValue(type, square, piece > 0, endGame);
            score += piece > 0 ? value : -value;
        }
        return white ? score : -score;
    }

    /// <summary>
    /// End game: pieces other than kings and pawns worth at most a rook and a minor piece a side,
    /// counted over the whole board.
    /// </summary>
    private static bool IsEndGame(cgBoard board)
    {
        int material = 0;
        foreach (sbyte piece in board.squares)
        {
            int type = Math.Abs(piece);
            if (type > 1) material += pieceValues[type];
        }
        return material <= 1700;
    }
}
