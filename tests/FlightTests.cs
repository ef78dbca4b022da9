/*
 * Drives the game through its menu handlers and the helicopter, then checks the resulting state in
 * User, CGame and GameSettings. The cases cover choosing and buying helicopters, equipping a door
 * weapon, the low-health alarm, taking off, and flying and landing. Each test sets up a scene with
 * Prepare or the inherited TakeOff, and calls EngineHost.Step or Run after acting so the work
 * waits for a frame before the asserts. Each test ends with NoExceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FlightTests : MissionTest
{
    /// <summary>
    /// Loads the given scene, which defaults to 2, and returns the start screen from the menu
    /// layer. The test fails at once if that screen is missing.
    /// </summary>
    static StartGameGUI Prepare(int scene = 2)
    {
        Load(scene);
        var start = CGame.menuLayer.StartGameGUI;
        Assert.NotNull(start);
        return start;
    }

    [Fact]
    public void NextHelicopterIsChosenAndGrantedWhenFree()
    {
        var start = Prepare();
        Assert.Equal(HelicopterInfo.eType.Cobra, CGame.gameManager.helicopter.Type);
        // Cobra is the starting helicopter. Stepping back one selects Ninja, and the test expects
        // Ninja to become owned without any coins being spent.
        start.OnPreviousCopter();
        EngineHost.Step();
        Assert.Equal(HelicopterInfo.eType.Ninja, CGame.gameManager.helicopter.Type);
        Assert.True(User.isHelicopterOwned(HelicopterInfo.eType.Ninja));
        NoExceptions();
    }

    [Fact]
    public void HelicopterBoughtWithCoinsOrRefusedWithTooFew()
    {
        var start = Prepare();
        // NH90 opens after the missions; before that it costs three times its price.
        GameSettings.GetHelicopterInfo(HelicopterInfo.eType.NH90).Price = 200;
        start.OnNextCopter();
        Assert.Equal(HelicopterInfo.eType.NH90, CGame.gameManager.helicopter.Type);
        Assert.False(User.isHelicopterOwned(HelicopterInfo.eType.NH90));

        User.coins = 500;
        start.OnBuyHelicpoterEarly();
        Assert.False(User.isHelicopterOwned(HelicopterInfo.eType.NH90));
        Assert.Equal(500, User.coins);
        Assert.NotNull(CGame.popupLayer.dialogGUI);
        // The refusal dialog is closed before the second attempt, so the next check of dialogGUI
        // is not confused by the old one.
        CGame.popupLayer.CloseDialogGUI();

        User.coins = 700;
        start.OnBuyHelicpoterEarly();
        Assert.True(User.isHelicopterOwned(HelicopterInfo.eType.NH90));
        Assert.Equal(100, User.coins);
        NoExceptions();
    }

    [Fact]
    public void WeaponEquippedOnTheDoorMountsOnTheHelicopter()
    {
        var start = Prepare();
        User.ActLevel = 5;
        start.OnWeaponSlot((int)WeaponCard.eWeaponSlot.Door);
        EngineHost.Step();
        User.BuyWeapon(WeaponInfo.eType.M60DoorMounted);
        var card = System.Array.Find(start.GetComponentsInChildren<WeaponCard>(true), c => c.Type == WeaponInfo.eType.M60DoorMounted);
        User.coins = 1000;
        // The weapon is owned already: its instant unlock takes none of the coins it would cost.
        GameSettings.GetWeaponInfo(WeaponInfo.eType.M60DoorMounted).UnlockPrice = 300;
        card.OnInstantUnlock();
        Assert.Equal(1000, User.coins);
        CGame.popupLayer.CloseDialogGUI();
        // The fire-rate bar is compared to the expected fraction to three decimal places.
        Assert.Equal(1f / 15f, card.FireRate.fillAmount, 3);
        card.OnEquip();
        EngineHost.Step();
        Assert.Equal(WeaponInfo.eType.M60DoorMounted, User.ActDoorWeaponType);
        // A transport helicopter carries its main gun in the door slot.
        Assert.Contains(CGame.gameManager.mainWeapons, w => w.Type == WeaponInfo.eType.M60DoorMounted && w.slot == WeaponCard.eWeaponSlot.Door);
        NoExceptions();
    }

    [Fact]
    public void LowHealthAlarmSoundsOnceWhileItPlays()
    {
        TakeOff(2, () => Scenes.Soldier(new Vector3(20, 0.9f, 0)));
        // Only sound events created after this count are checked. That keeps events from take-off
        // out of the result.
        int before = FMODUnity.RuntimeManager.Created.Count;
        Heli.AddHealth(-0.8f * Heli.maxHealth, GameManager.eDeathType.shotDown);
        EngineHost.Run(0.2f);
        // The two hits together remove 0.9 of max health. The alarm must still be created only
        // once across both hits.
        Heli.AddHealth(-0.1f * Heli.maxHealth, GameManager.eDeathType.shotDown);
        EngineHost.Run(0.2f);
        Assert.Single(FMODUnity.RuntimeManager.Created.Skip(before), e => e.Path.Contains("Low_HP"));
        NoExceptions();
    }

    [Fact]
    public void TakeOffSpendsALifeAndStartsTheMission()
    {
        var start = Prepare();
        start.OnPlay();
        EngineHost.Step();
        var dialog = CGame.popupLayer.dialogGUI;
        // A dialog may or may not appear after Play. Answering No to it lets the mission start,
        // and the test then expects one life spent.
        if (dialog != null) dialog.OnNo();
        EngineHost.Step();
        Assert.Equal(User.MaxLifes - 1, User.Lifes);
        Assert.Equal(GameManager.eState.inprogress, CGame.gameManager.State);
        Assert.Null(CGame.menuLayer.StartGameGUI);
        // Spending a life sets the time of the next life to a point in the future.
        Assert.True(User.NextLifeDate > System.DateTime.Now);
        NoExceptions();
    }

    [Fact]
    public void TheHelicopterFliesByTheKeysAndSetsDownWhereItIsFlown()
    {
        TakeOff(2, () => { });
        // The starting height is recorded so the climb from the taps can be checked against it,
        // with more than one unit of gain required.
        float y = Heli.transform.position.y;
        Tap(true, true, 10);
        Assert.True(Heli.transform.position.y > y + 1f, "y " + Heli.transform.position.y);

        // Sideways, then down without thrust: it comes to rest on the ground and counts as landed.
        FlyTo(30, 8);
        Assert.True(Heli.transform.position.x > 28f);
        SetDownAt(30);
        Assert.True(GM.landed && Heli.isLanded);
        Assert.True(Mathf.Abs(Heli.transform.position.x - 30f) < 2f);
        // After setting down at x = 30, the altitude must read 1 to one decimal place, and health
        // must be unchanged, so the landing did no damage.
        Assert.Equal(1f, Heli.altitude, 1);
        Assert.Equal(GM.maxHealth, GM.health);
        NoExceptions();
    }
}
