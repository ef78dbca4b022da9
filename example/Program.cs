// The start: plays Unity's part on the stand-in. It loads the menu scene, runs frames, and prints what
// the game logged and which screens are open. PlayerPrefs live in PlayerPrefs.txt in the working folder.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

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
        var music = FMODUnity.RuntimeManager.Created.Where(e => e.State == FMOD.Studio.PLAYBACK_STATE.PLAYING).Select(e => e.Path);
        Console.WriteLine("Playing: " + string.Join(", ", music));
        if (args.Length > 0) foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>()) if (go.transform.parent == null) { Console.WriteLine(" root " + go.name + " children " + go.transform.childCount); foreach (Transform c in go.transform) Console.WriteLine("   " + c.name + " " + c.gameObject.activeInHierarchy + " " + string.Join(",", c.gameObject.GetComponents<Component>().Select(x => x.GetType().Name + (x is Behaviour b ? b.enabled.ToString() : "")))); }
        Console.WriteLine("Exceptions: " + EngineHost.Exceptions.Count);
        if (args.Length > 0 && EngineHost.Exceptions.Count > 0) Console.WriteLine(EngineHost.Exceptions[0]);
        EngineHost.Quit();
    }
}
