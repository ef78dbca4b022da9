/*
 * Closes out a finished tutorial or mission. Init plays the completion sound, reports the tutorial
 * achievement when the mission is the tutorial and a social plugin exists, and wires OnNext as the
 * OK action. OnNext, OnMenu and OnRestart each move the game to another application level.
 */
using UnityEngine;

public class TutorialSuccessGUI : GUIPopup
{
	public UnityEngine.UI.Text next;

	Result _result;


	public void Init (Result result)
	{
		_result = result;
		InitButtons ();
		PositionThis ();
		SoundManager.Instance.PlayGUIMissionCompleted ();
		InitOkButtons (new System.Collections.Generic.List< UnityEngine.UI.Button > (), OnNext);
		if (CGame.gameManager.mission.AppLevel == CGame.eApplicationLevel.tutorial)
		{
			if( PluginManager.social!= null)
				PluginManager.social.ReportAchievement (eAchievement.CompleteTutorial, 100f);
		}
		next.SetAllDirty ();
	}

	void InitButtons ()
	{

	}

	void PositionThis ()
	{

	}

    public void OnNext()
	{
		SoundManager.Instance.PlayGUITap ();

		CGame.Instance.ChangeApplicationLevel (CGame.eApplicationLevel.menu);
		User.ShowMissionSelect = true;
		Tutorial.goBackToMenu = false;
    }

    public void OnMenu()
	{
		User.ShowMissionSelect = true;
		SaveableObject.Init ();
		SoundManager.Instance.PlayGUIBack ();
        CGame.popupLayer.CloseTutorialSuccessGUI();
		Time.timeScale = 1f;

		if (CGame.gameManager.mission.AppLevel == CGame.eApplicationLevel.tutorial)
		{
		}

		User.Save (true);
		CGame.Instance.ChangeApplicationLevel (CGame.eApplicationLevel.menu);
	}

    public void OnRestart()
	{
		SaveableObject.Init();
        SoundManager.Instance.PlayGUITap();
        CGame.popupLayer.CloseTutorialSuccessGUI();
        Time.timeScale = 1f;

        User.Save(true);

        // The active scene's build index is cast to an application level, so this reload needs
        // each level's enum value to equal its scene's build index.
        CGame.Instance.ChangeApplicationLevel((CGame.eApplicationLevel)UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }
}
