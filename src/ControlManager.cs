using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hardware buttons: Android's back (the Escape key) and the gamepad. CGame.LateUpdate calls
/// UpdateInput every frame; flight on keyboard and touch is read by GameManager itself.
/// </summary>
public static class ControlManager
{
    public enum eControlButton
    {
        LEFT, RIGHT, PAUSE, BACK, BACK2
    }

    public delegate void dButtonPressed(eControlButton button);
    public delegate void dControllerConnected(bool connected);

    /// <summary>
    /// A plain field, not an event: HUD and LoadingGUI clear it with = null.
    /// </summary>
    public static dButtonPressed OnButtonPressed;
    public static dControllerConnected OnControllerConnected;

    /// <summary>
    /// Presses reach the screens only while this is true; CGame clears it in every scene and
    /// UpdateInput sets it again once the sleep is over.
    /// </summary>
    public static bool ControlManagerUpdateInput { get; set; }

    /// <summary>
    /// Seconds, in unscaled time, during which input is ignored.
    /// </summary>
    public static float sleep;

    public static bool IsControllerConnected { get; private set; }

    static readonly KeyCode[][] keys =
    {
        new[] { KeyCode.JoystickButton4 },
        new[] { KeyCode.JoystickButton5 },
        new[] { KeyCode.JoystickButton7 },
        new[] { KeyCode.Escape },
        new[] { KeyCode.JoystickButton1 },
    };
    static readonly bool[] held = new bool[keys.Length];
    static readonly bool[] pressed = new bool[keys.Length];
    static readonly bool[] blocked = new bool[keys.Length];

    public static void UpdateInput()
    {
        DetectController();
        if (sleep > 0f)
        {
            sleep -= Time.unscaledDeltaTime;
            return;
        }
        ControlManagerUpdateInput = true;
        for (int i = 0; i < keys.Length; i++)
        {
            bool down = false;
            foreach (KeyCode k in keys[i])
            {
                down |= Input.GetKey(k);
            }
            // A button held through ResetButtons counts again only after it is released.
            if (blocked[i])
            {
                blocked[i] = down;
                down = false;
            }
            pressed[i] = down && !held[i];
            held[i] = down;
        }
        for (int i = 0; i < keys.Length; i++)
        {
            if (pressed[i] && OnButtonPressed != null)
            {
                OnButtonPressed((eControlButton)i);
            }
        }
    }

    /// <summary>
    /// hold: whether the button is held; otherwise whether it went down this frame.
    /// </summary>
    public static bool GetButton(eControlButton button, bool hold)
    {
        return hold ? held[(int)button] : pressed[(int)button];
    }

    public static void ResetButtons()
    {
        for (int i = 0; i < keys.Length; i++)
        {
            blocked[i] = held[i] || blocked[i];
            held[i] = false;
            pressed[i] = false;
        }
    }

    public static void DetectController()
    {
        bool connected = false;
        foreach (string name in Input.GetJoystickNames())
        {
            connected |= !string.IsNullOrEmpty(name);
        }
        if (connected != IsControllerConnected)
        {
            IsControllerConnected = connected;
            if (OnControllerConnected != null)
            {
                OnControllerConnected(connected);
            }
        }
    }
}
