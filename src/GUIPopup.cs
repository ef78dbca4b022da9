/*
 * Reports topmost only when local z equals PopupLayer's popup z.
 */
using UnityEngine;

public class GUIPopup : GUILayer
{
    protected override bool IsTopLayer()
    {
        return PopupLayer.GetActualPopupZ(gameObject.transform) == transform.localPosition.z;
    }
}
