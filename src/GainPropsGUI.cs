/*
 * Shows the items just received in rows of at most five, built from a private copy of the caller's
 * PropTip list. Init loads textures for entries with a template id of 4 or more and draws the
 * others from the CommonTexture.EconomicIcon sprite table. It then builds the rows with nested
 * layout groups. Close frees each texture that was loaded.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GainPropsGUI : IGUI
{
    const int MAX_HORIZONTAL_COUNT = 5;
    List<UIPropTipsItem.PropTip> listShowProps;
    RectTransform gainModel;
    VerticalLayoutGroup propsGroup;
    UILayoutGroup verticalGroup;

    Button btn_queren;

    /// <summary>
    /// The list is copied, so later changes to the caller's list do not change what is shown. The
    /// argument must not be null.
    /// </summary>
    public GainPropsGUI(List<UIPropTipsItem.PropTip> list)
    {
        listShowProps = new List<UIPropTipsItem.PropTip>();
        for (int i = 0;i < list.Count;i++)
        {
            listShowProps.Add(list[i]);
        }
    }

    void LoadIcon()
    {
        for (int i = 0; i < listShowProps.Count; i++)
        {
            // Template ids 0 to 3 index CommonTexture.EconomicIcon in Init, so no texture is
            // loaded for them.
            if (listShowProps[i].iTempleteId < 4)
            {
                continue;
            }
            listShowProps[i].tex = Resource.GetIcon(listShowProps[i].strIcon, 60, 60);
        }
    }

    public override void Init()
    {
        iUiId = GUIDef.GUI_GainPropsGUI;
        propsGroup = GameTools.GetComponent<VerticalLayoutGroup>(trans, "PropsList");
        verticalGroup = GameTools.GetComponent<UILayoutGroup>(trans, "PropsList");
        btn_queren = GameTools.GetComponent<Button>(trans, "Btn_queren");
        btn_queren.onClick.AddListener(() => GUIEvent(GData.EVENT_CLOSE_GUI) );

        LoadIcon();

        // More than five items means more than one row, so the rows are anchored to the lower
        // centre.
        if (listShowProps.Count > MAX_HORIZONTAL_COUNT)
        {
            propsGroup.childAlignment = TextAnchor.LowerCenter;
        }
        // The first row is created before the loop, so an empty list still produces one empty row.
        GameObject singleGroup = verticalGroup.AddItem();
        UILayoutGroup horizontalGroup = singleGroup.GetComponent<UILayoutGroup>();
        UIPackagePropItem itemBase;
        int times = 0;
        for (int i = 0; i < listShowProps.Count; i++)
        {
            // times counts the items in the current row. With 7 items, items 1 to 5 fill row one;
            // at i = 5, times is 5, so a new row takes items 6 and 7.
            if (times >= MAX_HORIZONTAL_COUNT)
            {
                singleGroup = verticalGroup.AddItem();
                horizontalGroup = singleGroup.GetComponent<UILayoutGroup>();
                times = 0;
            }
            itemBase = new UIPackagePropItem(this, horizontalGroup.AddItem().transform);
            itemBase.Active();
            itemBase.SetIsLock(false);
            itemBase.SetIsNew(false);
            if (listShowProps[i].iTempleteId < 4)
            {
                itemBase.SetSpriteIcon(CommonTexture.EconomicIcon[listShowProps[i].iTempleteId]);
            }
            else
            {
                itemBase.SetIcon(listShowProps[i].tex);
            }
            itemBase.SetNumber(listShowProps[i].iCurrStack,false);
            // Quality is used directly as the index into QualityIcon.
            itemBase.SetQualityIcon(CommonTexture.QualityIcon[listShowProps[i].Quality]);
            times += 1;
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

    public override void Close()
    {
        for (int i = 0; i < listShowProps.Count; i++)
        {
            // Only entries that received a texture are freed, matching the entries LoadIcon
            // filled.
            if (listShowProps[i].tex != null)
                Resource.FreeIcon(listShowProps[i].strIcon);
        }
    }
}
