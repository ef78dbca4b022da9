/*
 * Runs the pause popup during a mission. Init applies the localized font with point filtering,
 * then fills the localized texts, the mission title and description, and the sound and music
 * switches. While the popup is open, Update forces Time.timeScale to 0 until OnResume sets
 * resumed. Resume, restart and menu each close the popup and set a time scale; resume in the
 * tutorial scene picks that scale from the tutorial's current state. Sound and music toggles
 * persist through User.Save.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#pragma warning disable

public class PauseGUI : GUIPopup
{
    #region Public Attributes

    /// <summary>
    /// Each entry's textObject is filled with the localized string for its ID during Init.
    /// </summary>
    public LocalizedData[] LocalizableTexts;

    public Button btn_resume;
    public Button btn_restart;
    public Button btn_menu;

    [Space(8)]
    public Text MissionTitle;
    public Text MissionDescr;
    public Text MissionType;

    [Space(8)]
    public Image        SoundsButton;
    public Image        Soundsledon;
    public Image        Soundsledoff;
    public Image        MusicButton;
    public Image        Musicledon;
    public Image        Musicledoff;

    [Space(8)]
    public Sprite SwitchOn;
    public Sprite SwitchOff;

    public Sprite ledYellow;
    public Sprite ledRed;
    public Sprite ledGray;

    #endregion

    /// <summary>
    /// Set by OnResume. Until then Update keeps forcing Time.timeScale back to 0.
    /// </summary>
    private bool resumed = false;
    private float timeout = 0.2f;
    #region Public methods

    public void Init()
    {
        // Passing true includes inactive children. The filter settings go on the font material's
        // texture, so they affect every text drawn with that font.
        Text[] texts = GetComponentsInChildren<Text>(true);

        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].font = Localization.GetFont();
            texts[i].font.material.mainTexture.filterMode = FilterMode.Point;
            texts[i].font.material.mainTexture.anisoLevel = 0;
        }

        foreach (LocalizedData ld in LocalizableTexts)
            ld.textObject.text = Localization.Localize(ld.ID);

        RefreshSoundButtons();

        {
            List<Button> h_okButtons = new List<Button>();
            h_okButtons.Add(btn_menu);
            h_okButtons.Add(btn_restart);
            h_okButtons.Add(btn_resume);
            // All three buttons are given to the base layer's helper, plus a delegate that
            // resumes.
            InitOkButtons(h_okButtons
                          , delegate { OnResume(); });
        }

        SoundsButton.sprite = User.IsSoundEnabled ? SwitchOn : SwitchOff;
        Soundsledon.sprite = User.IsSoundEnabled ? ledYellow : ledGray;
        Soundsledoff.sprite = User.IsSoundEnabled == false ? ledRed : ledGray;

        MusicButton.sprite = User.IsMusicEnabled ? SwitchOn : SwitchOff;
        Musicledon.sprite = User.IsMusicEnabled ? ledYellow : ledGray;
        Musicledoff.sprite = User.IsMusicEnabled == false ? ledRed : ledGray;

        if(!CGame.Instance.IsTutorial)
        {
            // Title and description both use Level - 1: Level 5 formats the title with 4 and looks
            // up "MISSION_4". In the tutorial only the title changes; the description still uses
            // the level key.
            MissionTitle.text = string.Format(Localization.Localize("MISSION_TITLE"), CGame.gameManager.mission.Level - 1);
        }else{
            MissionTitle.text = Localization.Localize("TUTORIAL");
        }
        MissionDescr.text = Localization.Localize("MISSION_" + (CGame.gameManager.mission.Level - 1));
        
        MissionType.text = "";
    }

    private void RefreshSoundButtons()
    {
    }

    void restart()
    {
        // Resets SaveableObject, closes the popup and restores time scale 1 before reloading.
        SaveableObject.Init();
        CGame.popupLayer.ClosePauseGUI();
        Time.timeScale = 1f;

        CGame.gameManager.ironbirdachi = false;
        User.gamestartend = true;
        // Reloads the current scene by casting its build index to eApplicationLevel, so the enum
        // values must match the build indices.
        CGame.Instance.ChangeApplicationLevel((CGame.eApplicationLevel)SceneManager.GetActiveScene().buildIndex);
    }

    public void OnRestart()
    {
        SoundManager.Instance.PlayGUIBack();
        // The interstitial call comes before any branching, so it runs for tutorial, confirmed and
        // unconfirmed restarts alike.
        CGame.gameManager.ShowInterstitial(false);
        if(CGame.Instance.IsTutorial)
        {
            restart();
            return;
        }
        // Players without the fuel purchase get a confirmation dialog. Its first button (back)
        // does nothing and its second restarts. The tutorial and fuel owners restart straight
        // away.
        if(!User.HasIAP_fuel)
        {
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("RESTART_TITLE"), Localization.Localize("RESTART_DESC"),()=>{return;}, () =>
            {
                restart();
            }, Localization.Localize("back"), Localization.Localize("restart"), DialogGUI.eDialogType.none);
        }else{
            restart();
        }
    }

    public void OnMenu()
    {
        User.gamestartend = true;
        // Mission select is shown when leaving a normal mission, or when leaving the tutorial once
        // the TUTORIAL_PLAYED pref is 1.
        User.ShowMissionSelect = !CGame.Instance.IsTutorial || PlayerPrefs.GetInt("TUTORIAL_PLAYED",0) == 1;
        SaveableObject.Init();
        SoundManager.Instance.PlayGUIBack();
        CGame.popupLayer.ClosePauseGUI();
        // Time scale goes back to 1 before the level change, since the pause had frozen it.
        Time.timeScale = 1f;
        User.Save(true);
        CGame.Instance.ChangeApplicationLevel(CGame.eApplicationLevel.menu);
    }

    public void OnResume()
    {
        resumed = true;
        SoundManager.Instance.PlayGUITap();

        if(SceneManager.GetActiveScene().buildIndex == (int)CGame.eApplicationLevel.tutorial)
        {
            // FindObjectsOfTypeAll also returns inactive objects; only the first result is used.
            Tutorial[] tuts = Resources.FindObjectsOfTypeAll<Tutorial>();
            if(tuts.Length > 0)
            {
                // Restore, PickUp, Rescue, TakeOff3 and unlisted states resume at 0.001 speed. The
                // listed steering states leave the time scale at the pause's 0. Land1, Land2,
                // TakeOff2, Destroy and EndMission return to full speed with the tutorial's
                // original fixed time step. Every branch stops the tutorial's coroutines.
                switch(tuts[0].currentState)
                {
                    case Tutorial.eTutorialState.Restore:
                        Time.timeScale = 0.001f;
                        tuts[0].StopAllCoroutines();
                        break;
                    case Tutorial.eTutorialState.PickUp:
                    case Tutorial.eTutorialState.Rescue:
                    case Tutorial.eTutorialState.TakeOff3:
                    Time.timeScale = 0.001f;
                    tuts[0].StopAllCoroutines();
                    break;
                    case Tutorial.eTutorialState.TakeOff1:
                    case Tutorial.eTutorialState.RotateLeft:
                    case Tutorial.eTutorialState.GoLeft:
                    case Tutorial.eTutorialState.RotateRight:
                    case Tutorial.eTutorialState.LeftHUD:
                    case Tutorial.eTutorialState.Radar1:
                    case Tutorial.eTutorialState.Tilt:
                    case Tutorial.eTutorialState.Land3:
                    case Tutorial.eTutorialState.RotateUp:
                    case Tutorial.eTutorialState.RotateDown:
                        tuts[0].StopAllCoroutines();
                        break;
                        case Tutorial.eTutorialState.Land1:
                        case Tutorial.eTutorialState.Land2:
                        case Tutorial.eTutorialState.TakeOff2:
                        case Tutorial.eTutorialState.Destroy:
                        case Tutorial.eTutorialState.EndMission:
                            Time.timeScale = 1f;
                        Time.fixedDeltaTime = tuts[0].OriginalFixedDeltaTime;
                        tuts[0].StopAllCoroutines();
                        break;
                        default:
                        Time.timeScale = 0.001f;
                        tuts[0].StopAllCoroutines();
                        break;
                }
                // Clearing the held flags stops a touch held when pausing from steering after
                // resume.
                Tutorial.isInputEnabled = true;
                tuts[0].leftInputHeld = false;
                tuts[0].rightInputHeld = false;
            }
        }else{
            // Outside the tutorial scene the game resumes at full speed.
            Time.timeScale = 1f;
        }

        CGame.popupLayer.ClosePauseGUI();
    }

    public void OnMusic()
    {
        SoundManager.Instance.PlayGUITap();

        User.IsMusicEnabled = !User.IsMusicEnabled;
        // Starts or destroys the in-game music through the game manager, unlike the options popup,
        // which uses the menu music.
        if (User.IsMusicEnabled)
            CGame.gameManager.InitMusic();
        else
            CGame.gameManager.DestroyMusic();

        MusicButton.sprite = User.IsMusicEnabled ? SwitchOn : SwitchOff;
        Musicledon.sprite = User.IsMusicEnabled ? ledYellow : ledGray;
        Musicledoff.sprite = User.IsMusicEnabled == false ? ledRed : ledGray;

        User.Save(true);
    }

    public void OnSound()
    {
        SoundManager.Instance.PlayGUITap();

        User.IsSoundEnabled = !User.IsSoundEnabled;

        SoundsButton.sprite = User.IsSoundEnabled ? SwitchOn : SwitchOff;
        Soundsledon.sprite = User.IsSoundEnabled ? ledYellow : ledGray;
        Soundsledoff.sprite = User.IsSoundEnabled == false ? ledRed : ledGray;
        
        // After a sound change, the game manager also refreshes its music when one exists.
        if(CGame.gameManager != null)
            CGame.gameManager.RefreshMusic();
        User.Save(true);
    }
    #endregion

    void Update()
    {
        base.Update();

        // Any positive time scale is pushed back to 0 every frame until resumed is set, so the
        // game stays frozen even if other code unpauses it.
        if(Time.timeScale > 0)
        {
            if(!resumed)
            {
                Time.timeScale = 0f;
            }
        }

        if(gameObject.activeInHierarchy)
        {
            timeout -= Time.unscaledTime;
        }
    }

#pragma warning restore

    void OnC()
    {

    }
}
