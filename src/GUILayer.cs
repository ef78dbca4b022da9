/*
 * Base UI layer that turns controller button presses into back actions. InitOkButtons subscribes
 * to ControlManager events and stores the back callback. OnButtonPressed acts only while this
 * layer is active and on top, and input is enabled. A back-type press closes whichever single
 * popup is open, or calls the stored callback if none is. A short timer counted down in Update
 * stops one press from firing twice, and OnDestroy unsubscribes and destroys the arrow.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUILayer : MonoBehaviour {

	public delegate void dClick();

	protected bool _inputEnabled = true;
	protected dClick _onBack = null;
	protected dClick _onPause = null;

	protected List<Button> okbuttons = null;

	private Vector3 actualCursorPosition = Vector3.zero;

	private GameObject controllerArrow = null;

	protected Button actualOkButton = null;

	/// <summary>
	/// Shared buffer returned by FindObjectsWithName, so each call clears the list a previous
	/// caller may still hold.
	/// </summary>
	private List<GameObject> result = new List<GameObject>();

	private float hardwareBackTimeOut = 0f;

	private void Awake()
	{
		ControlManager.OnButtonPressed -= OnButtonPressed;
	}

	/// <summary>
	/// Top when this layer's local z equals the z PopupLayer reports for its transform; subclasses
	/// can override the test.
	/// </summary>
	protected virtual bool IsTopLayer(){
		return (PopupLayer.GetActualPopupZ (gameObject.transform) == gameObject.transform.localPosition.z);
	}

	protected void Update()
	{
		// Unscaled time keeps the countdown running even when Time.timeScale is 0. At 60 fps
		// (about 0.0167 s per frame), the 0.1 s set after a back press blocks roughly six frames.
		hardwareBackTimeOut -= Time.unscaledDeltaTime;
	}

	protected void InitOkButtons( List<Button> buttons, dClick onBack ){

		// Removing before adding keeps one subscription per event even if InitOkButtons runs
		// several times.
		ControlManager.OnButtonPressed -= OnButtonPressed;
		ControlManager.OnButtonPressed += OnButtonPressed;

		ControlManager.OnControllerConnected -= OnControllerConnected;
		ControlManager.OnControllerConnected += OnControllerConnected;

		// A null onBack keeps the callback set by an earlier call.
		if( onBack != null ){
			_onBack = onBack;
		}
		okbuttons = buttons;
		actualOkButton = GetFirstButton();
		UpdateControlArrow();
	}

	protected void RemoveOkButtons(){
		ControlManager.OnButtonPressed -= OnButtonPressed;
	}

	protected virtual void OnDestroy(){
		ControlManager.OnButtonPressed -= OnButtonPressed;
		ControlManager.OnControllerConnected -= OnControllerConnected;
		_onBack = null;
		_onPause = null;

		if( controllerArrow != null ){
			Destroy(controllerArrow.gameObject);
			controllerArrow = null;
		}

		RemoveOkButtons();
	}

	protected Button GetFirstButton(){
		return null;
	}

	protected Button GetNextUpButton(){
		return null;
	}

	protected Button GetNextDownButton(){
		return null;
	}

	protected Button GetNextLeftButton(){
		return null;
	}

	protected Button GetNextRightButton(){
		return null;
	}

	private List<GameObject> FindObjectsWithName(string name){
		result.Clear ();
		// Scans every GameObject in the loaded scenes, so the cost grows with scene size.
		GameObject[] allGos = (GameObject[]) FindObjectsOfType(typeof(GameObject));
        foreach(GameObject g in allGos)
        {
            if(g.name == name)
            {
				result.Add(g);
			}
		}
		return result;
	}

	protected void UpdateControlArrow( Transform manualParent = null ){
	}

	protected void OnButtonPressed( ControlManager.eControlButton controlButton ){

		if( !gameObject.activeInHierarchy || !IsTopLayer() || !ControlManager.ControlManagerUpdateInput ) {
			return;
		}

		// PAUSE, BACK and BACK2 share one path, and other buttons do nothing. Every branch needs
		// _onBack to be set, even the ones that only close a popup. A popup is closed only when
		// exactly one of the four popup flags is set; with two or more set, no branch matches.
		switch (controlButton) {
			case ControlManager.eControlButton.PAUSE:
			case ControlManager.eControlButton.BACK:
			case ControlManager.eControlButton.BACK2:
				if (_onBack != null && IsTopLayer () && !CGame.popupLayer.dialogGUI && !CGame.popupLayer.outOfFuelGUI && !CGame.popupLayer.NotificationGUI && !CGame.popupLayer.RateGUI) {
					if (this.hardwareBackTimeOut > 0f) {
						break;
					}
					// During a tutorial with the heli not alive, back is ignored and the timer is
					// left unchanged.
					if (CGame.Instance.IsTutorial && !CGame.gameManager.isHeliAlive)
						break;
					this.hardwareBackTimeOut = 0.1f;
					_onBack.Invoke ();
				} else if (_onBack != null && IsTopLayer () && CGame.popupLayer.dialogGUI && !CGame.popupLayer.outOfFuelGUI && !CGame.popupLayer.NotificationGUI && !CGame.popupLayer.RateGUI) {
					if (this.hardwareBackTimeOut > 0f) {
						break;
					}
					if (CGame.Instance.IsTutorial && !CGame.gameManager.isHeliAlive)
						break;
					this.hardwareBackTimeOut = 0.1f;
					CGame.popupLayer.CloseDialogGUI ();
				} else if (_onBack != null && IsTopLayer () && !CGame.popupLayer.dialogGUI && CGame.popupLayer.outOfFuelGUI && !CGame.popupLayer.NotificationGUI && !CGame.popupLayer.RateGUI) {
					if (this.hardwareBackTimeOut > 0f) {
						break;
					}
					if (CGame.Instance.IsTutorial && !CGame.gameManager.isHeliAlive)
						break;
					this.hardwareBackTimeOut = 0.1f;
					CGame.popupLayer.CloseOutOfFuelGUI ();
				} else if (_onBack != null && IsTopLayer () && !CGame.popupLayer.dialogGUI && !CGame.popupLayer.outOfFuelGUI && CGame.popupLayer.NotificationGUI && !CGame.popupLayer.RateGUI) {
					if (this.hardwareBackTimeOut > 0f) {
						break;
					}
					if (CGame.Instance.IsTutorial && !CGame.gameManager.isHeliAlive)
						break;
					this.hardwareBackTimeOut = 0.1f;
					CGame.popupLayer.CloseNotificationGUI ();
				} else if (_onBack != null && IsTopLayer () && !CGame.popupLayer.dialogGUI && !CGame.popupLayer.outOfFuelGUI && !CGame.popupLayer.NotificationGUI && CGame.popupLayer.RateGUI) {
					if (this.hardwareBackTimeOut > 0f) {
						break;
					}
					if (CGame.Instance.IsTutorial && !CGame.gameManager.isHeliAlive)
						break;
					this.hardwareBackTimeOut = 0.1f;
					CGame.popupLayer.CloseRateGUI ();
				}
				break;
		}
	}

	protected void OnControllerConnected( bool connected ){
		UpdateControlArrow();
		// The arrow is refreshed first, then shown or hidden to match the connection state.
		if( controllerArrow != null ){
			controllerArrow.gameObject.SetActive(connected);
		}
	}

}
