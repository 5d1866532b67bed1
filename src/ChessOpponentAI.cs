/*
 * Fulfils IChessOpponent with methods that do nothing: initialization, reset, difficulty and
 * incoming moves are all ignored, and GetMove always returns false with an empty move.
 */
using UnityEngine;

public class ChessOpponentAI : IChessOpponent
{
    //------------------------------------------------------------
    // Initialize and Reset

    public void Initialize()
    {

    }
    
    public void Reset()
    {

    }

    //------------------------------------------------------------
    // SetDifficulty

    public void SetDifficulty(int difficulty)
    {
     
    }

    //------------------------------------------------------------
    // Move

    public void Move(string move)
    {
    }
    
    public bool GetMove(out string move)
    {  
        move = "";
        
        return false;
    }
}
