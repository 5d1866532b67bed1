/*
 * Routes chess game events to on-screen dialogs, with each public handler showing or hiding one
 * window held in a public field. Initialize logs an error for each missing field but carries on,
 * and every later call skips a null window rather than failing. The matchmaking dialog is meant to
 * stay up from MatchmakingStarted to GameStarted. The check dialog is shown by HandleCheck and
 * hidden by HandleMove, so it stays visible until the next move is handled.
 */
using UnityEngine;

public class ChessGUI : GUIModule {
    public GUIWindow matchmakingWaitDialog;
    public GUIWindow checkDialog;
    public GUIWindow winDialog;
    public GUIWindow lossDialog;
    public GUIWindow drawDialog;
    public ModalWindow pawnPromotionModal;
    
    /// <summary>
    /// The base setup runs first, then each missing reference is only reported, so a null field
    /// leaves its feature inert.
    /// </summary>
    public override void Initialize() {
        base.Initialize();
        
        if (matchmakingWaitDialog == null) {
            Debug.LogError("ChessGUI: matchmakingWaitDialog is not set.");
        }
        
        if (checkDialog == null) {
            Debug.LogError("ChessGUI: checkDialog is not set.");
        }
        
        if (winDialog == null) {
            Debug.LogError("ChessGUI: winDialog is not set.");
        }
        
        if (lossDialog == null) {
            Debug.LogError("ChessGUI: lossDialog is not set.");
        }
        
        if (drawDialog == null) {
            Debug.LogError("ChessGUI: drawDialog is not set.");
        }
        
        if (pawnPromotionModal == null) {
            Debug.LogError("ChessGUI: pawnPromotionModal is not set.");
        }
    }
    
    /// <summary>
    /// Resets the five dialogs through GUIWindow.Reset; the promotion modal is changed only by its
    /// own show and hide methods.
    /// </summary>
    public void Reset() {
        if (matchmakingWaitDialog != null) {
            matchmakingWaitDialog.Reset();
        }
        
        if (checkDialog != null) {
            checkDialog.Reset();
        }
        
        if (winDialog != null) {
            winDialog.Reset();
        }
        
        if (lossDialog != null) {
            lossDialog.Reset();
        }
        
        if (drawDialog != null) {
            drawDialog.Reset();
        }
    }
    
    /// <summary>
    /// GetKeyDown fires once per press, so holding F1 toggles the inherited GUI state just once.
    /// </summary>
    private void Update() {
        if ( Input.GetKeyDown(KeyCode.F1) ) {
            ToggleGUI();
        }
    }
    
    public void MatchmakingStarted() {
        if (matchmakingWaitDialog != null) {
            matchmakingWaitDialog.Show();
        }
    }
    
    public void GameStarted() {
        if (matchmakingWaitDialog != null) {
            matchmakingWaitDialog.Hide();
        }
    }
    
    /// <summary>
    /// The check dialog is hidden on every move without first testing whether it is visible.
    /// </summary>
    public void HandleMove() { 
        if (checkDialog != null) {
            checkDialog.Hide();
        }
    }
    
    public void HandleCheck() {
        if (checkDialog != null) {
            checkDialog.Show();
        }
    }
    
    public void HandleWin() {
        if (winDialog != null) {
            winDialog.Show();
        }
    }
    
    public void HandleLoss() {
        if (lossDialog != null) {
            lossDialog.Show();
        }
    }
    
    public void HandleDraw() {
        if (drawDialog != null) {
            drawDialog.Show();
        }
    }
    
    /// <summary>
    /// Nothing else in this class hides the modal, so each Show needs a matching
    /// HidePawnPromotionWindow call.
    /// </summary>
    public void ShowPawnPromotionWindow() {
        if (pawnPromotionModal != null) {
            pawnPromotionModal.Show();
        }
    }
    
    public void HidePawnPromotionWindow() {
        if (pawnPromotionModal != null) {
            pawnPromotionModal.Hide();
        }
    }
}
