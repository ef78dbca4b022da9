using System;
using UnityEngine;

public class LocalNotification : MonoBehaviour
{
    public static LocalNotification Instance = null;
    static bool wantNotification = false;
    public static bool userwantsnotif
    {
        get
        {
            return PlayerPrefs.GetInt("UserWantsNotif", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("UserWantsNotif", value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
    public static int notifasktimes
    {
        get
        {
            return PlayerPrefs.GetInt("NotifAskTimes", 0);
        }
        set
        {
            PlayerPrefs.SetInt("NotifAskTimes", value);
            PlayerPrefs.Save();
        }
    }
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        notifasktimes++;
        User.rateasktimes++;
        if (userwantsnotif)
        {
            InitNotification();
        }
    }

    public void InitNotification()
    {
        wantNotification = true;
    }
    private void NewNotification(long activationTime)
    {
        Prime31.EtceteraAndroid.cancelAllNotifications();
        Prime31.EtceteraAndroid.cancelNotification(1);
        if (activationTime != 0 && wantNotification)
        {
            Logger.Log("Figyelni: notificationtime: " + activationTime);
            int selection = UnityEngine.Random.Range(1, 5);
            string title = Localization.Localize("NOTIFICATION_TITLE_LIFES");
            string message = Localization.Localize("LOCALNOT_" + selection);
            string info = string.Empty;

            Prime31.EtceteraAndroid.scheduleNotification(new Prime31.AndroidNotificationConfiguration(activationTime, title, message, info) { requestCode = 1, color = 5, vibrate = true });
        }
    }
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            NewNotification(GetNotificationTime());
        }
        else
        {
            NewNotification(0);
        }
    }
    void OnApplicationQuit()
    {
        NewNotification(GetNotificationTime());
    }

    long GetNotificationTime()
    {
        long sec = 0;
        int undone = User.MaxLifes - User.Lifes;
        if (undone > 0)
        {
            undone--;
            sec = (long)User.NextLifeDate.Subtract(DateTime.Now).TotalSeconds;
            if (undone != 0)
            {
                for (int i = 0; i < undone; i++)
                {
                    sec += TimeManager.Instance.LifeRegenerationTime;
                }
            }
            return sec;
        }
        else
        {
            return 0;
        }
    }
    public void AskIfNotificationWanted()
    {
#if UNITY_ANDROID
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent += asknotifevent;
        string title = Localization.Localize("ASKNOTIF_TITLE");
        string message = Localization.Localize("ASKNOTIF_MESSAGE");
        string positive = Localization.Localize("YES");
        string negative = Localization.Localize("NO");
        string[] buttons = { positive, negative };

        Prime31.EtceteraAndroid.showAlert(title, message, positive, negative);
#endif
    }
    private void OnDestroy()
    {
        DisableEtc();
    }
    void DisableEtc()
    {
        Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= asknotifevent;
    }
    void asknotifevent(string positiveButton)
    {
        if (positiveButton == Localization.Localize("YES"))
        {
            wantNotification = true;
            userwantsnotif = true;
        }
        DisableEtc();
    }
}
