/*
 * Tests the game's chess rules and engine directly on cgBoard and cgEngine. Boards are built from
 * FEN placements into the signed square list cgBoard takes: positive for white, negative for
 * black, the size giving the piece type, square 0 at a8. new cgBoard(null) serves as the starting
 * position. Moves are looked up in findLegalMoves, checked with verifyLegality, applied with move,
 * and are expected to be undone exactly by revert. Engine tests hand MakeMove a board and a
 * callback, and require exactly one answer and an unchanged board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The game's own chess rules (cgBoard) and engine (cgEngine), without the scene.
    /// </summary>
    public class ChessRulesTests
    {
        // Piece placement as in FEN ("r3k2r/8/..."), rank 8 first; white to move.
        static cgBoard Board(string placement)
        {
            // A digit adds that many zero squares. A letter becomes its index in "prnbqk" plus
            // one, negated for black, so 'R' is 2 and 'k' is -6. The placement must total 64
            // squares.
            List<sbyte> squares = new List<sbyte>();
            foreach (char c in placement.Replace("/", ""))
            {
                if (char.IsDigit(c)) squares.AddRange(new sbyte[c - '0']);
                else squares.Add((sbyte)(("prnbqk".IndexOf(char.ToLower(c)) + 1) * (char.IsUpper(c) ? 1 : -1)));
            }
            return new cgBoard(squares);
        }

        static int Sq(string s) => (8 - (s[1] - '0')) * 8 + (s[0] - 'a');

        static cgSimpleMove Find(cgBoard b, string from, string to) =>
            b.findLegalMoves(b.squares[Sq(from)] > 0).FirstOrDefault(m => m.from == Sq(from) && m.to == Sq(to));

        static List<cgSimpleMove> Legal(cgBoard b, bool white) => b.findLegalMoves(white).Where(b.verifyLegality).ToList();

        /// <summary>
        /// Each move is found from its side's pseudo-legal list and must also pass verifyLegality.
        /// The move string is the failure message. The same board is returned after it has been
        /// changed.
        /// </summary>
        static cgBoard Play(cgBoard b, params string[] moves)
        {
            foreach (string m in moves)
            {
                cgSimpleMove move = Find(b, m.Substring(0, 2), m.Substring(2, 2));
                Assert.True(move != null && b.verifyLegality(move), m);
                b.move(move);
            }
            return b;
        }

        /// <summary>
        /// The endgame depth takes the weak value, so tests set only two depths.
        /// </summary>
        static cgEngine Engine(int weak, int strong) =>
            new cgEngine { SearchDepthWeak = (byte)weak, SearchDepthStrong = (byte)strong, SearchDepthEndGame = (byte)weak };

        // Castling

        [Fact]
        public void CastlingIsLostOnceTheKingOrThatRookHasMoved()
        {
            cgBoard b = Board("r3k2r/8/8/8/8/8/8/R3K2R");
            Assert.IsType<cgCastlingMove>(Find(b, "e1", "g1"));
            // The h1 rook moving away and back loses white's kingside castling but keeps
            // queenside. Black's a8 rook doing the same loses black's queenside castling.
            Play(b, "h1h2", "a8a7", "h2h1", "a7a8");
            Assert.Null(Find(b, "e1", "g1"));
            Assert.NotNull(Find(b, "e1", "c1"));
            Assert.Null(Find(b, "e8", "c8"));
            // A king step out and back loses castling on both sides.
            Play(b, "e1f1", "e8f8", "f1e1", "f8e8");
            Assert.Null(Find(b, "e1", "c1"));
            Assert.Null(Find(b, "e8", "g8"));
        }

        [Fact]
        public void CastlingNeverOutOfOrThroughCheck()
        {
            // The rook on f8 attacks f1, so white may castle queenside but not kingside through
            // f1. With the rook on e8 the king is in check and neither castling passes.
            cgBoard b = Board("4kr2/8/8/8/8/8/8/R3K2R");
            Assert.False(b.verifyLegality(Find(b, "e1", "g1")));
            Assert.True(b.verifyLegality(Find(b, "e1", "c1")));
            b = Board("4r1k1/8/8/8/8/8/8/R3K2R");
            Assert.False(b.verifyLegality(Find(b, "e1", "g1")));
            Assert.False(b.verifyLegality(Find(b, "e1", "c1")));
        }

        [Fact]
        public void CastlingMovesTheRookAndRevertPutsItBack()
        {
            cgBoard b = Play(Board("r3k2r/8/8/8/8/8/8/R3K2R"), "e1c1");
            // Squares a1 to e1 after queenside castling: the king (6) on c1, the rook (2) on d1,
            // and a1 and e1 empty.
            Assert.Equal(new sbyte[] { 0, 0, 6, 2, 0 }, b.squares.GetRange(Sq("a1"), 5));
            b.revert();
            Assert.Equal(new sbyte[] { 2, 0, 0, 0, 6 }, b.squares.GetRange(Sq("a1"), 5));
        }

        // En passant

        [Fact]
        public void EnPassantOnlyRightAfterTheDoubleStep()
        {
            cgBoard b = Play(new cgBoard(null), "e2e4", "a7a6", "e4e5", "d7d5");
            cgSimpleMove enPassant = Find(b, "e5", "d6");
            Assert.IsType<cgEnPassantMove>(enPassant);
            b.move(enPassant);
            // The en passant capture empties d5, not the destination square. Revert puts black's
            // pawn (-1) back there and clears d6.
            Assert.Equal(0, b.squares[Sq("d5")]);
            Assert.Equal(ChessConstants.PieceType.Pawn, enPassant.capturedType);
            b.revert();
            Assert.Equal(-1, b.squares[Sq("d5")]);
            Assert.Equal(0, b.squares[Sq("d6")]);
            Play(b, "h2h3", "h7h6");
            // One move pair later the en passant capture no longer exists.
            Assert.Null(Find(b, "e5", "d6"));
        }

        // Promotion

        [Fact]
        public void PawnOnTheLastRankBecomesAQueenAndRevertRestoresIt()
        {
            cgBoard b = Board("1r2k3/P7/8/8/8/8/8/4K3");
            cgSimpleMove capture = Play(b, "a7b8").moves.Last();
            Assert.True(capture.queened);
            Assert.Equal(ChessConstants.PieceType.Rook, capture.capturedType);
            // The pawn became a queen (5) on b8. Revert restores the black rook (-2) there and the
            // white pawn (1) on a7.
            Assert.Equal(5, b.squares[Sq("b8")]);
            b.revert();
            Assert.Equal(-2, b.squares[Sq("b8")]);
            Assert.Equal(1, b.squares[Sq("a7")]);
            cgSimpleMove push = Play(b, "a7a8").moves.Last();
            Assert.True(push.queened);
            Assert.Equal(ChessConstants.PieceType.NoType, push.capturedType);
        }

        // Check, mate, stalemate

        [Fact]
        public void MateIsCheckWithoutLegalMoves()
        {
            cgBoard b = Play(new cgBoard(null), "f2f3", "e7e5", "g2g4");
            Assert.False(b.isChecked(true));
            Play(b, "d8h4");
            Assert.True(b.isChecked(true));
            // After mate no legal move remains and it is still white's turn.
            Assert.Empty(Legal(b, true));
            Assert.True(b.whiteTurnToMove);
        }

        [Fact]
        public void StalemateIsNoLegalMovesWithoutCheck()
        {
            cgBoard b = Board("k7/8/1Q6/8/8/8/8/7K");
            Assert.False(b.isChecked(false));
            // The black king has pseudo-legal moves, but verifyLegality rejects every one, which
            // with no check is stalemate.
            Assert.NotEmpty(b.findLegalMoves(false));
            Assert.Empty(Legal(b, false));
        }

        // Revert

        [Fact]
        public void RevertUndoesEveryMoveExactlyAndMovesCanBeReplayed()
        {
            cgBoard b = new cgBoard(null);
            // A fixed seed makes the random game repeat. Up to 60 plies are played, stopping early
            // when no legal move is left. before[i] holds the board before ply i.
            Random random = new Random(7);
            List<List<sbyte>> before = new List<List<sbyte>>();
            for (int i = 0; i < 60; i++)
            {
                List<cgSimpleMove> legal = Legal(b, b.whiteTurnToMove);
                if (legal.Count == 0) break;
                before.Add(new List<sbyte>(b.squares));
                b.move(legal[random.Next(legal.Count)]);
            }
            List<sbyte> end = new List<sbyte>(b.squares);
            // The move list is copied before reverting, so the same moves can be replayed
            // afterwards.
            List<cgSimpleMove> played = new List<cgSimpleMove>(b.moves);
            for (int i = before.Count - 1; i >= 0; i--)
            {
                b.revert();
                Assert.Equal(before[i], b.squares);
                // White is to move before every even ply, since ply 0 is white's.
                Assert.Equal(i % 2 == 0, b.whiteTurnToMove);
            }
            played.ForEach(b.move);
            Assert.Equal(end, b.squares);
        }

        // Engine

        static cgSimpleMove Answer(cgEngine engine, cgBoard b, bool white)
        {
            // The squares are copied first so the board can be checked unchanged after the search.
            List<sbyte> squares = new List<sbyte>(b.squares);
            int calls = 0;
            cgSimpleMove answer = null;
            engine.MakeMove(b, white, m => { calls++; answer = m; });
            Assert.Equal(1, calls);
            Assert.Equal(squares, b.squares);
            return answer;
        }

        [Fact]
        public void FindsMateInOne()
        {
            // Ra8 is mate on the back rank, since black's pawns block the king.
            cgSimpleMove answer = Answer(Engine(1, 1), Board("6k1/5ppp/8/8/8/8/5PPP/R5K1"), true);
            Assert.Equal((Sq("a1"), Sq("a8")), (answer.from, answer.to));
        }

        [Fact]
        public void NoMoveWhenThereIsNoLegalMove()
        {
            // In a stalemate position, the callback is still called exactly once, with null.
            Assert.Null(Answer(Engine(1, 1), Board("k7/8/1Q6/8/8/8/8/7K"), false));
        }

        [Fact]
        public void CaptureDepthSeesTheRecapture()
        {
            // The queen can take the pawn on d5, which the rook on d8 defends. With both depths 0
            // the engine takes it. With a strong depth of 1 it sees Rxd5 and declines.
            cgBoard b = Board("3rk3/8/8/3p4/8/8/8/3QK3");
            Assert.Equal(Sq("d5"), Answer(Engine(0, 0), b, true).to);
            Assert.NotEqual(Sq("d5"), Answer(Engine(0, 1), b, true).to);
        }
    }
}
