using System.Collections.Generic;

/// <summary>
/// Chess names shared by the UI and the visualization. Squares here count from a1 = 0, b1 = 1 to
/// h8 = 63; cgBoard numbers its squares with the ranks the other way round (see SwapRanks).
/// </summary>
public static class ChessConstants
{
    /// <summary>
    /// Values match the piece codes of cgBoard.squares (1 pawn ... 6 king).
    /// </summary>
    public enum PieceType
    {
        NoType,
        Pawn,
        Rook,
        Knight,
        Bishop,
        Queen,
        King
    }

    public enum PieceColor
    {
        NoColor,
        White,
        Black
    }

    /// <summary>
    /// The 32 pieces, file by file from a to h: the rank 1, 2, 7 and 8 piece of each file.
    /// </summary>
    public enum Piece
    {
        WhiteRook1, WhitePawn1, BlackPawn1, BlackRook1,
        WhiteKnight1, WhitePawn2, BlackPawn2, BlackKnight1,
        WhiteBishop1, WhitePawn3, BlackPawn3, BlackBishop1,
        WhiteQueen, WhitePawn4, BlackPawn4, BlackQueen,
        WhiteKing, WhitePawn5, BlackPawn5, BlackKing,
        WhiteBishop2, WhitePawn6, BlackPawn6, BlackBishop2,
        WhiteKnight2, WhitePawn7, BlackPawn7, BlackKnight2,
        WhiteRook2, WhitePawn8, BlackPawn8, BlackRook2
    }

    public enum ChessSquare
    {
        A1, B1, C1, D1, E1, F1, G1, H1,
        A2, B2, C2, D2, E2, F2, G2, H2,
        A3, B3, C3, D3, E3, F3, G3, H3,
        A4, B4, C4, D4, E4, F4, G4, H4,
        A5, B5, C5, D5, E5, F5, G5, H5,
        A6, B6, C6, D6, E6, F6, G6, H6,
        A7, B7, C7, D7, E7, F7, G7, H7,
        A8, B8, C8, D8, E8, F8, G8, H8
    }

    public static class Chess
    {
        /// <summary>
        /// "a1", "b1" ... "h8", indexed by square.
        /// </summary>
        public static string[] SquareStrings = BuildSquareStrings();

        public static Dictionary<string, int> SquareIndexDictionary = BuildSquareIndexDictionary();

        public static Dictionary<Piece, ChessSquare> PieceStartingSquareDictionary = BuildPieceStartingSquareDictionary();

        private static string[] BuildSquareStrings()
        {
            string[] squareStrings = new string[64];
            for (int i = 0; i < 64; i++)
            {
                squareStrings[i] = "" + (char)('a' + i % 8) + (char)('1' + i / 8);
            }
            return squareStrings;
        }

        private static Dictionary<string, int> BuildSquareIndexDictionary()
        {
            Dictionary<string, int> squareIndices = new Dictionary<string, int>();
            for (int i = 0; i < 64; i++)
            {
                squareIndices[SquareStrings[i]] = i;
            }
            return squareIndices;
        }

        private static Dictionary<Piece, ChessSquare> BuildPieceStartingSquareDictionary()
        {
            // Piece i stands on file i / 4, on rank 1, 2, 7 or 8 by i % 4.
            int[] rankOffsets = { 0, 8, 48, 56 };
            Dictionary<Piece, ChessSquare> startingSquares = new Dictionary<Piece, ChessSquare>();
            for (int i = 0; i < 32; i++)
            {
                startingSquares[(Piece)i] = (ChessSquare)(i / 4 + rankOffsets[i % 4]);
            }
            return startingSquares;
        }
    }
}
