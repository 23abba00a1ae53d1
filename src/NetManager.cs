using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Redeem codes. SendRedeemCode sends a code to the award server (config "award_url") as
/// GET award_url?code=&lt;code&gt;&amp;device=&lt;device id&gt;; Update, called every frame, waits for the
/// answer and applies it. The answer is "0#&lt;awards&gt;" for a good code, where awards are
/// "templateId,count" joined by '|' (template 1 is diamonds), or "&lt;negative&gt;#&lt;reason&gt;" for a
/// code the server refuses.
/// </summary>
public class NetManager
{
    static string awardUrl;

    WWW request;

    /// <summary>
    /// Sets the award server's address (from config.txt).
    /// </summary>
    public static void SetAwardUrl(string url)
    {
        awardUrl = url;
    }

    /// <summary>
    /// Sends a redeem code; a code sent while another is still on its way is dropped.
    /// </summary>
    public void SendRedeemCode(string code)
    {
        if (request != null)
        {
            return;
        }
        string url = string.Format("{0}?code={1}&device={2}", awardUrl, Uri.EscapeDataString(code), Uri.EscapeDataString(Config.DEVICE_ID ?? string.Empty));
        Debuger.Log("SendRedeemCode " + url);
        request = new WWW(url);
    }

    public void Update()
    {
        if (request == null || !request.isDone)
        {
            return;
        }
        WWW done = request;
        request = null;
        if (!string.IsNullOrEmpty(done.error))
        {
            Debuger.LogError("SendRedeemCode " + done.error);
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("网络连接失败,请稍后重试!")));
        }
        else
        {
            ApplyAward(done.text);
        }
        done.Dispose();
    }

    /// <summary>
    /// Gives the awards to the player and shows them on the gain screen.
    /// </summary>
    void ApplyAward(string answer)
    {
        Debuger.Log("SendRedeemCode answer " + answer);
        string[] val = answer.Split('#');
        if (val.Length < 2 || val[0] != "0" || val[1] == string.Empty)
        {
            Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("兑换码无效!")));
            return;
        }
        List<UIPropTipsItem.PropTip> gains = new List<UIPropTipsItem.PropTip>();
        string[] items = val[1].Split('|');
        for (int i = 0; i < items.Length; i++)
        {
            string[] item = items[i].Split(',');
            int kind;
            int count;
            if (item.Length < 2 || !int.TryParse(item[0], out kind) || !int.TryParse(item[1], out count))
            {
                continue;
            }
            Props props = PropsManager.CreateProps(kind, count, false);
            if (props == null)
            {
                Debuger.LogError("SendRedeemCode: no template " + kind);
                continue;
            }
            PropsManager.HandleGetProps(props, true, S._("兑换码"));
            gains.Add(new UIPropTipsItem.PropTip(props));
        }
        if (gains.Count > 0)
        {
            Control.guiManager.OpenGUI(new GainPropsGUI(gains));
        }
    }
}
