/*
 * Popup with one text label, built by PopupLayer; its Init does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseLoadingGUI : GUIPopup {
	public Text lbl_text;

	public void Init() {
	}
}
