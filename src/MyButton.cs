/*
 * Draws an immediate-mode GUI button from two textures and reports presses, testing the pointer
 * against a circle inscribed in the button's rect. A normal button shows its pressed texture while
 * held. A choice button flips between open and closed status on release and draws according to
 * that status. A null-type button draws nothing while enabled. Update reads touches through
 * UpdateMobile, and UpdatePc does the same for the mouse; with needTouchClick set, a held press
 * reports again every TOUCH_CLICK_INTER seconds. isClick marks a press that began on the button
 * and is shared by the update and Draw methods.
 */
using UnityEngine;

public class MyButton
{
    //处理触摸事件每次在Up和Down间的间隔，会当做一次点击事件
    private const float TOUCH_CLICK_INTER = 0.18f;
    //点击本身的状态，不变
    public static int TYPE_NORMAL = 0;
    //点击改变状态
    public static int TYPE_CHOICE = 1;
    //点击无响应
    public static int TYPE_NULL = 2;

    public static int STATUS_OPEN = 1;
    public static int STATUS_CLOSE = 2;

    private GUIStyle style;
    private int type;
    /// <summary>
    /// STATUS_OPEN or STATUS_CLOSE. Only choice buttons toggle it on release and draw according to
    /// it.
    /// </summary>
    private int status;
    private int fontSize;

    private Texture2D upImage;
    private Texture2D downImage;

    private bool isEnable;
    /// <summary>
    /// True from a press that began on the button until its release. While it is set, Draw shows
    /// downImage for normal buttons.
    /// </summary>
    private bool isClick;
    private float fStartTime;
    /// <summary>
    /// Whether fStartTime holds the start of the current hold. It is cleared on each new press so
    /// the repeat timer restarts.
    /// </summary>
    private bool hadRecordTouchTime = false;
    //使用touch的手机上面是否可以像使用Mouse一样
    public bool needTouchClick = false;

    private Vector2 pivot;
    //type 决定点击后是否图片一直保持点击后的样子
    public MyButton(int btnType, Texture2D upImg, Texture2D downImg, bool needTouchClick = false)
    {
        type = btnType;
        upImage = upImg;
        downImage = downImg;
        status = STATUS_OPEN;
        isEnable = true;
        isClick = false;
        this.needTouchClick = needTouchClick;
    }

    public void SetTex(Texture2D upImg, Texture2D downImg)
    {
        upImage = upImg;
        downImage = downImg;
    }

    public void SetEnable(bool ok)
    {
        isEnable = ok;
    }

    public void SetStatus(bool status)
    {
        if (status)
        {
            this.status = STATUS_OPEN;
        }
        else
        {
            this.status = STATUS_CLOSE;
        }
    }

    /// <summary>
    /// Returns true on a press frame or a repeat, and a disabled button never reports. Mouse input
    /// goes only through UpdatePc, which this method does not call.
    /// </summary>
    public bool Update(Rect rect)
    {
        if (isEnable)
        {
            return UpdateMobile(rect);
        }
        return false;
    }

    private bool IsPointInCircleRect(Rect rect, Vector2 point)
    {
        // The circle's centre is the rect centre and its radius is half the width. For rect (0, 0,
        // 100, 60) the centre is (50, 30), and a point must be less than 50 from it. pivot is
        // overwritten on every call.
        pivot.x = rect.x + rect.width * 0.5f;
        pivot.y = rect.y + rect.height * 0.5f;
        return Vector2.Distance(point, pivot) < rect.width * 0.5f;
    }

    public bool UpdatePc(Rect rect)
    {
        bool hadDown = false;
        Vector2 pos = Control.inputManager.ScaledScreenMousePosition;
        // A press inside starts a click and reports once; a press outside clears any earlier
        // click.
        if (Control.inputManager.GetMouseButtonDown(0))
        {
            if (IsPointInCircleRect(rect, pos))
            {
                isClick = true;
                hadDown = true;
                hadRecordTouchTime = false;
            }
            else
            {
                isClick = false;
            }
        }
        else if (Control.inputManager.GetMouseButtonUp(0))
        {
            // A choice button toggles on release only if the press began on it and the pointer is
            // still over it.
            if (isClick && IsPointInCircleRect(rect, pos) && type == TYPE_CHOICE)
            {
                status = (status == STATUS_OPEN) ? STATUS_CLOSE : STATUS_OPEN;
            }
            hadRecordTouchTime = false;
            isClick = false;
        }
        else if (Control.inputManager.GetMouseButton(0))
        {
            if (needTouchClick && isClick)
            {
                if (!hadRecordTouchTime)//第一次记录时间
                {
                    fStartTime = Time.time;
                    hadRecordTouchTime = true;
                }
                // With the 0.18 s interval, holding for 0.5 s reports at about 0.18 s and 0.36 s
                // after the hold was first seen, and each report restarts the timer.
                if ((Time.time - fStartTime) >= TOUCH_CLICK_INTER)
                {
                    fStartTime = Time.time;
                    hadDown = true;
                }
            }
        }
        return hadDown;
    }

