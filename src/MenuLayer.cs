using UnityEngine;

/// <summary>
/// Owns the menu screens, as PopupLayer owns the popups: each Show closes the open one, builds a
/// fresh screen from its prefab under this layer and runs its Init; each Close destroys it, so the
/// screens' OnDestroy drops their event handlers.
/// </summary>
public class MenuLayer : MonoBehaviour
{
    public MainMenuGUI p_MainMenuGUI;
    public SelectMissionGUI p_SelectMissionGUI;
    public StartGameGUI p_StartGameGUI;

    MainMenuGUI mainMenuGUI;
    SelectMissionGUI selectMissionGUI;
    [HideInInspector] public StartGameGUI StartGameGUI;

    public void ShowMainMenuGUI()
    {
        CloseMainMenuGUI();
        mainMenuGUI = Instantiate(p_MainMenuGUI) as MainMenuGUI;
        mainMenuGUI.transform.SetParent(transform);
        mainMenuGUI.Init();
    }

    public void CloseMainMenuGUI()
    {
        if (mainMenuGUI != null)
        {
            Destroy(mainMenuGUI.gameObject);
        }
        mainMenuGUI = null;
    }

    public void ShowSelectMissionGUI()
    {
        CloseSelectMissionGUI();
        selectMissionGUI = Instantiate(p_SelectMissionGUI) as SelectMissionGUI;
        selectMissionGUI.transform.SetParent(transform);
        selectMissionGUI.Init();
    }

    public void CloseSelectMissionGUI()
    {
        if (selectMissionGUI != null)
        {
            Destroy(selectMissionGUI.gameObject);
        }
        selectMissionGUI = null;
    }

    /// <summary>
    /// Needs GameManager.Init to have run: StartGameGUI.Init reads the mission and helicopter.
    /// </summary>
    public void ShowStartGameGUI()
    {
        CloseStartGameGUI();
        StartGameGUI = Instantiate(p_StartGameGUI) as StartGameGUI;
        StartGameGUI.transform.SetParent(transform);
        StartGameGUI.Init();
    }

    public void CloseStartGameGUI()
    {
        if (StartGameGUI != null)
        {
            Destroy(StartGameGUI.gameObject);
        }
        StartGameGUI = null;
    }
}
