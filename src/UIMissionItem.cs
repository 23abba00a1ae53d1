/*
 * Mission scroll entry that shows a name on the item's own Text component and progress on a child
 * Text; Modify overwrites both strings.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 任务的滚动条项
/// </summary>
public class UIMissionItem : UIBaseItem
{
    private Text txt_name;
    private Text txt_progress;

    public UIMissionItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        // The name Text must sit on the item's root object itself, not on a child.
        this.txt_name = this.gameObject.GetComponent<Text>();
        this.txt_progress = GameTools.GetComponent<Text>(trans, "Txt_progress");
    }

    public void Modify(string name, string progress)
    {
        txt_name.text = name;
        this.txt_progress.text = progress;
    }
}
