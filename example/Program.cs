// The start: plays Unity's part on the stand-in. It loads the menu scene, runs frames, and prints what
// the game logged and which screens are open. PlayerPrefs live in PlayerPrefs.txt in the working folder.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        PlayerPrefs.FilePath = "PlayerPrefs.txt";
        Scenes.Register();
        EngineHost.LoadScene(0);
        EngineHost.Run(3f);

        Console.WriteLine();
        Console.WriteLine("Open screens: " + string.Join(", ", Scenes.OpenScreens()));
        var menu = UnityEngine.Object.FindObjectOfType<MainMenuGUI>();
        if (menu != null)
            Console.WriteLine("Main menu: lives " + menu.Lifes.text + ", coins " + menu.Money.text + ", slogan " + menu.lbl_slogan.text);
        var playing = FMODUnity.RuntimeManager.Created.Where(e => e.State == FMOD.Studio.PLAYBACK_STATE.PLAYING).Select(e => e.Path);
        Console.WriteLine("Playing: " + string.Join(", ", playing));
        Console.WriteLine("Exceptions: " + EngineHost.Exceptions.Count);
        EngineHost.Quit();
    }
}
