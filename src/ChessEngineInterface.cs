using UnityEngine;

/// <summary>
/// Contract for an external engine driven by text commands: initialize, wait for IsReady, send
/// Request, then poll GetMove.
/// </summary>
abstract class ChessEngineInterface : MonoBehaviour
{
    public abstract void Initialize();
    public abstract void Reset();
    public abstract bool IsReady();
    public abstract void Request();
    public abstract void Request(string AddMove);
    public abstract void Request(string AddMove, int time, int depth);
    public abstract void Request(int time, int depth);
    public abstract void TakeBackMoves(int takeBackHalfMoveCount);
    public abstract bool GetMove(out string NewMove);
    public abstract void SetOption(string optionName, int value);
    public abstract void Close();
}
