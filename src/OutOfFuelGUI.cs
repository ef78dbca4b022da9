/*
 * Offers ways to refill lives when out of fuel: a rewarded video, a coin purchase, a store
 * purchase and a link to the shop. Init caches the coin price, localizes the labels and fills the
 * store price. Update re-evaluates which buttons are usable every frame from User state. The video
 * and store paths subscribe to plugin events. They unsubscribe when a result arrives or, for the
 * video, when the popup is destroyed. User.watchingvideo blocks a second video while one is
 * running.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

#pragma warning disable

public class OutOfFuelGUI : GUIPopup
{
    #region Public Attributes
    public Button    LifeBuy1;
    public Button    LifeBuy5;
    public Button    LifeBuyEndless;

    public Text windowtitle;
    public Text buyfueltext;
    public Text LifePriceLabel5;
    public Text LifePriceLabelEndless;
    public Text IAP_label_fuel;
    public Text shoptext;
    public Text backtext;
    #endregion

    #region Private Attributes

    /// <summary>
    /// Copied from User.LifePrice in Init. Update and OnBuyFuelCoins5 use this copy, so a price
    /// change while the popup is open is not picked up.
    /// </summary>
    private int LifePrice;

    #endregion

    #region Public methods

    public void Init()
    {
        LifePrice = User.LifePrice;
        windowtitle.text = Localization.Localize("NO_LIFES_TITLE");
        buyfueltext.text = Localization.Localize("BUY_FUEL");
        shoptext.text = Localization.Localize("SHOP");
        backtext.text = Localization.Localize("back");
        if (PluginManager.iap != null)
        {
            IAPProduct prod = PluginManager.iap.GetIAPProduct(eIAP.Fuel);
            // Currency and price are joined with a space only when the currency string is longer
            // than one character. "$" and "0.99" give "$0.99"; "EUR" and "0.99" give "EUR 0.99".
            IAP_label_fuel.text = prod.currency + (prod.currency.Length > 1 ? " " : String.Empty) + prod.price;
        }
        Refresh();
    }

    private void Refresh()
    {
        // Once either fuel purchase flag is set, the endless-fuel button and its price label are
        // disabled.
        LifeBuyEndless.enabled = (!User.hasIAP_HindCPFuel && !User.HasIAP_fuel);
        IAP_label_fuel.enabled = (!User.hasIAP_HindCPFuel && !User.HasIAP_fuel);
    }

    public void OnClose()
    {
        // Clearing the flag lets a later popup start a video again.
        User.watchingvideo = false;
        SoundManager.Instance.PlayGUIBack();
        CGame.popupLayer.CloseOutOfFuelGUI();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // A video still unfinished when the popup goes grants nothing later.
        if (PluginManager.ads != null)
            PluginManager.ads.OnVideoFinished -= videofinished;
    }

    public void OnShop()
    {
        SoundManager.Instance.PlayGUIBack();
        CGame.popupLayer.ShowShopPopupGUI();
        CGame.popupLayer.CloseOutOfFuelGUI();
        User.openfromoof = true;
    }

    public void OnBuyFuelVideo()
    {
        SoundManager.Instance.PlayGUITap();
        // watchingvideo is set before the ad starts, so repeated taps cannot subscribe
        // videofinished twice while one video plays.
        if(PluginManager.ads != null && PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo)
        {
            User.watchingvideo = true;
            PluginManager.ads.OnVideoFinished += videofinished;
            PluginManager.ads.ShowVideoAd();
        }
    }

    /// <summary>
    /// Grants one life, logs the video reward for the current mission, unsubscribes, optionally
    /// shows the notification prompt, then closes the popup.
    /// </summary>
    void videofinished()
    {
        User.watchingvideo = false;
        IncreaseLifes();
        UserAnalytics.MissionVideoAds(CGame.gameManager.mission.AppLevel,4);
        PluginManager.ads.OnVideoFinished -= videofinished;
        if(User.askedForNotification)
            CGame.popupLayer.ShowNotificationGUI();
        CGame.popupLayer.CloseOutOfFuelGUI();
    }

    public void OnBuyFuelCoins5()
    {
        SoundManager.Instance.PlayGUITap();

        // On success three lives are added. When SpendCoins returns false, a dialog offers the
        // shop or back instead.
        if (User.SpendCoins(LifePrice))
        {
            IncreaseLifes(3);
            UserAnalytics.BoughtFuelWithCoinsEvent();
            if(User.askedForNotification)
                CGame.popupLayer.ShowNotificationGUI();
            CGame.popupLayer.CloseOutOfFuelGUI();
        }
        else
        {
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("INSUFFICIENT_FUNDS_TITLE"), Localization.Localize("INSUFFICIENT_FUNDS_DESCRIPTION"),
                                                () => { CGame.popupLayer.ShowShopPopupGUI(); },
                                                () => { return; }, Localization.Localize("SHOP"), Localization.Localize("back"), DialogGUI.eDialogType.coins);
        }
    }

    public void OnBuy()
    {
        SoundManager.Instance.PlayGUITap();

        // The handlers are added only when the store can answer, and removed in each of the three
        // result callbacks, so every tap adds a new set of handlers until one result arrives.
        if(PluginManager.iap != null && PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
            PluginManager.iap.PurchaseProduct(eIAP.Fuel);
        }
        else
            CGame.popupLayer.ShowStoreNotAvailablePopup();
    }

    private void OnPurchaseSuccess(eIAP id)
    {
        // Only eIAP.Fuel sets a flag. Any other id still refreshes, closes the wait popup and
        // unsubscribes.
        switch(id)
        {
            case eIAP.Fuel:
                User.HasIAP_fuel = true;
            break;
        }

        Refresh();
        CGame.popupLayer.CloseWaitGUI();

        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }
    #endregion

    #region Private methods

    private void IncreaseLifes(int ammount = 1)
    {
        // The lower bound is the current count, so the total never drops and is capped at
        // MaxLifes. For example, 8 lives plus 3 with a maximum of 10 gives 10.
        User.Lifes = Mathf.Clamp(User.Lifes + ammount, User.Lifes, User.MaxLifes);
        User.Save(true);
    }

    #endregion

    void Update()
    {
        base.Update();
        // The video button needs the ads plugin, a reward video flagged as available, and lives
        // below the maximum.
        LifeBuy1.interactable = PluginManager.ads != null && User.rewardvideoavailable && User.Lifes < User.MaxLifes;
        // The coin button is usable only at 7 lives or fewer. Its price shows black when the coins
        // cover it, red when they don't, and gray when the button is disabled.
        if (User.Lifes <= 7)
        {
            LifePriceLabel5.text = LifePrice.ToString();
            LifePriceLabel5.color = LifePrice <= User.coins ? Color.black : Color.red;
            LifeBuy5.interactable = true;
        }
        else
        {
            LifePriceLabel5.text = LifePrice.ToString();
            LifePriceLabel5.color = Color.gray;
            LifeBuy5.interactable = false;
        }
    }

    /// <summary>
    /// Failure does what success does minus the flag: refresh, close the wait popup and remove all
    /// three handlers. The error text is not used.
    /// </summary>
    void OnPurchaseFailed(eIAP id, string text)
    {
        Refresh();
        CGame.popupLayer.CloseWaitGUI();

        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }

    void OnPurchaseCancelled(eIAP id)
    {
        // Cancellation follows the same steps as failure.
        Refresh();
        CGame.popupLayer.CloseWaitGUI();

        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }
}
