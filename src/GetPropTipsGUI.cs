/*
 * Queues received items and shows them one at a time as a moving tip. SetShowProps appends to the
 * queue and starts a display only when no tip is active. CheckTheNext frees the current tip and
 * instantiates the next one from the "PropInfo" template. Action forwards each frame to the active
 * tip. Init must run before SetShowProps because it creates the queue.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GetPropTipsGUI : IGUI
{
    List<UIPropTipsItem.PropTip> listShowProps;
    float fEnterTime = 0.4f;
    float fLeaveTime = 0.2f;
    float fCenterX;
    float fEnterSpeed;
    float fLeaveSpeed;
    RectTransform gainModel;
    UIPropTipsItem item;

    public GetPropTipsGUI()
    {
    }

    public override void Init()
    {
        listShowProps = new List<UIPropTipsItem.PropTip>();
        gainModel = trans.FindChild("PropInfo").GetComponent<RectTransform>();
        // For a template 400 wide, this gives (720 - 400) * 0.5 = 160.
        fCenterX = (720.0f - gainModel.sizeDelta.x) * 0.5f;
        // Speeds come from covering 720 in the given time: 720 / 0.4 = 1800 on entry and 720 / 0.2
        // = 3600 on exit.
        fEnterSpeed = 720.0f / fEnterTime;
        fLeaveSpeed = 720.0f / fLeaveTime;
    }

    public void SetShowProps(Props p,int number = -1)
    {
        // A null prop closes the screen instead of queueing anything.
        if (p == null)
        {
            Close();
            return;
        }
        if (number != -1)
        {
            p.iCurrStack = number;
        }
        // A guide keyed by template id is tried only for ids of 100 or more. If the id is lower,
        // or that trigger returns false, the guide keyed by the item's big type is tried instead.
        if (p.iTempleteId < 100 || !Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EGetProps, string.Format("{0}", p.iTempleteId)))
        {
            Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EGetProps, string.Format("{0}", (int)p.iBigType));
        }

        Control.audioManager.PlaySound("ui/yx_huode");
        listShowProps.Add(new UIPropTipsItem.PropTip(p));

        // While a tip is showing, the item just waits in the queue.
        if (item == null)
        {
            CheckTheNext();
        }
    }

    public void CheckTheNext()
    {
        if (item != null)
        {
            item.Free();
            item = null;
        }

        if (listShowProps.Count > 0)
        {
            GameObject singleProp = GameObject.Instantiate(gainModel.gameObject);
            singleProp.gameObject.SetActive(true);
            singleProp.transform.SetParent(trans, false);
            item = new UIPropTipsItem(this, singleProp.transform);
            item.RectTrans.anchoredPosition = gainModel.anchoredPosition;
            item.SetAttr(listShowProps[0]);
            item.StartMove(fEnterSpeed, fLeaveSpeed);
            // The shown entry is removed only after it is displayed, so the queue stays first-in
            // first-out.
            listShowProps.RemoveAt(0);
        }
    }

    public override void Action()
    {
        if (item != null)
        {
            item.Action();
        }
    }

    public override void GUIEvent(int eventType)
    {

    }
}
