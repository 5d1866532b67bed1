/*
 * Keeps the 3D chess pieces in step with the game's moves. AttachChessSet builds a board and all
 * 32 pieces. After that, MovePiece, Capture, Promote and their take-back methods move the piece
 * objects and update the square-to-piece table. That table is the state every method reads, so
 * moves must be reported here in game order. Captures and promotions are kept as lists that
 * TakeBackCapture and TakeBackPromotion unwind newest first. Initialize must run before
 * AttachChessSet, and AttachChessSet must run before Reset or any move call, because they use the
 * transform, board and pieces it sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChessVisualization : MonoBehaviour {
    /// <summary>
    /// Indexed by the ChessConstants.Piece value cast to int, from 0 to 31. These are the pieces of
    /// the set; queens made by promotion are not kept here.
    /// </summary>
    ChessPiece[] chessPieces = new ChessPiece[32];
    /// <summary>
    /// Indexed by board square 0 to 63, with null for an empty square. Every move, capture and
    /// promotion rewrites the entries it touches.
    /// </summary>
    ChessPiece[] chessPieceOnSquare = new ChessPiece[64];
    Dictionary<ChessConstants.Piece, GameObject> chessPiecePrefabDictionary;

    /// <summary>
    /// Pawns in the order they were promoted; TakeBackPromotion pops the last one.
    /// </summary>
    List<ChessPiece> promotedPawns = new List<ChessPiece>(16);
    /// <summary>
    /// Runs parallel to promotedPawns, so entry n holds the queen made for the (n+1)th promotion.
    /// It can be longer than promotedPawns because taken-back queens are kept for reuse.
    /// </summary>
    List<ChessPiece> piecesPawnsPromotedTo = new List<ChessPiece>(16);
    /// <summary>
    /// Stack of captured pieces, newest last, which TakeBackCapture pops.
    /// </summary>
    List<ChessPiece> capturedChessPieces = new List<ChessPiece>(30);
    /// <summary>
    /// Five rows of three slots beside the board, filled in order by the counters below.
    /// </summary>
    Vector3[] playersCapturedPiecePositions = new Vector3[15];
    Vector3[] opponentsCapturedPiecePositions = new Vector3[15];

    Transform thisTransform;
    Chessboard chessboard;
    VRGazeTarget chessboardGazeTarget;
    ChessPieceSet chessPieceSet;

    /// <summary>
    /// Number of the player's captured pieces, which is also the next free slot in
    /// playersCapturedPiecePositions.
    /// </summary>
    int playersPiecesCaptured;
    int opponentsPiecesCaptured;
    ChessConstants.PieceColor playersColor;

    float squareSize;

    /**
     * Read-Only Properties
     */
    public Chessboard Chessboard {
        get { return chessboard; }
    }
    public VRGazeTarget ChessboardGazeTarget {
        get { return chessboardGazeTarget; }
    }

    /**
     * Public Methods
     */
    public void Initialize() {
        thisTransform = this.transform;
    }

    /// <summary>
    /// Puts the 32 original pieces back on their starting squares, including any that were captured
    /// or promoted. It also destroys the queens made by promotion and clears every capture and
    /// promotion record.
    /// </summary>
    public void Reset() {
        for (int i = 0; i < 64; i++) {
            chessPieceOnSquare[i] = null;
        }
        for (int i = 0; i < 32; i++) {
            // SetPosition moves each piece directly, and the table entry is rewritten after the
            // loop above has cleared it.
            PlacePieceOnSquare(chessPieces[i], ChessConstants.Chess.PieceStartingSquareDictionary[(ChessConstants.Piece)i]);
        }

        playersPiecesCaptured = 0;
        opponentsPiecesCaptured = 0;
        capturedChessPieces.Clear();

        promotedPawns.Clear();
        foreach (ChessPiece chessPiece in piecesPawnsPromotedTo) {
            if (chessPiece != null) {
                Destroy(chessPiece.gameObject);
            }
        }
        piecesPawnsPromotedTo.Clear();

        DisableSelection();
    }

    /// <summary>
    /// Replaces any existing board, set and pieces with new ones from the given prefabs. It then
    /// computes the capture slots and places all 32 pieces on their starting squares. The board's
    /// position is taken as given, and its scale is set to one.
    /// </summary>
    public void AttachChessSet(GameObject chessboardPrefab, GameObject chessSetPrefab, Vector3 chessboardLocatorPosition) {
        if (chessboard != null) {
            Destroy(chessboard.gameObject);
        }
        if (chessPieceSet != null) {
            Destroy(chessPieceSet.gameObject);
        }
        for (int i = 0; i < 32; i++) {
            if (chessPieces[i] != null && chessPieces[i].gameObject != null) {
                Destroy(chessPieces[i].gameObject);
            }
        }
        for (int i = 0; i < 64; i++) {
            chessPieceOnSquare[i] = null;
        }

        GameObject chessboardGameObject = Instantiate(chessboardPrefab);
        Transform boardTransform = chessboardGameObject.transform;
        boardTransform.parent = thisTransform;
        boardTransform.position = chessboardLocatorPosition;
        boardTransform.localScale = Vector3.one;

        chessboard = chessboardGameObject.GetComponent<Chessboard>();
        chessboardGazeTarget = chessboardGameObject.GetComponent<VRGazeTarget>();
        // The board must be initialized here, before SquareSize, the frame edges or
        // SquareToPosition are read below.
        chessboard.Initialize();

        squareSize = chessboard.SquareSize;
        float x = chessboard.FrameRightEdge + squareSize;
        float y = chessboardLocatorPosition.y;
        float z = chessboard.FrameFrontEdge + squareSize;

        // Slot index is h * 3 + v. For example, slot 4 (h = 1, v = 1) lies one square further in x
        // and in z than slot 0.
        for (int h = 0; h < 5; h++) {
            for (int v = 0; v < 3; v++) {
                opponentsCapturedPiecePositions[h * 3 + v] = new Vector3(x + v * squareSize, y, z + h * squareSize);
            }
        }

        // The player's slots start one square beyond the other frame locator and grow in the
        // negative x and z directions.
        x = chessboard.FrameLeftEdge - squareSize;
        z = chessboard.FrameRearEdge - squareSize;

        for (int h = 0; h < 5; h++) {
            for (int v = 0; v < 3; v++) {
                playersCapturedPiecePositions[h * 3 + v] = new Vector3(x - v * squareSize, y, z - h * squareSize);
            }
        }

        GameObject chessPieceSetGameObject = Instantiate(chessSetPrefab);
        chessPieceSet = chessPieceSetGameObject.GetComponent<ChessPieceSet>();

        // Each Piece key picks a prefab from the new set. The loop below casts 0 to 31 to Piece,
        // so every value in that range needs a key here or the lookup throws.
        chessPiecePrefabDictionary = new Dictionary<ChessConstants.Piece, GameObject> {
            {ChessConstants.Piece.WhiteRook1, chessPieceSet.WhiteRookPrefab},
            {ChessConstants.Piece.WhitePawn1, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn1, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackRook1, chessPieceSet.BlackRookPrefab},
            {ChessConstants.Piece.WhiteKnight1, chessPieceSet.WhiteKnightPrefab},
            {ChessConstants.Piece.WhitePawn2, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn2, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackKnight1, chessPieceSet.BlackKnightPrefab},
            {ChessConstants.Piece.WhiteBishop1, chessPieceSet.WhiteBishopPrefab},
            {ChessConstants.Piece.WhitePawn3, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn3, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackBishop1, chessPieceSet.BlackBishopPrefab},
            {ChessConstants.Piece.WhiteQueen, chessPieceSet.WhiteQueenPrefab},
            {ChessConstants.Piece.WhitePawn4, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn4, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackQueen, chessPieceSet.BlackQueenPrefab},
            {ChessConstants.Piece.WhiteKing, chessPieceSet.WhiteKingPrefab},
            {ChessConstants.Piece.WhitePawn5, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn5, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackKing, chessPieceSet.BlackKingPrefab},
            {ChessConstants.Piece.WhiteBishop2, chessPieceSet.WhiteBishopPrefab},
            {ChessConstants.Piece.WhitePawn6, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn6, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackBishop2, chessPieceSet.BlackBishopPrefab},
            {ChessConstants.Piece.WhiteKnight2, chessPieceSet.WhiteKnightPrefab},
            {ChessConstants.Piece.WhitePawn7, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn7, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackKnight2, chessPieceSet.BlackKnightPrefab},
            {ChessConstants.Piece.WhiteRook2, chessPieceSet.WhiteRookPrefab},
            {ChessConstants.Piece.WhitePawn8, chessPieceSet.WhitePawnPrefab},
            {ChessConstants.Piece.BlackPawn8, chessPieceSet.BlackPawnPrefab},
            {ChessConstants.Piece.BlackRook2, chessPieceSet.BlackRookPrefab}
        };

        for (int i = 0; i < 32; i++) {
            chessPieces[i] = InstantiateChessPiece(chessPiecePrefabDictionary[(ChessConstants.Piece)i],
                        ChessConstants.Chess.PieceStartingSquareDictionary[(ChessConstants.Piece)i]);
        }

        DisableSelection();
    }
    /// <summary>
    /// Creates a piece under this object at the centre of the given square and records it in the
    /// square table. The board must already be initialized.
    /// </summary>
    ChessPiece InstantiateChessPiece(GameObject chessPiecePrefab, ChessConstants.ChessSquare chessSquare) {
        GameObject chessPieceGameObject = Instantiate(chessPiecePrefab);
        // Gives the copy the prefab's name instead of the one Instantiate makes, which ends in
        // "(Clone)".
        chessPieceGameObject.name = chessPiecePrefab.name;
        chessPieceGameObject.transform.parent = thisTransform;
        chessPieceGameObject.transform.position = chessboard.SquareToPosition((int)chessSquare);
        chessPieceGameObject.transform.localScale = Vector3.one;

        ChessPiece chessPiece = chessPieceGameObject.GetComponent<ChessPiece>();
        // The square is recorded even when the prefab has no ChessPiece component, so the entry
        // can be null.
        chessPieceOnSquare[(int)chessSquare] = chessPiece;
        if (chessPiece != null) {
            chessPiece.Initialize();
        }
        
        return chessPiece;
    }

    public void SetPlayersColor(ChessConstants.PieceColor color) {
        playersColor = color;
    }

    public void DisableSelection() {
        chessboard.SetSelectable(false);
    }
    public void SetBoardSelection(bool flag) {
        chessboard.SetSelectable(flag);
    }

    /// <summary>
    /// Moves the piece on fromSquare to toSquare. If toSquare is occupied, the piece there goes to
    /// a capture slot first and the moving piece plays its capture move. Either way the table is
    /// updated afterward.
    /// </summary>
    public void MovePiece(int fromSquare, int toSquare) {
        if (chessPieceOnSquare[toSquare] != null) {
            // This must come before the table is rewritten below, because Capture looks up the
            // piece still listed on toSquare.
            Capture(toSquare);
            chessPieceOnSquare[fromSquare].Capture(chessboard.SquareToPosition(toSquare));
        }
        else {
            chessPieceOnSquare[fromSquare].Move(chessboard.SquareToPosition(toSquare));
        }
        chessPieceOnSquare[toSquare] = chessPieceOnSquare[fromSquare];
        chessPieceOnSquare[fromSquare] = null;
    }

    public void PickUpPiece(int square) {
        chessPieceOnSquare[square].PickUp();
    }

    public void PutBackPiece(int square) {
        chessPieceOnSquare[square].PutBack();
    }

    /// <summary>
    /// Sets the piece's position directly without calling Move, and records it on the square.
    /// </summary>
    void PlacePieceOnSquare(ChessPiece chessPiece, ChessConstants.ChessSquare chessSquare) {
        chessPiece.SetPosition(chessboard.SquareToPosition((int)chessSquare));
        chessPieceOnSquare[(int)chessSquare] = chessPiece;
    }

    public void Capture(int square) {
        if (chessPieceOnSquare[square] != null) {
            MoveToCapturePosition(chessPieceOnSquare[square]);
        }
    }

    /// <summary>
    /// Moves a captured piece to the next free slot on its own colour's side and pushes it on the
    /// capture stack. The colour is compared with playersColor, so SetPlayersColor must be called
    /// first to pick the side.
    /// </summary>
    void MoveToCapturePosition(ChessPiece chessPiece) {
        if (chessPiece == null) {
            return;
        }

        if (chessPiece.Color == playersColor) {
            chessPiece.Captured(playersCapturedPiecePositions[playersPiecesCaptured]);
            playersPiecesCaptured++;
        }
        else {
            chessPiece.Captured(opponentsCapturedPiecePositions[opponentsPiecesCaptured]);
            opponentsPiecesCaptured++;
        }

        capturedChessPieces.Add(chessPiece);
    }

    /// <summary>
    /// Takes the newest captured piece, moves it to the given square and frees its slot. It does
    /// nothing when nothing has been captured. The caller passes the square the piece came from,
    /// because only the piece order is stored.
    /// </summary>
    public void TakeBackCapture(int square) {
        if (capturedChessPieces.Count == 0) {
            return;
        }

        // Takes the last element, so captures must be taken back in the reverse order of the
        // captures.
        ChessPiece chessPiece = capturedChessPieces[capturedChessPieces.Count - 1];
        chessPiece.Move(chessboard.SquareToPosition(square));
        chessPieceOnSquare[square] = chessPiece;

        // Decrementing the counter lets the next capture of that colour reuse the slot just freed.
        if (chessPiece.Color == playersColor) {
            playersPiecesCaptured--;
        }
        else {
            opponentsPiecesCaptured--;
        }

        capturedChessPieces.RemoveAt(capturedChessPieces.Count - 1);
    }

    /// <summary>
    /// Promotes the pawn on the square by moving it one unit down and showing a queen of its colour
    /// there. It does nothing if the square is empty.
    /// </summary>
    public void Promote(int square) {
        ChessPiece chessPiece = chessPieceOnSquare[square];
        if (chessPiece == null) {
            return;
        }
        chessPiece.transform.position += Vector3.down;
        promotedPawns.Add(chessPiece);

        // If a piece of this pawn's colour was already made for this promotion number by an earlier
        // promotion that was taken back, it is reused instead of instantiating another.
        if (promotedPawns.Count <= piecesPawnsPromotedTo.Count && piecesPawnsPromotedTo[promotedPawns.Count - 1].Color == chessPiece.Color) {
            ChessPiece newChessPiece = piecesPawnsPromotedTo[promotedPawns.Count - 1];
            newChessPiece.Move(chessboard.SquareToPosition(square));
            chessPieceOnSquare[square] = newChessPiece;
            return;
        }

        // A promotion always produces a queen.
        ChessPiece chessPieceQueen;
        if (chessPiece.Color == ChessConstants.PieceColor.White) {
            chessPieceQueen = InstantiateChessPiece(chessPiecePrefabDictionary[ChessConstants.Piece.WhiteQueen], (ChessConstants.ChessSquare)square);
        }
        else {
            chessPieceQueen = InstantiateChessPiece(chessPiecePrefabDictionary[ChessConstants.Piece.BlackQueen], (ChessConstants.ChessSquare)square);
        }
        
        chessPieceQueen.SetSelectable(false);
        // A kept piece of the other colour belongs to the taken-back promotion; the new one takes
        // its place.
        if (promotedPawns.Count <= piecesPawnsPromotedTo.Count) {
            Destroy(piecesPawnsPromotedTo[promotedPawns.Count - 1].gameObject);
            piecesPawnsPromotedTo.RemoveAt(promotedPawns.Count - 1);
        }
        // The queen is placed at the index that matches this promotion's position in
        // promotedPawns, keeping the two lists parallel.
        piecesPawnsPromotedTo.Insert(promotedPawns.Count - 1, chessPieceQueen);
    }
    /// <summary>
    /// Reverses the newest promotion. The queen drops one unit and stays in piecesPawnsPromotedTo
    /// for reuse, and the pawn moves back to the given square and takes the square's table entry.
    /// </summary>
    public void TakeBackPromotion(int square) {
        if (promotedPawns.Count == 0) {
            return;
        }

        piecesPawnsPromotedTo[promotedPawns.Count - 1].transform.position += Vector3.down;
        ChessPiece chessPiece = promotedPawns[promotedPawns.Count - 1];
        chessPiece.Move(chessboard.SquareToPosition(square));
        chessPieceOnSquare[square] = chessPiece;

        promotedPawns.RemoveAt(promotedPawns.Count - 1);
    }
    
    /// <summary>
    /// Returns NoType for an empty square; GetChessPieceColor returns NoColor in the same case.
    /// </summary>
    public ChessConstants.PieceType GetChessPieceType(int square) {
        if (chessPieceOnSquare[square] == null) {
            return ChessConstants.PieceType.NoType;
        }
        return chessPieceOnSquare[square].Type;
    }
    public ChessConstants.PieceColor GetChessPieceColor(int square) {
        if (chessPieceOnSquare[square] == null) {
            return ChessConstants.PieceColor.NoColor;
        }
        return chessPieceOnSquare[square].Color;
    }
}
