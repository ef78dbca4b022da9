/*
 * Shows the localized loading text, and Init disables control input, clearing the button callback
 * and button state.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingGUI : GUIPopup {

    public Text lbl_text;

    public void Init()
    {
        lbl_text.text = Localization.Localize("loading");

        ControlManager.ControlManagerUpdateInput = false;
        ControlManager.OnButtonPressed = null;
        ControlManager.ResetButtons();
    }
}
