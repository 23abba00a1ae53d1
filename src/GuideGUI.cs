/*
 * Shows a guide overlay: four mask panels surround a highlighted rectangle, with a text, an arrow
 * and a confirm button. The constructor parses parms, where index 1 is the text, indexes 2 to 4
 * are rects written as "x,y,w,h", and index 5 is the arrow flag. Init looks up the images and
 * calls InitMarskWindow, which lays everything out on a 720 by 1280 canvas. The confirm button
 * sets MySceneManager.isTouchGUIButton and closes the screen.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GuideGUI : IGUI
{
    private string strDes = string.Empty;
    Text txt_des;

    protected Image windowLeft;
    protected Image windowRight;
    protected Image windowTop;
    protected Image windowButtom;
    protected Image img_exit_area;
    protected Image img_flag;

    protected Button btn_ok;
    protected Text txt_btn_ok;
    protected RectTransform rt_BtnOk;

    Rect rect_des;
    Rect rect_btn;
    Rect rect_area;
    Rect rect_flag;

    int flag;

    CanvasScaler canvasScaler;
    RectTransform canvasRt;


    public GuideGUI(string[] parms)
    {
        // Null parms leaves an empty text and zero rects. Otherwise at least six entries are
        // needed; parms[0] is not read.
        if (parms == null)
            return;
        strDes = parms[1];
        rect_des = StringToRect(parms[2]);
        rect_area = StringToRect(parms[3]);
        rect_flag = StringToRect(parms[4]);
        flag = int.Parse(parms[5]);
    }

    /// <summary>
    /// Null or "-1" gives a zero rect. For example, "100,200,50,60" gives x = 100 * Utils.adjustor,
    /// y = 200, width = 50 and height = 60; only x is scaled.
    /// </summary>
    Rect StringToRect(string parm)
    {
        Rect rect = new Rect(0, 0, 0, 0);
        if (parm == null || parm == "-1")
            return rect;
        string[] split = parm.Split(',');
        rect.x = float.Parse(split[0]) * Utils.adjustor ;
        rect.y = float.Parse(split[1]);
        rect.width = float.Parse(split[2]);
        rect.height = float.Parse(split[3]);
        return rect;

    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_GuildGUI;
        canvasScaler = trans.GetComponent<CanvasScaler>();
        canvasRt = canvasScaler.GetComponent<RectTransform>();
        img_flag = GameTools.GetComponent<Image>(trans, "Img_zhiyinjiantou");
        windowLeft = GameTools.GetComponent<Image>(trans, "Img_left_mark");
        windowRight = GameTools.GetComponent<Image>(trans, "Img_right_mark");
        windowButtom = GameTools.GetComponent<Image>(trans, "Img_buttom_mark");
        windowTop = GameTools.GetComponent<Image>(trans, "Img_top_mark");
        img_exit_area = GameTools.GetComponent<Image>(trans, "Img_gaoliangkuang");

        btn_ok = GameTools.GetComponent<Button>(trans, "Btn_tongguanjiangli");
        txt_btn_ok = btn_ok.GetComponentInChildren<Text>();
        txt_btn_ok.text = S._("我知道了");

        txt_des = GameTools.GetComponent<Text>(trans, "Txt_yindaowenzi");
        txt_des.text = strDes;

        btn_ok.onClick.AddListener(() =>
        {
            MySceneManager.isTouchGUIButton = true;
            GUIEvent(GData.EVENT_CLOSE_GUI);
        });

        rt_BtnOk = btn_ok.GetComponent<RectTransform>();
        rect_btn = new Rect(0, 0, rt_BtnOk.sizeDelta.x, rt_BtnOk.sizeDelta.y);

        InitMarskWindow();
    }

    /// <summary>
    /// Insets are measured from the parent's left and top edges, so rect.y counts down from the
    /// top.
    /// </summary>
    protected void SetInsetAndSize(RectTransform rectTransform, Rect rect)
    {
        
        rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, rect.x, rect.width);
        rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, rect.y, rect.height);
    }
    protected void InitMarskWindow()
    {
        // For an area of (100, 300, 200, 100): left covers x 0 to 100 at full height. Right starts
        // at x 300, is 420 wide, and spans y 300 to 400. windowTop starts at x 100, is 620 wide,
        // and covers y 400 to 1280. windowButtom has the same x and width and covers y 0 to 300.
        Rect left = new Rect(0, 0, rect_area.x, 1280);
        Rect right = new Rect(rect_area.x + rect_area.width, rect_area.y, 720 - rect_area.x - rect_area.width, rect_area.height);
        Rect top = new Rect(rect_area.x, rect_area.y + rect_area.height,720-left.width, 1280 - rect_area.y - rect_area.height);
        Rect bottom = new Rect(rect_area.x, 0, 720-left.width, rect_area.y);
        
        SetInsetAndSize(windowLeft.rectTransform, left);
        SetInsetAndSize(windowRight.rectTransform, right);
        SetInsetAndSize(windowTop.rectTransform, top);
        SetInsetAndSize(windowButtom.rectTransform, bottom);
        SetInsetAndSize(img_exit_area.rectTransform, rect_area);
        SetInsetAndSize(img_flag.rectTransform, rect_flag);
       


        // The text box is at least 30 high.
        if (rect_des.height < 30)
        {
            rect_des.height = 30;
        }
        
        // The text box is never narrower than the text's current width.
        if (txt_des.rectTransform.sizeDelta.x > rect_des.width)
        {
            rect_des.width = txt_des.rectTransform.sizeDelta.x;
        }
        SetInsetAndSize(txt_des.rectTransform, rect_des);

        // The button is centred horizontally: a width of 200 gives x = 260. It sits 50 below the
        // text box.
        rect_btn.x = (720 - rect_btn.width) * 0.5f;
        rect_btn.y = rect_des.y + rect_des.height + 50;
        SetInsetAndSize(rt_BtnOk, rect_btn);

        // A flag of 1 flips the arrow vertically.
        if (flag == 1)
        {
            img_flag.rectTransform.localScale = new Vector3(1, -1, 1);
        }
    }

    public override void GUIEvent(int eventType)
    {
        Control.audioManager.PlaySound("ui/yx_anniu");
        switch (eventType)
        {
            case GData.EVENT_CLOSE_GUI:
                Control.guiManager.CloseGUI(iUiId);
                break;
        }
    }
};
