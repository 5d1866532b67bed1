using UnityEngine;

// ModalPawnPromotionMenu: Provide visual interface for selecting which piece to promote a pawn to
public class ModalWindowPawnPromotion : ModalWindow {

    public GameObject queenButtonObject;
    public GameObject rookButtonObject;

    public GameObject knightObject;
    public GameObject bishopObject;

    [SpaceAttribute(10)]

    public ChessUI chessUI;

    /// <summary>
    /// chessUI can be assigned in the Inspector. Otherwise the scene is searched for one, and a
    /// missing ChessUI is logged.
    /// </summary>
    public override void Initialize() {

        // Run parent class Initialize
        base.Initialize();

        // Find ChessUI object if it hasn't already been set
        if (chessUI == null) {
            this.chessUI = ChessUI.FindObjectOfType<ChessUI>();
        }
        if ( chessUI == null ) {
            Debug.LogError("PopupMenuPawnPromotion: ChessUI object not found.");
        }
    }

    // Call by UI to select queen as piece to use for pawn promotion
    public void OnQueenButtonPressed() {
        // These handlers only set the promotion piece. The window is not hidden here.
        chessUI.SetPawnPromotionPiece(ChessConstants.PieceType.Queen);
    }

    // Call by UI to select rook as piece to use for pawn promotion
    public void OnRookButtonPressed() {
        chessUI.SetPawnPromotionPiece(ChessConstants.PieceType.Rook);
    }

    // Call by UI to select knight as piece to use for pawn promotion
    public void OnKnightButtonPressed() {
        chessUI.SetPawnPromotionPiece(ChessConstants.PieceType.Knight);
    }

    // Call by UI to select bishop as piece to use for pawn promotion
    public void OnBishopButtonPressed() {
        chessUI.SetPawnPromotionPiece(ChessConstants.PieceType.Bishop);
    }
}
