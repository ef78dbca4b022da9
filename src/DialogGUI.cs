/*
 * Generic yes/no/later dialog popup. Each Init variant stores the actions for the buttons, chooses
 * which buttons are visible, sets their labels, shows exactly one illustration and fills in the
 * title and description. The button handlers play a sound, run the stored action if there is one,
 * and close the dialog. InitNotificationAsk and InitRateAsk build their own actions around the
 * user's saved preferences. Init takes actions from the caller and an eDialogType that picks the
 * image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogGUI : GUIPopup
{
	/// <summary>
	/// Selects the illustration shown by Init; none shows the question image.
	/// </summary>
	public enum eDialogType
	{
		none,
		coins,
		badhelicopter,
		wronghelicopter,
		noweaponsequipped,
		Locked,
		fuel
	}

	/// <summary>
	/// Actions run by OnYes, OnNo and OnLater. A null action just lets the handler close the
	/// dialog.
	/// </summary>
	private Action yesCallback;
	private Action noCallback;
	private Action laterCallback;
	/// <summary>
	/// Store page opened when the player agrees to rate.
	/// </summary>
	private string gameURL = "https://play.google.com/store/apps/details?id=com.zalderex.dustoff2";

	[SerializeField]
	private Text titleLabel;

	[SerializeField]
	private Text descriptionLabel;

	[SerializeField]
	[Space(8f)]
	private Button yesButton;

	[SerializeField]
	private Text yesLabel;

	[SerializeField]
	[Space(8f)]
	private Button noButton;

	[SerializeField]
	private Text noLabel;

	[SerializeField]
	[Space(8f)]
	private Button laterButton;

	[SerializeField]
	private Text laterLabel;

	[SerializeField]
	[Space(8f)]
	private GameObject coinsImage;

	[SerializeField]
	private GameObject badHelicopterImage;

	[SerializeField]
	private GameObject wrongHelicopterImage;

	[SerializeField]
	private GameObject noWeaponsImage;

	[SerializeField]
	private GameObject questionImage;

	[SerializeField]
	private GameObject LockedImage;

	[SerializeField]
	private GameObject FuelImage;

	[SerializeField]
	private GameObject rateImage;

	[SerializeField]
	private GameObject notificationImage;

	/// <summary>
	/// Both answers clear askedForNotification and record the choice. Only the no path calls
	/// User.Save itself, while yes initializes local notifications. Each closes the notification
	/// popup before OnYes or OnNo closes the dialog. The later button is hidden.
	/// </summary>
	public void InitNotificationAsk()
	{
		yesCallback = delegate
		{
			User.askedForNotification = false;
			LocalNotification.userwantsnotif = true;
			LocalNotification.Instance.InitNotification();
			CGame.popupLayer.CloseNotificationGUI();
		};
		noCallback = delegate
		{
			User.askedForNotification = false;
			LocalNotification.userwantsnotif = false;
			User.Save(true);
			CGame.popupLayer.CloseNotificationGUI();
		};

		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
		laterButton.gameObject.SetActive(false);

		yesLabel.text = Localization.Localize("YES");
		noLabel.text = Localization.Localize("NO");

		questionImage.SetActive(false);
		coinsImage.SetActive(false);
		badHelicopterImage.SetActive(false);
		wrongHelicopterImage.SetActive(false);
		noWeaponsImage.SetActive(false);
		LockedImage.SetActive(false);
		FuelImage.SetActive(false);
		rateImage.SetActive(false);
		notificationImage.SetActive(true);

		titleLabel.text = Localization.Localize("ASKNOTIF_TITLE");
		descriptionLabel.text = Localization.Localize("ASKNOTIF_MESSAGE");
	}

	/// <summary>
	/// The button argument names the mission-completed step that follows an answer: "menu" goes to
	/// the menu, "restart" restarts, and anything else, including the empty default, only closes
	/// the rate popup.
	/// </summary>
	public void InitRateAsk(string button = "")
	{
		if (button == "menu")
		{
			// Yes and no turn askForRate off, so the player is not asked again; later keeps it on.
			// All three set nextRateAsk to -1 and save before closing.
			yesCallback = delegate
			{
				User.askForRate = false;
				User.nextRateAsk = -1;
				User.Save(true);
				// The store page opens before the popup closes and the flow continues.
				Application.OpenURL(gameURL);
				CGame.popupLayer.CloseRateGUI();
				CGame.popupLayer.missionCompletedGUI.GoMenu();
			};
			noCallback = delegate
			{
				User.askForRate = false;
				User.nextRateAsk = -1;
				User.Save(true);
				CGame.popupLayer.CloseRateGUI();
				CGame.popupLayer.missionCompletedGUI.GoMenu();
			};
			laterCallback = delegate
			{
				User.askForRate = true;
				User.nextRateAsk = -1;
				User.Save(true);
				CGame.popupLayer.CloseRateGUI();
				CGame.popupLayer.missionCompletedGUI.GoMenu();
			};
		}
		else if (button == "restart")
		{
			yesCallback = delegate
			{
				User.askForRate = false;
				User.nextRateAsk = -1;
				User.Save(true);
				Application.OpenURL(gameURL);
				CGame.popupLayer.CloseRateGUI();
				CGame.popupLayer.missionCompletedGUI.GoRestart();
			};
			noCallback = delegate
			{
				User.askForRate = false;
				User.nextRateAsk = -1;
				User.Save(true);
				CGame.popupLayer.CloseRateGUI();
				CGame.popupLayer.missionCompletedGUI.GoRestart();
			};
			laterCallback = delegate
			{
				User.askForRate = true;
				User.nextRateAsk = -1;
				User.Save(true);
				CGame.popupLayer.CloseRateGUI();
				CGame.popupLayer.missionCompletedGUI.GoRestart();
			};
		}
		else
		{
			yesCallback = delegate
			{
				User.askForRate = false;
				User.nextRateAsk = -1;
				User.Save(true);
				Application.OpenURL(gameURL);
				CGame.popupLayer.CloseRateGUI();
			};
			noCallback = delegate
			{
				User.askForRate = false;
				User.nextRateAsk = -1;
				User.Save(true);
				CGame.popupLayer.CloseRateGUI();
			};
			laterCallback = delegate
			{
				User.askForRate = true;
				User.nextRateAsk = -1;
				User.Save(true);
				CGame.popupLayer.CloseRateGUI();
			};
		}
		yesButton.gameObject.SetActive(true);
		noButton.gameObject.SetActive(true);
		laterButton.gameObject.SetActive(true);

		yesLabel.text = Localization.Localize("YES");
		noLabel.text = Localization.Localize("NO");
		laterLabel.text = Localization.Localize("later");

		questionImage.SetActive(false);
		coinsImage.SetActive(false);
		badHelicopterImage.SetActive(false);
		wrongHelicopterImage.SetActive(false);
		noWeaponsImage.SetActive(false);
		LockedImage.SetActive(false);
		FuelImage.SetActive(false);
		rateImage.SetActive(true);
		notificationImage.SetActive(false);

		titleLabel.text = Localization.Localize("rate_title");
		descriptionLabel.text = Localization.Localize("rate_desc");
	}

	/// <summary>
	/// Buttons whose action is null are hidden. A null or empty button string leaves that label's
	/// current text unchanged. The later button is always hidden here.
	/// </summary>
	public void Init(string title, string description, Action yescallback, Action nocallback, string yesButtonString, string noButtonString, eDialogType dialogType = eDialogType.none)
	{
		yesCallback = yescallback;
		noCallback = nocallback;
		this.yesButton.gameObject.SetActive(yesCallback != null);
		this.noButton.gameObject.SetActive(noCallback != null);
		if (yesButtonString != null && yesButtonString.Length > 0)
		{
			this.yesLabel.text = yesButtonString;
		}
		if (noButtonString != null && noButtonString.Length > 0)
		{
			this.noLabel.text = noButtonString;
		}
		laterButton.gameObject.SetActive(false);

		// One image per dialogType, and every enum member maps to exactly one image.
		questionImage.SetActive(dialogType == eDialogType.none);
		coinsImage.SetActive(dialogType == eDialogType.coins);
		badHelicopterImage.SetActive(dialogType == eDialogType.badhelicopter);
		wrongHelicopterImage.SetActive(dialogType == eDialogType.wronghelicopter);
		noWeaponsImage.SetActive(dialogType == eDialogType.noweaponsequipped);
		LockedImage.SetActive(dialogType == eDialogType.Locked);
		FuelImage.SetActive(dialogType == eDialogType.fuel);
		rateImage.SetActive(false);
		notificationImage.SetActive(false);

		titleLabel.text = title;
		descriptionLabel.text = description;
	}
	
	/// <summary>
	/// The action runs before the dialog closes. Afterwards the out-of-fuel popup is also closed if
	/// the popup layer still references one.
	/// </summary>
	public void OnYes()
	{
		SoundManager.Instance.PlayGUITap();
		if (yesCallback != null)
		{
			yesCallback();
		}
		CGame.popupLayer.CloseDialogGUI();
		if(CGame.popupLayer.outOfFuelGUI)
		{
			CGame.popupLayer.CloseOutOfFuelGUI();
		}
	}
	
	public void OnNo()
	{
		// No and later play the back sound rather than the tap.
		SoundManager.Instance.PlayGUIBack();
		if (noCallback != null)
		{
			noCallback();
		}
		CGame.popupLayer.CloseDialogGUI();
	}

	/// <summary>
	/// Reachable only through InitRateAsk, the sole variant that shows the later button.
	/// </summary>
	public void OnLater()
	{
		SoundManager.Instance.PlayGUIBack();
		if (laterCallback != null)
		{
			laterCallback();
		}
		CGame.popupLayer.CloseDialogGUI();
	}
}
