/*
 * Menu layer that counts as the top layer only while no popup is open.
 */
using UnityEngine;

public class GUIMenu : GUILayer {

	protected override bool IsTopLayer()
	{
		return !PopupLayer.HasOpenedPopup();
	}
}
