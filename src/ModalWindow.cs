/*
 * A window that takes focus when shown and gives it back when hidden. It raises events that
 * GUIModule relays to the coordinator, so the other windows lose or regain interaction.
 */
using System;
using UnityEngine;

public class ModalWindow : GUIWindow {

    public event Action<GUIWindow> OnTakeFocus;
    public event Action<GUIWindow> OnReturnFocus;

    public override void Show() {
        TakeFocus ();
        base.Show();
    }

    public override void Hide() {
        ReturnFocus();
        base.Hide();
    }

    protected virtual void TakeFocus() {
        GainFocus();
        if ( OnTakeFocus != null ) {
            OnTakeFocus(this);
        }
    }

    protected virtual void ReturnFocus() {
        if ( OnReturnFocus != null ) {
            OnReturnFocus(this);
        }
    }
}
