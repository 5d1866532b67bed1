/// <summary>
/// Whoever plays the other side of the board: moves are exchanged as coordinate strings such as
/// "e2e4", and GetMove is polled until the opponent's reply is ready.
/// </summary>
public interface IChessOpponent
{
    void Reset();

    void SetDifficulty(int difficulty);

    void Move(string move);

    bool GetMove(out string move);
}