    public bool UpdateMobile(Rect rect)
    {
        bool hadDown = false;
        int count = Control.inputManager.GetTouchCount();
        if (count > 0)
        {
            // Stays true unless some touch over the button is beginning, moving or still.
            bool needUp = true;
            for (int i = 0; i < count; i++)
            {
                Touch touch = Control.inputManager.GetTouch(i);
                Vector2 pos = Control.inputManager.GetScaledTouchPos(i);
                if (IsPointInCircleRect(rect, pos))
                {
                    switch (touch.phase)
                    {
                        case TouchPhase.Began:
                            // A new finger landing while a press is already held does not report a
                            // second press.
                            if (!isClick)
                            {
                                isClick = true;
                                hadDown = true;
                                hadRecordTouchTime = false;
                            }
                            needUp = false;
                            break;
                        case TouchPhase.Ended:
                            // A touch ending over the button re-enables it, and this does not
                            // count as keeping the button held.
                            isEnable = true;
                            break;
                        case TouchPhase.Moved:
                        case TouchPhase.Stationary:
                            if (needTouchClick && isClick)
                            {
                                if (!hadRecordTouchTime)//第一次记录时间
                                {
                                    fStartTime = Time.time;
                                    hadRecordTouchTime = true;
                                }
                                if ((Time.time - fStartTime) >= TOUCH_CLICK_INTER)
                                {
                                    fStartTime = Time.time;
                                    hadDown = true;
                                }
                            }
                            needUp = false;
                            break;
                    }
                }
            }
            // No touch over the button was beginning, moving or still, so this is treated as a
            // release; a choice button toggles only when a press on it is released.
            if (needUp && isClick)
            {
                isClick = false;
                if (type == TYPE_CHOICE)
                {
                    status = (status == STATUS_OPEN) ? STATUS_CLOSE : STATUS_OPEN;
                }
            }
        }
        else
        {
            // With no touches at all the click is dropped, and a choice button does not toggle.
            isClick = false;
        }
        return hadDown;
    }

    public void Draw(Rect rect, string strContent)
    {
        if (isEnable)
        {
            if (type == TYPE_NORMAL)
            {
                if (isClick)
                {
                    GUI.DrawTexture(rect, downImage);
                }
                else if (upImage) 
                { 
                    GUI.DrawTexture(rect, upImage); 
                }
                if ((strContent != null) && (style != null))
                {
                    // Centres the label by treating each character as fontSize wide. A width of
                    // 200, 4 characters and fontSize 20 give x = rect.x + 60.
                    float x = rect.x + ((rect.width - strContent.Length * fontSize) / 2.0f);
                    float y = rect.y + ((rect.height - fontSize) / 2.0f);

                    GUI.Label(new Rect(x, y, rect.width, rect.height), strContent, style);
                }
            }
            else if (type == TYPE_CHOICE)
            {
                if (status == STATUS_OPEN)
                {
                    GUI.DrawTexture(rect, upImage);
                }
                else
                {
                    GUI.DrawTexture(rect, downImage);
                }
            }
        }
        else
        {
            // A disabled button always shows upImage, whatever its type or status.
            GUI.DrawTexture(rect, upImage);

            if ((strContent != null) && (style != null))
            {
                float x = rect.x + ((rect.width - strContent.Length * fontSize) / 2.0f);
                float y = rect.y + ((rect.height - fontSize) / 2.0f);

                GUI.Label(new Rect(x, y, rect.width, rect.height), strContent, style);
            }
        }
    }

    public void Free()
    {
        upImage = null;
        downImage = null;
    }
}
