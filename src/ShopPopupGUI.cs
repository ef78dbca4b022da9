/*
 * Drives the shop popup. Init reads prices, lives and coins once and fills the store labels, then
 * Update polls User every frame to enable the life buttons, recolour prices and redraw counters
 * only when they change. Purchases go through PluginManager.iap and video rewards through
 * PluginManager.ads. The three purchase result handlers are attached around each purchase call and
 * are detached together by whichever one fires, and each of them calls refresh so the price and
 * tick objects follow the User ownership flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopPopupGUI : GUIPopup
{
    /// <summary>
    /// Coin cost of the multi-life purchase, copied from User.LifePrice in Init, so Update and
    /// OnBuyFuelCoins5 use the value from when the popup was opened.
    /// </summary>
    private int LifePrice;

    public Button LifeBuy1, LifeBuy5, LifeBuyEndless;
    public Text LifePriceLabel1, LifePriceLabel5, LifePriceLabelEndless;
    public GameObject restoreFeature;
    public GameObject cp_on, cp_off, remove_ads_on, remove_ads_off, remove_ads_on_led, remove_ads_off_led, hind, freedomPack, buy_lives;
    [Space(8)]
    public Text actLifes, Money, Timeleft;
    [Space(8)]
    public GameObject only;

    public Text IAP_label_pack1, IAP_label_pack2, IAP_label_pack3, IAP_label_pack4, IAP_label_fuel, IAP_label_checkpoints, IAP_label_hind, IAP_label_hind_cp_fuel, IAP_label_free_save;
    [Space(8)]
    public GameObject hindPrice, hindPipa, freedomPrice, freedomPipa;
    public GameObject fuelPipa;

    /// <summary>
    /// These hold the values last shown on screen; Update compares them with User each frame and
    /// rewrites the text only when they differ.
    /// </summary>
    private int currentLifes;
    private int currentCoins;

    private bool restore = false;


    void refresh()
    {

        hindPrice.SetActive(!User.hasIAP_PremiumHelicopter || !User.hasIAP_HindCPFuel);
        hindPipa.SetActive(User.hasIAP_PremiumHelicopter || User.hasIAP_HindCPFuel);

        // The freedom price and tick depend only on the bundle flag, and the fuel tick shows when
        // either the fuel purchase or the bundle is owned.
        freedomPrice.SetActive(!User.hasIAP_HindCPFuel);
        freedomPipa.SetActive(User.hasIAP_HindCPFuel);
        fuelPipa.SetActive(User.HasIAP_fuel || User.hasIAP_HindCPFuel);
    }
    public void Init()
    {
        // Init must run before the popup updates, since Update reads LifePrice and currentLifes
        // set here.
        LifePrice = User.LifePrice;

        InitOkButtons(null, OnClose);

        currentLifes = User.Lifes;

        actLifes.text = currentLifes + "/" + User.MaxLifes;
        currentCoins = User.coins;
        Money.text = currentCoins.ToString();
        restoreFeature.SetActive(Application.platform != RuntimePlatform.Android);

        // iap buttons
        if (PluginManager.iap != null)
        {
            IAPProduct iap = null;

            iap = PluginManager.iap.GetIAPProduct(eIAP.CoinPack1);
            // A currency longer than one character gets a space before the price, so "$" and
            // "0.99" give "$0.99" while "USD" and "0.99" give "USD 0.99".
            IAP_label_pack1.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.CoinPack2);
            IAP_label_pack2.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.CoinPack3);
            IAP_label_pack3.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.CoinPack4);
            IAP_label_pack4.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.Fuel);
            IAP_label_fuel.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.Checkpoint);
            IAP_label_checkpoints.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.HindFullCPFuel);
            IAP_label_hind_cp_fuel.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.CheckpoinSave);
            IAP_label_free_save.text = iap.currency + (iap.currency.Length > 1 ? " " : string.Empty) + iap.price;

            iap = PluginManager.iap.GetIAPProduct(eIAP.Hind);
            // Unlike the labels above, this one always puts a space between currency and price,
            // and the GameObject held in only is activated just when the whole label is at most
            // five characters.
            string label = iap.currency + " " + iap.price;

            only.SetActive(label.Length <= 5);
            
            IAP_label_hind.text = label;
        }
        refresh();
    }

    //iap
    public void OnBuyCoinPack(string id)
    {
        SoundManager.Instance.PlayGUITap();

        // Credits the item's amount straight to the coins and saves; an id with no settings entry
        // is logged and changes nothing.
        IAPItem i = GameSettings.GetIAPItem(id);
        if (i != null)
        {
            User.coins += i.ammount;
            User.Save(true);
        }
        else
        {
            Logger.Log("NO IAP ITEM: " + id);
        }
    }
    public void OnBuyLifeVideo()
    {
        SoundManager.Instance.PlayGUITap();

        IncreaseLifes();
    }
    public void OnBuyNoAds()
    {
        SoundManager.Instance.PlayGUITap();

        if (PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.PurchaseProduct(eIAP.NoAds);
        }
        else
        {
            CGame.popupLayer.ShowStoreNotAvailablePopup();
        }

        PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed  += OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
    }
    void OnPurchaseSuccess(eIAP id)
    {
        // On success only the ownership display is refreshed; after the detaching below, a later
        // purchase must attach the handlers again.
        refresh();
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }
    void OnPurchaseFailed(eIAP id, string text)
    {
        refresh();
        // Failure closes the wait overlay and shows the store's text inside the localized
        // PURCHASE_FAILED message with a single OK button.
        CGame.popupLayer.CloseWaitGUI();
        CGame.popupLayer.ShowDialogGUI(Localization.Localize("PURCHASE"), string.Format(Localization.Localize("PURCHASE_FAILED"), text), delegate { }, null, Localization.Localize("OK"), string.Empty);
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }
    void OnPurchaseCancelled(eIAP id)
    {
        refresh();
        CGame.popupLayer.CloseWaitGUI();
        CGame.popupLayer.ShowDialogGUI(Localization.Localize("PURCHASE"), Localization.Localize("PURCHASE_CANCELLED"), delegate { }, null, Localization.Localize("OK"), string.Empty);
        PluginManager.iap.OnPurchaseSuccess -= OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed -= OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled -= OnPurchaseCancelled;
    }

    // BUYERS

    public void OnBuyFuelVideo()
    {
        SoundManager.Instance.PlayGUITap();

        // The watchingvideo flag blocks a second request while a video is pending; it is set
        // before the ad is shown and cleared in videofinished or OnClose.
        if (PluginManager.ads != null && PluginManager.ads.IsVideoAdAvailable() && !User.watchingvideo)
        {
			User.watchingvideo = true;
            PluginManager.ads.OnVideoFinished += videofinished;
            PluginManager.ads.ShowVideoAd();
        }
    }
    void videofinished()
    {
        User.watchingvideo = false;
        // A finished video grants one life, clamped to the maximum, then detaches itself, so the
        // next video needs a fresh subscription.
        IncreaseLifes();
		UserAnalytics.MissionVideoAds(CGame.gameManager.mission.AppLevel, 4);
        PluginManager.ads.OnVideoFinished -= videofinished;

        if (User.askedForNotification)
        {
            CGame.popupLayer.ShowNotificationGUI();
        }
    }
    public void OnBuyFuelCoins5()
    {
        SoundManager.Instance.PlayGUITap();

        // SpendCoins decides whether the price can be paid; on success three lives are added, and
        // with 4 of 5 lives the result is 5, not 7, because IncreaseLifes clamps.
        if (User.SpendCoins(LifePrice))
        {
            IncreaseLifes(3);
            UserAnalytics.BoughtFuelWithCoinsEvent();
            if (User.askedForNotification)
            {
                CGame.popupLayer.ShowNotificationGUI();
            }
        }
        else
            Logger.Log("Insufficient funds");
    }

    public void OnBuy(int item)
    {
        SoundManager.Instance.PlayGUITap();

        // These two ids ask for confirmation in a dialog first: BUYANWAY runs BuySmaller, which
        // takes the same purchase steps as the else branch, and back does nothing.
        if (item == (int)eIAP.CoinPack4 ||item == (int)eIAP.HindFullCPFuel)
        {
            CGame.popupLayer.ShowDialogGUI(Localization.Localize("Item_in_bigger_pack_title"), Localization.Localize("Item_in_bigger_pack_freedom"), delegate ()
            {
                BuySmaller(item);
            }, delegate () 
            {
            }, Localization.Localize("BUYANWAY"), Localization.Localize("back"), DialogGUI.eDialogType.coins);                
        }
        else
        {
            PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
            PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
            PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;

            if (PluginManager.iap.IsAvailable())
            {
                PluginManager.iap.PurchaseProduct((eIAP)item);
            }
            else
            {
                CGame.popupLayer.ShowStoreNotAvailablePopup();
            }

            refresh();
        }
    }
    void BuySmaller(int item)
    {
        PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;

        if (PluginManager.iap.IsAvailable())
        {
            PluginManager.iap.PurchaseProduct((eIAP)item);
        }
        else
        {
            CGame.popupLayer.ShowStoreNotAvailablePopup();
        }

        refresh();
    }
    public void OnRestore()
    {
        SoundManager.Instance.PlayGUITap();

        restore = true;
       
        // Restore results are handled by the same three handlers as purchases.
        PluginManager.iap.RestorePurchase();
        PluginManager.iap.OnPurchaseSuccess += OnPurchaseSuccess;
        PluginManager.iap.OnPurchaseFailed += OnPurchaseFailed;
        PluginManager.iap.OnPurchaseCancelled += OnPurchaseCancelled;
    }
    public void OnClose()
    {
		User.watchingvideo = false;

        SoundManager.Instance.PlayGUIBack();

        // When User.openfromoof is set, it is cleared and ShowOutOfFuelGUI runs before the shop
        // closes.
        if (User.openfromoof)
        {
            User.openfromoof = false;
            CGame.popupLayer.ShowOutOfFuelGUI();
        }

        CGame.popupLayer.CloseShopPopupGUI();
    }

    // HELPERS

    void IncreaseLifes(int ammount = 1)
    {
        // The lower bound is the current count, so lives never drop here; with 4 of 5 lives and an
        // amount of 3, Clamp(7, 4, 5) gives 5.
        User.Lifes = Mathf.Clamp(User.Lifes + ammount, User.Lifes, User.MaxLifes);
        User.Save(true);
    }

    new void Update()
    {
        // Everything after base.Update is evaluated every frame, so button states follow User
        // changes made by purchases, videos or the timer. The single-life video button needs no
        // fuel purchase, the ads plugin, an available reward video and lives below the maximum.
        base.Update();

        // VIDEO AD
        LifeBuy1.interactable = (!User.HasIAP_fuel && !User.hasIAP_HindCPFuel) && PluginManager.ads != null && User.rewardvideoavailable && User.Lifes < User.MaxLifes;
        // PRICE
        if (!User.HasIAP_fuel && !User.hasIAP_HindCPFuel && User.Lifes <= 7)
        {
            // The coin-priced pack is offered only without fuel purchases and with at most 7
            // lives; its price turns red when coins fall short, and gray when the pack is not
            // offered.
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
        if (currentCoins != User.coins)
        {
            currentCoins = User.coins;
            Money.text = currentCoins.ToString();
        }
         
        if (!User.HasIAP_fuel)
        {
            // Counter is split into minutes and seconds, so 125 shows as 02:05; the timer panel
            // hides once the cached lives equal the maximum.
            int min = (int)(TimeManager.Instance.Counter / 60);
            int sec = (int)(TimeManager.Instance.Counter % 60);
            Timeleft.text = string.Format("{0:00}:{1:00}", min, sec);
            
            Timeleft.transform.parent.gameObject.SetActive(currentLifes != User.MaxLifes);
        }
        else
        {
            if (Timeleft.transform.parent.gameObject.activeInHierarchy)
                Timeleft.transform.parent.gameObject.SetActive(false);
        }
        if (User.HasIAP_fuel)
        {
            // With the fuel purchase the counter is replaced by a fixed symbol every frame, and
            // currentLifes is no longer updated.
            actLifes.text = "§";
            actLifes.color = Color.white;
        }
        else
        if (currentLifes != User.Lifes)
        {
            currentLifes = User.Lifes;
            actLifes.text = currentLifes + "/" + User.MaxLifes;
            // Colour bands: 0 lives red, 1 to 3 yellow, more white.
            actLifes.color = currentLifes == 0 ? Color.red : currentLifes <= 3 ? Color.yellow : Color.white;
        }
    }    
}
