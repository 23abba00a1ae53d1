using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notice of one gained prop: it slides in from the right to its place, stays a moment, slides
/// out to the left, and then asks its screen for the next notice.
/// </summary>
public class UIPropTipsItem : UIBaseItem
{
    /// <summary>
    /// What a notice shows of a prop, kept apart from the prop, whose count may change later.
    /// </summary>
    public class PropTip
    {
        public int iTempleteId;
        public string strName;
        public string strIcon;
        public Texture2D tex;
        public int iCurrStack;
        public short Quality;

        public PropTip(Props prop)
        {
            iTempleteId = prop.iTempleteId;
            strName = prop.strName;
            strIcon = prop.strIcon;
            iCurrStack = prop.iCurrStack;
            Quality = prop.Quality;
        }
    }

    enum EStatus
    {
        ENone,
        EEnter,
        EStay,
        ELeave,
    }

    const float STAY_TIME = 1.5f;
    /// <summary>
    /// The notice starts and ends this far from its place, the width of the screen layout.
    /// </summary>
    const float MOVE_WIDTH = 720f;

    private RawImage rimag_icon;
    private Image quality_flag;
    private Text txt_name;
    private Text txt_number;

    private string strIcon;
    private EStatus status;
    private float fEnterSpeed;
    private float fLeaveSpeed;
    private float fStayTime;
    private Vector2 targetPos;

    public UIPropTipsItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        rimag_icon = GameTools.GetComponent<RawImage>(trans, "RImg_icon");
        quality_flag = GameTools.GetComponent<Image>(trans, "Img_quality_bg");
        txt_name = GameTools.GetComponent<Text>(trans, "Txt_mingcheng");
        txt_number = GameTools.GetComponent<Text>(trans, "Txt_number");
    }

    public void SetAttr(PropTip tip)
    {
        strIcon = tip.strIcon;
        rimag_icon.texture = Resource.GetIcon(strIcon, 60, 60);
        quality_flag.sprite = CommonTexture.QualityIcon[tip.Quality];
        txt_name.text = tip.strName;
        txt_number.text = string.Format("x{0}", tip.iCurrStack);
    }

    /// <summary>
    /// The notice's place is where it stands now; the speeds are in layout units per second.
    /// </summary>
    public void StartMove(float enter_speed, float leave_speed)
    {
        fEnterSpeed = enter_speed;
        fLeaveSpeed = leave_speed;
        targetPos = RectTrans.anchoredPosition;
        RectTrans.anchoredPosition = new Vector2(targetPos.x + MOVE_WIDTH, targetPos.y);
        status = EStatus.EEnter;
    }

    public override void Action()
    {
        Vector2 pos = RectTrans.anchoredPosition;
        switch (status)
        {
            case EStatus.EEnter:
                pos.x -= fEnterSpeed * Time.deltaTime;
                if (pos.x <= targetPos.x)
                {
                    pos.x = targetPos.x;
                    fStayTime = Time.time;
                    status = EStatus.EStay;
                }
                RectTrans.anchoredPosition = pos;
                break;
            case EStatus.EStay:
                if (Time.time - fStayTime >= STAY_TIME)
                {
                    status = EStatus.ELeave;
                }
                break;
            case EStatus.ELeave:
                pos.x -= fLeaveSpeed * Time.deltaTime;
                RectTrans.anchoredPosition = pos;
                if (pos.x <= targetPos.x - MOVE_WIDTH)
                {
                    status = EStatus.ENone;
                    ((GetPropTipsGUI)uiLayout).CheckTheNext();
                }
                break;
        }
    }

    /// <summary>
    /// The notice is a copy made for this prop, so it is destroyed with its icon.
    /// </summary>
    public override void Free()
    {
        Resource.FreeIcon(strIcon);
        trans.SetParent(null);
        Object.Destroy(gameObject);
    }
}
