// Test helper for mission scenes: level content through the scene builder, take-off, and moving the
// helicopter the way flying would.
using System;
using UnityEngine;
using Xunit;

public abstract class MissionTest : GameTest
{
    protected static GameManager GM => CGame.gameManager;
    protected static Helicopter Heli => CGame.gameManager.helicopter;

    /// <summary>Loads a mission scene with the given content and takes off through the flight preparation.</summary>
    protected static void TakeOff(int scene, Action content)
    {
        Scenes.Content = i => { Scenes.Ground(); content(); };
        Load(scene);
        CGame.menuLayer.StartGameGUI.OnPlay();
        if (CGame.popupLayer.dialogGUI != null) CGame.popupLayer.dialogGUI.OnNo();
        EngineHost.Step();
        Assert.Equal(GameManager.eState.inprogress, GM.State);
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
