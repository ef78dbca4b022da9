/*
 * Runs the options popup. Init reads the stored User settings and plugin state, then sets each
 * switch sprite, LED, label and dial rotation to match. The setting handlers each flip or advance
 * one value, redraw the same widgets and persist with User.Save(true). Quality and control
 * difficulty cycle by incrementing their enum and wrapping to the first value when max is reached.
 * The two cloud handlers show a wait popup, call PluginManager.cloudSave with a callback, and
 * close the wait popup inside that callback, showing an error dialog when the plugin reports
 * failure.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Prime31;

#pragma warning disable

public class OptionsGUI : GUIPopup
{
    #region Public Attributes

    public Button btn_close;

    public Text lbl_music;
    public Text lbl_sounds;
    public Text lbl_control_difficulty;
    public Text lbl_control_button_label;
    public Text lbl_gameServices;

    [Space(8)]
    public Image        SoundsButton;
    public Image        Soundsledon;
    public Image        Soundsledoff;
    public Image        MusicButton;
    public Image        Musicledon;
    public Image        Musicledoff;
    public RectTransform LanguageDial;

    [Space(8)]
    public Image        CloudSaveButton;
    public Image        Cloudled;
    public Sprite       CloudSaveButtonOn;
    public Sprite       CloudSaveButtonOff;
    private bool		change = false;

    [Space(8)]
    public Sprite       SwitchOn;
    public Sprite       SwitchOff;
    public Sprite       ledYellow;
    public Sprite       ledRed;
    public Sprite       ledGray;
    public Sprite gameservices_on;
    public Sprite gameservices_off;

    [Space(8)]
    public Image        qualitySwitch;

    public Image SwipeButton;
    public Image Swipeledon;
    public Image Swipeledoff;

    #endregion

    #region Private Attributes

    /// <summary>
    /// Fetched in Init from this GameObject. OnLocalization calls Work on it, so it stays null
    /// until Init has run.
    /// </summary>
    private TextLocalizer   Localizer;

    #endregion

    public Image gameServices;

    #region Public methods
    public void Init()
    {
        Localizer = GetComponent<TextLocalizer>();

        // Hands the base layer an empty button list, with OnClose as the close action.
        InitOkButtons(new List<Button>(), OnClose);

        // Android uses the key "gpgs" and every other platform uses "gamecenter". OnLocalization
        // recomputes this label because it is set from code here rather than by the Localizer.
        lbl_gameServices.text = Localization.Localize(Application.platform == RuntimePlatform.Android ? "gpgs" : "gamecenter");
        // Without a social plugin the button shows signed out, as OnLogInOut leaves it.
        if (PluginManager.social != null && PluginManager.social.IsLoggedIn())
            gameServices.sprite = gameservices_on;
        else
            gameServices.sprite = gameservices_off;
        // Quality maps to the switch's z rotation: mid is 0°, high is -33.66°, and low or any
        // other value is +33.66°. OnQuality holds the same table, so both must change together.
        switch (User.Quality)
        {
            case eQuality.mid:
                qualitySwitch.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,0.0f));
                break;

            case eQuality.high:
                qualitySwitch.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,-33.66f));
                break;

            case eQuality.low:
            default:
                qualitySwitch.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,33.66f));
                break;
        }

        lbl_control_difficulty.text = User.ControlDifficulty == eControl.amateur ? "amateur controls" : "pro controls";

        // Each on/off pair lights one LED. Enabled gives a yellow on-LED and a gray off-LED;
        // disabled gives a gray on-LED and a red off-LED. The same three lines recur in OnSounds
        // and OnMusic.
        SoundsButton.sprite = User.IsSoundEnabled ? SwitchOn : SwitchOff;
        Soundsledon.sprite = User.IsSoundEnabled ? ledYellow : ledGray;
        Soundsledoff.sprite = User.IsSoundEnabled == false ? ledRed : ledGray;

        MusicButton.sprite = User.IsMusicEnabled ? SwitchOn : SwitchOff;
        Musicledon.sprite = User.IsMusicEnabled ? ledYellow : ledGray;
        Musicledoff.sprite = User.IsMusicEnabled == false ? ledRed : ledGray;

        // Only eControl.amateur reads as OFF; every other control level reads as ON.
        lbl_control_difficulty.text = User.ControlDifficulty == eControl.amateur ? "ADVANCED FLIGHT OFF" : "ADVANCED FLIGHT ON";
        lbl_control_button_label.text = User.ControlDifficulty == eControl.amateur ? "OFF" : "ON";

        // Stays 0 for any language missing from the switch, leaving the dial unrotated.
        float angle = 0.0f;

        // Dial angles are degrees about z: positive for the first six languages and negative for
        // the other five. For example, French turns the dial to 56°. OnLocalization repeats this
        // table after switching language.
        switch (Localization.Instance.CurrentLanguageId)
        {
            case Language.eLanguage.English:    angle = 33.0f; break;
            case Language.eLanguage.French: 	angle = 56.0f; break;
            case Language.eLanguage.Italian: 	angle = 77.0f; break;
            case Language.eLanguage.German: 	angle = 101.0f; break;
            case Language.eLanguage.Spanish: 	angle = 126.0f; break;
            case Language.eLanguage.Portugal: 	angle = 142.0f; break;
            case Language.eLanguage.Russian: 	angle = -29.0f; break;
            case Language.eLanguage.Korean: 	angle = -50.0f; break;
            case Language.eLanguage.SimplifiedChinese: 	angle = -78.0f; break;
            case Language.eLanguage.TraditionalChinese: angle = -101.0f; break;
            case Language.eLanguage.Japanese: 	angle = -126.0f; break;
        }

        LanguageDial.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

        // Re-binds the cloud button and LED images by scene path, replacing whatever was assigned
        // in the inspector.
        CheckCloudSave();
    }

    public void OnClose()
    {
        SoundManager.Instance.PlayGUIBack();

        // Closes this popup before bringing the main menu back.
        CGame.popupLayer.CloseOptionsGUI();
        CGame.menuLayer.ShowMainMenuGUI();
    }

    public void OnMusic()
    {
        SoundManager.Instance.PlayGUITap();

        // The menu music object is created or destroyed to match the new flag before the widgets
        // are redrawn.
        User.IsMusicEnabled = !User.IsMusicEnabled;
        if (User.IsMusicEnabled)
            CGame.Instance.InitMenuMusic();
        else
            CGame.Instance.DestroyMenuMusic();

        MusicButton.sprite = User.IsMusicEnabled ? SwitchOn : SwitchOff;
        Musicledon.sprite = User.IsMusicEnabled ? ledYellow : ledGray;
        Musicledoff.sprite = User.IsMusicEnabled == false ? ledRed : ledGray;

        User.Save(true);
    }

    public void OnSounds()
    {
        SoundManager.Instance.PlayGUITap();

        // Only the flag changes here. No sound object is started or stopped, unlike the music path
        // in OnMusic.
        User.IsSoundEnabled = !User.IsSoundEnabled;

        SoundsButton.sprite = User.IsSoundEnabled ? SwitchOn : SwitchOff;
        Soundsledon.sprite = User.IsSoundEnabled ? ledYellow : ledGray;
        Soundsledoff.sprite = User.IsSoundEnabled == false ? ledRed : ledGray;

        User.Save(true);
    }

    public void OnQuality()
    {
        SoundManager.Instance.PlayGUITap();

        // The increment steps through eQuality in declaration order, and max acts as an end
        // marker. The value just before max steps to max and is replaced by low, so max itself is
        // never stored.
        User.Quality++;
        if (User.Quality == eQuality.max)
            User.Quality = eQuality.low;

        // Quality settings are applied before the save and before the switch is redrawn.
        CGame.Instance.UpdateQualitySettings();

        User.Save(true);
        switch (User.Quality)
        {
            case eQuality.mid:
                qualitySwitch.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,0.0f));
                break;

            case eQuality.high:
                qualitySwitch.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,-33.66f));
                break;

            case eQuality.low:
            default:
                qualitySwitch.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,33.66f));
                break;
        }
    }

    public void OnControlDifficulty()
    {
        SoundManager.Instance.PlayGUITap();

        // Same wrap as OnQuality: reaching eControl.max resets to amateur, so the setting cycles
        // through the values from amateur up to, but not including, max.
        User.ControlDifficulty++;
        if (User.ControlDifficulty == eControl.max)
            User.ControlDifficulty = eControl.amateur;

        User.Save(true);

        lbl_control_difficulty.text = User.ControlDifficulty == eControl.amateur ? "ADVANCED FLIGHT OFF" : "ADVANCED FLIGHT ON";
        lbl_control_button_label.text = User.ControlDifficulty == eControl.amateur ? "OFF" : "ON";
    }

    public void OnLocalization()
    {
        SoundManager.Instance.PlayGUITap();
        // Advances to the next language, then turns the dial, lets the Localizer re-apply its
        // texts, and re-localizes the game-services label by hand before saving.
        Localization.Instance.ChangeNextLanguage();

        float angle = 0.0f;

        switch (Localization.Instance.CurrentLanguageId)
        {
            case Language.eLanguage.English:    angle = 33.0f; break;
            case Language.eLanguage.French: 	angle = 56.0f; break;
            case Language.eLanguage.Italian: 	angle = 77.0f; break;
            case Language.eLanguage.German: 	angle = 101.0f; break;
            case Language.eLanguage.Spanish: 	angle = 126.0f; break;
            case Language.eLanguage.Portugal: 	angle = 142.0f; break;
            case Language.eLanguage.Russian: 	angle = -29.0f; break;
            case Language.eLanguage.Korean: 	angle = -50.0f; break;
            case Language.eLanguage.SimplifiedChinese: 	angle = -78.0f; break;
            case Language.eLanguage.TraditionalChinese: angle = -101.0f; break;
            case Language.eLanguage.Japanese: 	angle = -126.0f; break;
        }

        LanguageDial.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

        Localizer.Work();
        lbl_gameServices.text = Localization.Localize(Application.platform == RuntimePlatform.Android ? "gpgs" : "gamecenter");
        User.Save(true);
    }

    public void OnRestorePurchase()
    {
        SoundManager.Instance.PlayGUITap();

        // Without an IAP plugin the tap only plays the sound.
        if (PluginManager.iap != null)
            PluginManager.iap.RestorePurchase();
    }

    public void OnLogInOut()
    {
        SoundManager.Instance.PlayGUITap();

        // The sprite and User.UsesSocial follow the branch taken. They are set right after Login
        // or Logout is called, not on that call's outcome. Without a social plugin nothing changes
        // apart from the save.
        if (PluginManager.social != null)
        {
            if (PluginManager.social.IsLoggedIn())
            {
                PluginManager.social.Logout();
                User.UsesSocial = false;
                Logger.Log("Logging out");
                gameServices.sprite = gameservices_off;
            }
            else
            {
                PluginManager.social.Login();
                User.UsesSocial = true;
                Logger.Log("Logging in");
                gameServices.sprite = gameservices_on;
            }
        }
        User.Save(true);
    }

    private void CheckCloudSave()
    {
        // Both lookups need the popup instantiated under these exact clone names. If
        // GameObject.Find returns null, the GetComponent call throws a NullReferenceException.
        GameObject tmp = GameObject.Find("PopupLayer(Clone)/OptionsGUI(Clone)/btn_cloudsave/button2");
        CloudSaveButton = tmp.GetComponent<Image>();

        GameObject tmpLeg = GameObject.Find("PopupLayer(Clone)/OptionsGUI(Clone)/btn_cloudsave/led");
        Cloudled = tmpLeg.GetComponent<Image>();
    }

    public void OnSaveGames()
    {
        SoundManager.Instance.PlayGUITap();

        // The sign-in alert appears when there is no social plugin or when the player is not
        // logged in.
        if (PluginManager.social != null)
        {
            if (PluginManager.social.IsLoggedIn())
            {
            }
            else
            {
                EtceteraAndroid.showAlert(string.Empty, "To use Cloud Save You have to be signed in to GPGS!", "Ok");
            }
        }
        else
        {
            EtceteraAndroid.showAlert(string.Empty, "To use Cloud Save You have to be signed in to GPGS!", "Ok");
        }
    }

    public void OnCredits()
    {
        SoundManager.Instance.PlayGUITap();

        // Closes options before opening the credits popup, passing false to ShowCreditsGUI.
        CGame.popupLayer.CloseOptionsGUI();
        CGame.popupLayer.ShowCreditsGUI(false);
    }
    #endregion

#pragma warning restore
    public void OnSaveToCloud()
    {

        // The wait popup opens first and is closed inside the save callback on both outcomes.
        CGame.popupLayer.ShowWaitGUI("cloudsave");

        // User.Save runs before the payload is read from the "saveData" PlayerPrefs string.
        User.Save(true);

        CloudSaveData cloudSaveData = new CloudSaveData();
            cloudSaveData.id = "Dustoff2SaveFile";
            cloudSaveData.name = "Dustoff2SaveFile";
            cloudSaveData.description = "Save Data";
            // Local time, as DateTime ticks of 100 nanoseconds each.
            cloudSaveData.lastModifiedTimestamp = DateTime.Now.Ticks;
            // PlayerPrefs.GetString returns an empty string when the key is absent, which encodes
            // to an empty byte array.
            cloudSaveData.data = System.Text.Encoding.UTF8.GetBytes(PlayerPrefs.GetString("saveData"));


        // OnLoadFromCloud reads back this same file name.
        PluginManager.cloudSave.Save("Dustoff2SaveFile", cloudSaveData, (CloudSave.SaveResult saveResult) =>
                    {
                CGame.popupLayer.CloseWaitGUI();
                Debug.Log("CloudSave saveresult: " + saveResult.success + " " + saveResult.error);
                if (saveResult.success)
                        {

                        }
                else
                {
                            // The plugin's error text goes into a dialog with a single OK button
                            // whose action does nothing.
                            CGame.popupLayer.ShowDialogGUI(Localization.Localize("error"), saveResult.error, () => { return; }, null, Localization.Localize("OK"), string.Empty, DialogGUI.eDialogType.none);
                        }
                    });
    }

    public void OnLoadFromCloud()
    {
        // Mirrors OnSaveToCloud: wait popup first, then an asynchronous load of the same file
        // name, with the wait popup closed in the callback.
        CGame.popupLayer.ShowWaitGUI("cloudload");
        PluginManager.cloudSave.Load("Dustoff2SaveFile", (CloudSave.LoadResult loadResult) =>
        {
        CGame.popupLayer.CloseWaitGUI();
        Debug.Log("CloudSave loadresult: " + loadResult.Success + " " + loadResult.error);
        if (loadResult.Success)
            {

                // An empty or null payload reads as "nodata" and leaves the local save as it is.
                string lSaveData = (loadResult.data != null && loadResult.data.data != null && loadResult.data.data.Length > 0) ? System.Text.Encoding.UTF8.GetString(loadResult.data.data) : "nodata";
                // A payload whose text is exactly "nodata" is skipped the same way as an empty
                // one.
                if (lSaveData != "nodata")
                    PlayerPrefs.SetString("saveData", lSaveData); 
                // Runs after every successful load, whether or not saveData was replaced.
                User.Load(false);
            }
            else
            {
                // A failed load leaves PlayerPrefs untouched and only shows the error.
                CGame.popupLayer.ShowDialogGUI(Localization.Localize("error"), loadResult.error, () => { return; }, null, Localization.Localize("OK"), string.Empty, DialogGUI.eDialogType.none);
            }
        });
    }

}
