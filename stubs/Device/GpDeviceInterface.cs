// Stands in for the Google Play plugin (GpDeviceInterface): banner, interstitial, rewarded-video and
// more-games ads, billing and the exit dialog. Like the plugin it answers through
// Control.DeviceCallback_GP("tag#code#data"); the first call also reports that the ad and billing
// services started. Ads are always loaded and always watched to the end; billing answers unpaid
// ("pay#-1#sku") unless a test calls SetPayAnswer.
using UnityEngine;

public class GpDeviceInterface
{
    public static bool existVideoAd;
    public static bool existMoreGame;
    /// <summary>The screen (GUIType) that asked for the last rewarded video.</summary>
    public static int playVideoAdGUI;
    /// <summary>The screen (GUIType) that asked for the last interstitial.</summary>
    public static int playInterstitalGUI;

    static bool started;
    static int payAnswer = -1;

    /// <summary>
    /// For tests only: the code GooglePay answers with (0 paid, -1 failed, -2 cancelled, -3 other).
    /// </summary>
    public static void SetPayAnswer(int code)
    {
        payAnswer = code;
    }

    /// <summary>
    /// Hands an answer to the game's "Control" object; false when there is none yet.
    /// </summary>
    static bool Report(string info)
    {
        Control control = (Control)Object.FindObjectOfType(typeof(Control));
        if (control == null)
        {
            Debug.Log("GpDeviceInterface: no Control for " + info);
            return false;
        }
        if (!started)
        {
            started = true;
            control.DeviceCallback_GP("init_ad#0#");
            control.DeviceCallback_GP("init_pay#0#");
        }
        if (info != null)
        {
            control.DeviceCallback_GP(info);
        }
        return true;
    }

    /// <summary>
    /// The services start on the plugin's first use and report it.
    /// </summary>
    static void Start()
    {
        if (!started)
        {
            Report(null);
        }
    }

    /// <summary>
    /// No native exit dialog here: answers so that the game asks itself.
    /// </summary>
    public static void GoogleExitGame()
    {
        Start();
        Report("exit#-1#");
    }

    public static void PlayInterstital(int gui = -1, int parm = -1)
    {
        Start();
        playInterstitalGUI = gui;
        Report("playInterstitial#1#" + parm);
    }

    public static void GoogleShowBanner(int gui, int level)
    {
        Start();
        Report(string.Format("log#0#banner shown for {0} at {1}", gui, level));
    }

    public static void GoogleRemoveBanner()
    {
        Start();
        Report("log#0#banner removed");
    }

    public static void SaveData(bool save)
    {
        Start();
        Report("log#0#save data " + save);
    }

    public static void GetVideoAdStatus()
    {
        Start();
        existVideoAd = true;
    }

    public static void PlayVideoAD(int gui)
    {
        Start();
        playVideoAdGUI = gui;
        Report(existVideoAd ? "playVideoAD#1#" : "playVideoAD#0#");
    }

    public static void GoogleHasMoreGame()
    {
        Start();
        existMoreGame = true;
    }

    public static void GoogleShowMoreGame()
    {
        Start();
        Report("log#0#more games shown");
    }

    /// <summary>
    /// A toast on the phone; here a line in the log.
    /// </summary>
    public static void PostMsg(string msg)
    {
        Start();
        Debug.Log("toast: " + msg);
    }

    /// <summary>
    /// Billing: no product details are had here.
    /// </summary>
    public static void GetSkuDetails()
    {
        Start();
        Report("skudetail#-1#no product details");
    }

    /// <summary>
    /// Billing: logs the order it is handed and answers unpaid unless a test set another answer.
    /// </summary>
    public static void GooglePay(string sku, int priceCents, string name)
    {
        Start();
        Debug.Log(string.Format("GooglePay: {0} ({1}) for {2} cents", sku, name, priceCents));
        Report(string.Format("pay#{0}#{1}", payAnswer, sku));
    }
}
