using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One chapter in the archive list: its name and the button that enters it. A chapter that is
/// not open yet stays in the list but cannot be pressed.
/// </summary>
public class UIChapterItem : UIBaseItem
{
    private Text txt_name;
    private Button btn_click;

    public UIChapterItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        txt_name = GameTools.GetComponent<Text>(trans, "Txt_zhangjie");
        btn_click = GameTools.GetComponent<Button>(trans, "Btn_click");
    }

    /// <summary>
    /// Whether the chapter can be pressed; the row itself stays shown either way.
    /// </summary>
    public override bool Enable
    {
        get
        {
            return btn_click.enabled;
        }
        set
        {
            btn_click.enabled = value;
        }
    }

    public void SetTxt(string name)
    {
        txt_name.text = name;
    }

    public void AddOnClickListen(UnityEngine.Events.UnityAction action)
    {
        // The cell may be reused for another chapter, so only the latest action is kept.
        btn_click.onClick.RemoveAllListeners();
        btn_click.onClick.AddListener(action);
    }
}
