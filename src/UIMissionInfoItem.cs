/*
 * Shows a mission list, one row per mission with its name and progress, placed through the
 * UILayoutGroup on the same object.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ComponentEngine;

public class UIMissionInfoItem : UIBaseItem
{
    UILayoutGroup missionLayoutGroup;
    List<UIMissionItem> missionItem;
    public UIMissionInfoItem(IGUI gui,Transform trans) : base(gui,trans)
    {
        GameTools.GetComponent<Text>(trans, UI_NAME.Txt_renwu).text = S._("任务");
        missionLayoutGroup = gameObject.GetComponent<UILayoutGroup>();
        missionItem = new List<UIMissionItem>();
    }

    /// <summary>
    /// A null list adds nothing; rows are appended to any already present, with progress written as
    /// current/needed, e.g. 3/5.
    /// </summary>
    public void Init(List<MissionItem> list)
    {
        if(list != null)
        {
            for(int i=0;i<list.Count;i++)
            {
                missionItem.Add(new UIMissionItem(uiLayout, missionLayoutGroup.AddItem().transform));
                missionItem[missionItem.Count - 1].Modify(list[i].strName, string.Format("{0}/{1}", list[i].iCurrValue, list[i].iNeedValue));
            }
        }
    }
}
