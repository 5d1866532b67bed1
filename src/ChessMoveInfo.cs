/// <summary>
/// Keeps a board move with its display text and raw move string.
/// </summary>
public struct ChessMoveInfo
{
    public cgSimpleMove move;
    public string formattedMove;
    public string rawMove;

    public ChessMoveInfo(cgSimpleMove simpleMove, string formattedMoveString, string rawMoveString)
    {
        move = simpleMove;
        formattedMove = formattedMoveString;
        rawMove = rawMoveString;
    }
}
