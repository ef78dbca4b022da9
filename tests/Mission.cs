// Test helper for mission scenes: level content through the scene builder, take-off, flying by the
// keys, and moving the helicopter the way flying would.
using System;
using UnityEngine;
using Xunit;

public abstract class MissionTest : GameTest
{
    protected static GameManager GM => CGame.gameManager;
    protected static Helicopter Heli => CGame.gameManager.helicopter;

    /// <summary>
    /// Loads a mission scene with the given content and takes off through the flight preparation,
    /// after the player's own preparing there.
    /// </summary>
    protected static void TakeOff(int scene, Action content, Action<StartGameGUI> prepare = null)
    {
        Scenes.Content = i => { Scenes.Ground(); content(); };
        Load(scene);
        prepare?.Invoke(CGame.menuLayer.StartGameGUI);
        CGame.menuLayer.StartGameGUI.OnPlay();
        if (CGame.popupLayer.dialogGUI != null) CGame.popupLayer.dialogGUI.OnNo();
        EngineHost.Step();
        Assert.Equal(GameManager.eState.inprogress, GM.State);
    }

    /// <summary>
    /// Flies the helicopter by tapping the thrust keys as a player would: both for climbing, one
    /// side to tilt and move that way, watching the tilt so the helicopter doesn't swing over. It
    /// stops over x near the given height, when `until` holds, or when the time is up.
    /// </summary>
    protected static void FlyTo(float x, float height, Func<bool> until = null, float seconds = 30f)
    {
        until = until ?? (() => Over(x) && Mathf.Abs(Heli.transform.position.y - height) <= 3f);
        for (float t = 0; t < seconds && !until(); t += 0.2f)
            Steer(x, height);
    }

    /// <summary>Lets the helicopter sink over x without thrust, keeping it over x, until it has landed.</summary>
    protected static void SetDownAt(float x, float seconds = 20f)
    {
        FlyTo(x, float.MinValue, () => GM.landed && Heli.isLanded, seconds);
        EngineHost.Run(0.5f);
    }

    static bool Over(float x) => Mathf.Abs(Heli.transform.position.x - x) < 1.5f && Mathf.Abs(Heli.GetComponent<Rigidbody>().velocity.x) < 1f;

    // One decision every 0.2 s: a tilt to reach the speed that brings the helicopter over x, then
    // height.
    static void Steer(float x, float height)
    {
        var body = Heli.GetComponent<Rigidbody>();
        Vector3 p = Heli.transform.position, v = body.velocity;
        float tilt = Util.AngleDiffFromZero(Heli.transform.eulerAngles.z) + body.angularVelocity.z * Mathf.Rad2Deg * 0.5f;
        float wanted = Mathf.Clamp(-(Mathf.Clamp((x - p.x) * 0.4f, -4f, 4f) - v.x) * 2f, -10f, 10f);
        float above = p.y + v.y * 0.8f - height;
        float slack = above > 2f && Mathf.Abs(x - p.x) < 3f ? 5f : 2f;
        bool left = tilt < wanted - slack, right = tilt > wanted + slack;
        Tap(left || !right && above < 0, right || !left && above < 0, 6);
    }

    /// <summary>Taps the thrust keys (left, right or both) and lets the given frames run.</summary>
    protected static void Tap(bool left, bool right, int frames = 1)
    {
        Input.SetKey(KeyCode.LeftControl, left);
        Input.SetKey(KeyCode.RightControl, right);
        EngineHost.Step();
        Input.SetKey(KeyCode.LeftControl, false);
        Input.SetKey(KeyCode.RightControl, false);
        EngineHost.Run((frames - 1) / 30f);
    }

    /// <summary>Buys a weapon in the flight preparation and mounts it in its slot.</summary>
    protected static void Equip(StartGameGUI start, WeaponInfo.eType type, WeaponCard.eWeaponSlot slot)
    {
        start.OnWeaponSlot((int)slot);
        EngineHost.Step();
        User.coins += GameSettings.GetWeaponInfo(type).UnlockPrice + GameSettings.GetWeaponInfo(type).EquipPrice;
        Array.Find(start.GetComponentsInChildren<WeaponCard>(true), c => c.Type == type).OnInstantUnlock();
        EngineHost.Step();
    }

    /// <summary>Puts the helicopter gently down at a place and lets it settle.</summary>
    protected static void LandAt(Vector3 position, float seconds = 1f)
    {
        var rb = Heli.GetComponent<Rigidbody>();
        Heli.transform.position = position;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        Heli.velocity = 0f;
        Heli.transform.rotation = Quaternion.identity;
        EngineHost.Run(seconds);
    }
}
