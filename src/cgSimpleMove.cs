/// <summary>
/// One move on a cgBoard, in board numbering (0 = a8 ... 63 = h1). cgBoard.move fills in what the
/// move did, so revert can undo it and the UI can show it.
/// </summary>
public class cgSimpleMove
{
    public byte from;
    public byte to;

    /// <summary>
    /// Positional gain of the move, used to order the search.
    /// </summary>
    public sbyte positionalVal;

    /// <summary>
    /// Type of the piece taken by the move, NoType when nothing was taken.
    /// </summary>
    public ChessConstants.PieceType capturedType = ChessConstants.PieceType.NoType;

    /// <summary>
    /// Piece the user chose for a promotion; the board always promotes to a queen.
    /// </summary>
    public ChessConstants.PieceType promotionPieceType = ChessConstants.PieceType.NoType;

    /// <summary>
    /// True when the move took a pawn to the last rank and made it a queen.
    /// </summary>
    public bool queened;

    public cgSimpleMove(byte fromp, byte top, sbyte posVal)
    {
        from = fromp;
        to = top;
        positionalVal = posVal;
    }
}
