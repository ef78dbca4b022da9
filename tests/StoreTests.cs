/*
 * Exercises lives, in-app purchases and ads: the out-of-fuel popup's video, store and coin
 * options, the shop's refused and approved purchases, and the interstitial rate. OutOfFuel and
 * OpenShop set up the two popups; results are read from User, the Supersonic agent's counters and
 * the popup layer's dialog.
 */
using UnityEngine;
using Xunit;

public class StoreTests : MissionTest
{
    /// <summary>
    /// Leaves no lives with the next one an hour away, so pressing Play opens the out-of-fuel popup
    /// while the game stays in waitToStart.
    /// </summary>
    static OutOfFuelGUI OutOfFuel()
    {
        Load(2);
        User.Lifes = 0;
        User.NextLifeDate = System.DateTime.Now.AddHours(1);
        CGame.menuLayer.StartGameGUI.OnPlay();
        EngineHost.Step();
        var oof = CGame.popupLayer.outOfFuelGUI;
        Assert.NotNull(oof);
        Assert.Equal(GameManager.eState.waitToStart, GM.State);
        return oof;
    }

    static ShopPopupGUI OpenShop()
    {
        Load(0);
        EngineHost.Step();
        CGame.popupLayer.ShowShopPopupGUI();
        return Find<ShopPopupGUI>();
    }

    [Fact]
    public void OutOfFuelRewardedVideoGivesALife()
    {
        var oof = OutOfFuel();
        Assert.True(PluginManager.ads.IsVideoAdAvailable());
        oof.OnBuyFuelVideo();
        // The reward comes later: no life right after the press, one after 0.2 s, and the watching
        // flag is cleared by then.
        Assert.Equal(0, User.Lifes);
        EngineHost.Run(0.2f);
        Assert.Equal(1, User.Lifes);
        Assert.Equal(1, Supersonic.Agent.VideosShown);
        Assert.False(User.watchingvideo);
        NoExceptions();
    }

    [Fact]
    public void OutOfFuelVideoClosedEarlyGivesNothingRestoresTheMusicAndLeavesNoReward()
    {
        var oof = OutOfFuel();
        Assert.True(User.IsMusicEnabled);
        // The next video ends early; music must be back on afterwards although no life is given.
        Supersonic.Agent.SkipNextVideo();
        oof.OnBuyFuelVideo();
        EngineHost.Run(0.2f);
        Assert.Equal(0, User.Lifes);
        Assert.True(User.IsMusicEnabled);
        oof.OnClose();
        EngineHost.Step();

        // A video watched to its end later gives one life, not one more for the closed popup.
        CGame.menuLayer.StartGameGUI.OnPlay();
        EngineHost.Step();
        CGame.popupLayer.outOfFuelGUI.OnBuyFuelVideo();
        EngineHost.Run(0.2f);
        Assert.Equal(1, User.Lifes);
        NoExceptions();
    }

    [Fact]
    public void OutOfFuelBuyWithTheStoreUnavailableSaysSoAndWaitsForNoAnswer()
    {
        var oof = OutOfFuel();
        // Reads the private OnPurchaseSuccess delegate before and after, so two buy presses with
        // the store unsupported must add no handler while still showing a dialog.
        var success = typeof(IAPManager).GetField("OnPurchaseSuccess", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        var handlers = success.GetValue(PluginManager.iap);
        StoreSupported(false);
        oof.OnBuy();
        oof.OnBuy();
        Assert.NotNull(CGame.popupLayer.dialogGUI);
        Assert.Equal(handlers, success.GetValue(PluginManager.iap));
        NoExceptions();
    }

    [Fact]
    public void OutOfFuelBuysThreeLivesWithCoinsOnlyWhenTheyAreThere()
    {
        var oof = OutOfFuel();
        // One coin short buys nothing; with LifePrice + 10 coins one press gives 3 lives and
        // leaves exactly 10, so three lives cost LifePrice.
        User.coins = User.LifePrice - 1;
        oof.OnBuyFuelCoins5();
        Assert.Equal(0, User.Lifes);
        User.coins = User.LifePrice + 10;
        oof.OnBuyFuelCoins5();
        Assert.Equal(3, User.Lifes);
        Assert.Equal(10, User.coins);
        NoExceptions();
    }

    [Fact]
    public void ShopPurchaseRefusedByTheStoreGrantsNothing()
    {
        var shop = OpenShop();
        // Without approval the store refuses: nothing is granted and an error dialog shows after
        // 0.2 s.
        shop.OnBuy((int)eIAP.Fuel);
        EngineHost.Run(0.2f);
        Assert.False(User.HasIAP_fuel);
        Assert.NotNull(CGame.popupLayer.dialogGUI);

        // NoAds has no store id: it fails too, on a later frame.
        CGame.popupLayer.CloseDialogGUI();
        shop.OnBuyNoAds();
        EngineHost.Run(0.2f);
        Assert.False(User.hasIAP_noads);
        Assert.NotNull(CGame.popupLayer.dialogGUI);
        NoExceptions();
    }

    [Fact]
    public void ShopPurchaseApprovedByTheStoreGrantsItsItemAndSaves()
    {
        var shop = OpenShop();
        int coins = User.coins;
        int pack = GameSettings.GetIAPItem(eIAP.CoinPack1).ammount;
        Assert.True(pack > 0);
        // Only the next purchase is approved. Coins stay the same until the engine runs, then rise
        // by the pack amount; the new total appears in the save and the info popup shows the
        // localized success text.
        GooglePlayBilling.Billing.ApproveNextPurchase();
        shop.OnBuy((int)eIAP.CoinPack1);
        Assert.Equal(coins, User.coins);
        EngineHost.Run(0.2f);
        Assert.Equal(coins + pack, User.coins);
        Assert.Contains((coins + pack).ToString(), PlayerPrefs.GetString("saveData"));
        Assert.Null(CGame.popupLayer.dialogGUI);
        Assert.Equal(Localization.Localize("GENERAL_purchase_success"), Find<InfoPopupGUI>().lbl_text.text);
        NoExceptions();
    }

    [Fact]
    public void EveryThirdInterstitialIsShownPastMissionFour()
    {
        Load(2);
        // With act level 5, three requests 0.2 s apart show exactly one interstitial.
        User.ActLevel = 5;
        EngineHost.Run(0.2f);
        GM.ShowInterstitial();
        EngineHost.Run(0.2f);
        GM.ShowInterstitial();
        EngineHost.Run(0.2f);
        GM.ShowInterstitial();
        EngineHost.Run(0.2f);
        Assert.Equal(1, Supersonic.Agent.InterstitialsShown);
        NoExceptions();
    }
}
