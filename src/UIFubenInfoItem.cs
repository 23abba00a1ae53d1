/*
 * Drives the scene HUD: the player attribute bar, a slide-out consumables panel whose items are
 * dragged into quick-use slots, monster and fight detail popups, buff icons, the minimap header
 * and a special-skill targeting mode. The constructor looks up child widgets and hooks callbacks.
 * InitAttr must run after it to bind the current player's attributes and fill the quick-use slots
 * from PropsManager. Action does the per-frame work: it animates the panel between states, closes
 * popups on outside clicks, defers to the fight view while that is open, and otherwise resolves
 * special-skill taps by raycasting into the scene. Several widgets and the panel state are static
 * so the static OnSpecialElem can reach them, so the most recently constructed instance owns them.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using ComponentEngine;
using UnityEngine.UI;

public class UIFubenInfoItem:UIBaseItem
{
    /// <summary>
    /// Slide state of the consumables panel: EOpening and ECloseing are the animated phases Action
    /// advances, EOpen and EClose are the rest states it settles in, and ENone is the initial
    /// value, under which no slide runs.
    /// </summary>
    public enum EState
    {
        ENone,
        EOpening,
        ECloseing,
        EOpen,
        EClose
    }
    /// <summary>
    /// Seconds one panel slide takes; Action divides elapsed time by it.
    /// </summary>
    private const float MOVE_TIME = 2f;
    UIPlayerMainAttrItem playerMainAttrItem;
    UIMissionInfoItem missionInfoItem;
    Toggle togMissionFlag;
    /// <summary>
    /// Static, like the panel state, the special-skill widgets and canEquipPropsItem, so the static
    /// OnSpecialElem can close the panel; each construction overwrites them.
    /// </summary>
    static Toggle togPropsFlag;
    public static UICanEquipPropsItem canEquipPropsItem;
    UIEquipPropItem[] currEquipProps;
    Text txt_layerName;
    Button minimap;
    Image img_minimap_bg;
    static EState status;
    /// <summary>
    /// Slide start position, end position (fEnnY) and start time, captured by OnTogPropsChanged and
    /// read by Action's interpolation.
    /// </summary>
    float fStartY;
    float fStartTime;
    float fEnnY;
    public UIFightInfoItem fightInfoItem;
    UIMonsterInfoItem monsterInfoItem;
    /// <summary>
    /// Raycast layer mask with bits for layers 10, 14 and 18; special-skill taps only hit colliders
    /// on those layers.
    /// </summary>
    int touch_hit_layer = 1 << 10 | 1 << 14 | 1 << 18;
    float fOrigionY;
    DragDropController dragDropController;
    UILayoutGroup equipPropsLayout;
    UILayoutGroup skillElemLayout;
    List<UISkillElemItem> skillElemList;
    Transform mapContent;
    static Button btn_cancel_special_skill;
    static Transform special_module;
    static Text txt_special_skill_des;
    /// <summary>
    /// Countdown of mouse releases, set by OpenMonsterInfo so that the release that opened the
    /// popup does not close it.
    /// </summary>
    int iOpenMonsterInfoItemFrame;
    float per;
    public UIFubenInfoItem(IGUI gui,Transform trans):base(gui,trans)
    {
        equipPropsLayout = GameTools.GetComponent<UILayoutGroup>(trans, UI_NAME.Equip_Props);
        dragDropController = trans.GetComponent<DragDropController>();
        playerMainAttrItem = new UIPlayerMainAttrItem(gui, trans);
        monsterInfoItem = new UIMonsterInfoItem(gui, trans.FindChild(UI_NAME.MonsterInfo));
        // Both popups start hidden; OpenMonsterInfo and OpenFightInfo show them.
        monsterInfoItem.Enable = false;
        fightInfoItem = new UIFightInfoItem(gui, trans.FindChild(UI_NAME.FightInfo));
        fightInfoItem.Enable = false;
        missionInfoItem = new UIMissionInfoItem(gui, trans.FindChild(UI_NAME.Mission_Module));
        togMissionFlag = GameTools.GetComponent<Toggle>(trans, UI_NAME.Tg_gjl_renwusuohui);
        togMissionFlag.gameObject.SetActive(false);
        togPropsFlag = GameTools.GetComponent<Toggle>(trans, UI_NAME.Tg_gjl_zankai);
        // Flipping this toggle, by the user or by code setting isOn, starts a panel slide through
        // OnTogPropsChanged.
        togPropsFlag.onValueChanged.AddListener(OnTogPropsChanged);
        canEquipPropsItem = new UICanEquipPropsItem(uiLayout, trans.FindChild(UI_NAME.Props_module));
        canEquipPropsItem.DragDropController = dragDropController;
        fOrigionY = canEquipPropsItem.PosY;
        // The controller reports drag start and drop back here; OnBeginDrag and OnDrop move
        // consumables into quick-use slots.
        dragDropController.onBeginDrag = OnBeginDrag;
        dragDropController.onDrop = OnDrop;
        special_module = GameTools.GetComponent<Transform>(trans, UI_NAME.Special_skill);
        btn_cancel_special_skill = GameTools.GetComponent<Button>(special_module, UI_NAME.Btn_cancel);
        btn_cancel_special_skill.GetComponentInChildren<Text>().text = S._("取消");
        txt_special_skill_des = GameTools.GetComponent<Text>(special_module, "Txt_des");
        // The flag tells Action that this release hit a GUI button, so the same click is not also
        // taken as a scene target; OnSpecialElem with -1 then leaves targeting mode.
        btn_cancel_special_skill.onClick.AddListener(() => { MySceneManager.isTouchGUIButton = true; OnSpecialElem(-1, 0, string.Empty); });

        special_module.gameObject.SetActive(false);

        txt_layerName = GameTools.GetComponent<Text>(trans, UI_NAME.Txt_xaoiditumingcheng);
        img_minimap_bg = GameTools.GetComponent<Image>(trans, UI_NAME.Img_xiaoditu);
        minimap = GameTools.GetComponent<Button>(trans, UI_NAME.MiniMap);
        // Cleared first so that rebuilding on the same transform does not stack open-map handlers.
        minimap.onClick.RemoveAllListeners();
        minimap.onClick.AddListener(() => {
            uiLayout.GUIEvent((int)UILayout.EEvent.EOpeWholeMap);
        });

        skillElemLayout = GameTools.GetComponent<UILayoutGroup>(trans, UI_NAME.Elem_List);
        skillElemList = new List<UISkillElemItem>();
    }
    /// <summary>
    /// Keeps one buff icon per iAffairRefid in step with the player's effects. On add, effects with
    /// no texture (TexId &lt;= 0) get no icon, a repeat of a known id only updates its count from
    /// OverlayTime, and a new id gets a fresh item from skillElemLayout. On remove, the first
    /// matching icon is freed and dropped; an unknown id is ignored.
    /// </summary>
    void OnElemModify(ElemImplement elem, bool add)
    {
        if (add)
        {
            if (elem.TexId <= 0)
                return;
            if (skillElemList.Count > 0)
            {
                for (int i = 0; i < skillElemList.Count; i++)
                {
                    if (skillElemList[i].iElemId == elem.iAffairRefid)
                    {
                        skillElemList[i].ModifyCount(elem.OverlayTime);
                        return;
                    }
                }
            }
            UISkillElemItem item = new UISkillElemItem(skillElemLayout.AddItem().transform);
            item.InitAttr(elem.iAffairRefid, Resource.GetResourceName(elem.TexId), elem.OverlayTime);
            skillElemList.Add(item);
        }
        else
        {
            if(skillElemList.Count> 0)
            {
                for (int i = 0; i < skillElemList.Count; i++)
                {
                    if (skillElemList[i].iElemId == elem.iAffairRefid)
                    {
                        skillElemList[i].Free();
                        skillElemList.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
    public void ModifyLayerName(string name)
    {
        txt_layerName.text = name;
    }

    /// <summary>
    /// Must follow construction: binds the attribute view, subscribes OnElemModify and
    /// OnAddConsumable, and builds one quick-use slot per child of equipPropsLayout from the saved
    /// template list. For example, with four slots and saved ids {101, 0}, slot 0 is bound to
    /// template 101 and slots 1 to 3 are marked unused.
    /// </summary>
    public void InitAttr()
    {
        playerMainAttrItem.InitAttr(PlayerManager.currPlayerFightAttr);
        missionInfoItem.Enable = false;

        PlayerManager.currPlayerFightAttr.onElemModify = OnElemModify;

        canEquipPropsItem.InitAttr();
        canEquipPropsItem.onAddConsumable = OnAddConsumable;
        int len = equipPropsLayout.AllItem.Length;
        currEquipProps = new UIEquipPropItem[len];
        int[] templateIds = PropsManager.GetCurrEquipPropList();
        for (int i = 0; i < equipPropsLayout.AllItem.Length; i++)
        {
            currEquipProps[i] = new UIEquipPropItem(uiLayout,equipPropsLayout.AllItem[i].transform,true);
            if (templateIds.Length <= i || templateIds[i] <= 0)
                currEquipProps[i].Nonuse();
            else
            {
                UICanEquipPropsItem.Consumable consumable = canEquipPropsItem.GetConsumable(templateIds[i]);
                if (consumable == null)
                    consumable = new UICanEquipPropsItem.Consumable(PropsManager.CreateProps(templateIds[i]), 0);
                SetCurrEquipProps(currEquipProps[i], consumable);
            }
        }
        // Leaves the panel hidden and the toggle off before the drag areas are recomputed.
        canEquipPropsItem.Enable = false;
        togPropsFlag.isOn = false;
        dragDropController.ModifyArea();
    }
    /// <summary>
    /// Shows or hides the minimap header widgets together; the draw area is only set up when they
    /// are shown.
    /// </summary>
    public void InitMiniMapInfo(bool ok)
    {
        txt_layerName.gameObject.SetActive(ok);
        img_minimap_bg.gameObject.SetActive(ok);
        minimap.gameObject.SetActive(ok);
        if (ok)
            SceneLayout.InitDrawArea(uiLayout.Canvas, minimap.GetComponent<RectTransform>(), null, true);
    }
    /// <summary>
    /// True while any overlay is up: the monster popup, the fight view, the consumables panel or
    /// the special-skill bar.
    /// </summary>
    public bool HadOpenInfoItem()
    {
        return monsterInfoItem.Enable || fightInfoItem.Enable || canEquipPropsItem.Enable || special_module.gameObject.activeSelf;
    }
    /// <summary>
    /// Releases the buff icons and the panel and attribute sub-views; the monster popup and fight
    /// view are freed in Action and EndBattle.
    /// </summary>
    public override void Free()
    {
        if(skillElemList.Count > 0)
        {
            for (int i=0;i<skillElemList.Count;i++)
            {
                skillElemList[i].Free();
            }
        }
        canEquipPropsItem.Free();
        playerMainAttrItem.Free();
    }
    /// <summary>
    /// Starts a slide of Height units from the current PosY, up when opening and down when closing.
    /// The toggle is disabled until Action finishes the slide, so it cannot be flipped
    /// mid-animation. Opening enables the panel at once, while closing leaves it enabled until the
    /// slide ends.
    /// </summary>
    void OnTogPropsChanged(bool ok)
    {
        if(ok)
        {
            canEquipPropsItem.Enable = true;
            status = EState.EOpening;
            fStartY = canEquipPropsItem.PosY;
            fEnnY = fStartY + canEquipPropsItem.Height;
            fStartTime = Time.time;
        }
        else
        {
            status = EState.ECloseing;
            fStartY = canEquipPropsItem.PosY;
            fEnnY = fStartY - canEquipPropsItem.Height;
            fStartTime = Time.time;
        }
        togPropsFlag.enabled = false;
    }
    public override void Action()
    {
        switch(status)
        {
            case EState.EOpening:
            case EState.ECloseing:
                {
                    // per runs from 0 to 1 over MOVE_TIME seconds; the slide ends once it
                    // reaches 1.
                    per = (Time.time - fStartTime) / MOVE_TIME;
                    // Once elapsed time reaches MOVE_TIME the panel snaps to its end position and
                    // the toggle is re-enabled, and a closed panel is also disabled. Before that
                    // PosY is interpolated: start 0, Height 200 and 0.5 s into an opening give per
                    // 0.25 and PosY 50.
                    if (per >= 1)
                    {
                        if (status == EState.ECloseing)
                        {
                            canEquipPropsItem.Enable = false;
                            status = EState.EClose;
                        }
                        else
                            status = EState.EOpen;
                        togPropsFlag.enabled = true;
                        canEquipPropsItem.PosY = fEnnY;
                    }
                    else
                    {
                        canEquipPropsItem.PosY = Mathf.Lerp(fStartY, fEnnY, per);
                    }
                }
                break;
        }
        // A release outside the fully open panel closes it; setting isOn fires
        // OnTogPropsChanged(false), which starts the closing slide. Releases during a slide are
        // ignored here.
        if (canEquipPropsItem.Enable && status == EState.EOpen && Control.inputManager.GetMouseButtonUp(0))
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(canEquipPropsItem.RectTrans, Control.inputManager.MousePosition, null))
                togPropsFlag.isOn = false;
        }
        // OpenMonsterInfo sets the counter to 1, so the first release only brings it to 0; from
        // the second release on, one outside the popup frees and hides it.
        if (monsterInfoItem.Enable && Control.inputManager.GetMouseButtonUp(0))
        {
            iOpenMonsterInfoItemFrame--;
            if(iOpenMonsterInfoItemFrame<0 && !RectTransformUtility.RectangleContainsScreenPoint(monsterInfoItem.RectTrans, Control.inputManager.MousePosition, null))
            {
                monsterInfoItem.Free();
                monsterInfoItem.Enable = false;
            }
        }
        // While the fight view is open it takes the rest of the per-frame work, and special-skill
        // taps are not processed.
        if (fightInfoItem.Enable)
        {
            fightInfoItem.Action();
            return;
        }
        // Targeting mode is active while curr_special_elem_id is non-negative, and each release is
        // resolved against the scene.
        if(curr_special_elem_id>=0 && Control.inputManager.GetMouseButtonUp(0))
        {
            // The cancel button's handler sets this flag; consuming it here keeps that click from
            // also picking a target.
            if(MySceneManager.isTouchGUIButton)
            {
                MySceneManager.isTouchGUIButton = false;
                return;
            }
            // Casts from the main camera through the pointer against touch_hit_layer and maps the
            // hit point to a navigation node; misses and points with no node do nothing.
            ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, touch_hit_layer))
            {
                NavNode node = MySceneManager.currSceneLayout.GetNavNodeInPos(hit.point);
                if (node == null)
                    return;
                switch(curr_special_elem_id)
                {
                    // A chest target fires the node's trigger, spends elem_comsume energy and
                    // leaves targeting mode; any other node shows a prompt and stays in the mode.
                    case MySceneManager.OPEN_CHEST: //宝箱
                        if(node.Trigger != null && node.Trigger is ChestsTrigger)
                        {
                            node.Trigger.OnTrigger(node.unitCore);
                            PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurEnergy, -elem_comsume, false);
                            OnSpecialElem(-1, 0, string.Empty);
                        }
                        else
                            Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new NormalPromptMsg(S._("请选择一个宝箱"), Color.red));
                        break;
                    // Moves the player only onto an EBlank node, setting the position between the
                    // two FadeInOut calls, then spends energy and ends targeting; otherwise a
                    // prompt is shown.
                    case MySceneManager.ASSIGN_TRANSFER: //传送
                        if(node.State == ENodeStatus.EBlank)
                        {
                            Control.mySceneManager.FadeInOut(false);
                            PlayerManager.currPlayerPos.CurrPosition = node.pos;
                            Control.mySceneManager.FadeInOut(true);
                            PlayerManager.currPlayerFightAttr.ChangeAttribute(EnumAttrType.iCurEnergy, -elem_comsume, false);
                            OnSpecialElem(-1, 0, string.Empty);
                        }
                        else
                            Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new NormalPromptMsg(S._("请选择一个合法的位置"), Color.red));
                        break;
                }
            }
        }
    }
    /// <summary>
    /// Shared targeting state: the active special skill id, -1 for none, and its energy cost, set
    /// by OnSpecialElem and read by Action.
    /// </summary>
    static int curr_special_elem_id = -1;
    static int elem_comsume;
    /// <summary>
    /// Enters targeting mode for a skill, or leaves it with id -1. The bar and its description are
    /// shown only for positive ids, and a fully open consumables panel is closed so it does not
    /// cover the scene.
    /// </summary>
    public static void OnSpecialElem(int id,int energy,string des)
    {
        curr_special_elem_id = id;
        elem_comsume = energy;
        txt_special_skill_des.text = des;
        special_module.gameObject.SetActive(id>0);
        if(id>0 && canEquipPropsItem.Enable && status == EState.EOpen)
        {
            togPropsFlag.isOn = false;
        }
    }
    /// <summary>
    /// Shows the monster popup for a unit, arms the one-release delay that Action counts down, and
    /// reports the opening to the guide manager.
    /// </summary>
    public void OpenMonsterInfo(DomeUnitCore unit)
    {
        monsterInfoItem.Enable = true;
        iOpenMonsterInfoItemFrame = 1;
        monsterInfoItem.InitAttr(unit);
        Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, ((int)UI_GUID.EMonsterInfo).ToString(), null);
    }
    /// <summary>
    /// Shows the fight view for a unit; while it is enabled, Action defers to it until EndBattle.
    /// </summary>
    public void OpenFightInfo(DomeUnitCore unit)
    {
        fightInfoItem.Enable = true;
        fightInfoItem.InitAttr(unit);
        Control.myGuideManager.TriggerGuide(MyGuide.ETrigger.EOpenGUI, ((int)UI_GUID.EFightInfo).ToString(), null);
    }
    /// <summary>
    /// Does nothing unless the fight view is open; otherwise frees and hides it and frees every
    /// buff icon.
    /// </summary>
    public void EndBattle()
    {
        if (!fightInfoItem.Enable)
            return;
        fightInfoItem.Free();
        fightInfoItem.Enable = false;
        if(skillElemList.Count > 0)
        {
            for(int i=0;i<skillElemList.Count;i++)
            {
                skillElemList[i].Free();
            }
        }
    }

    static RaycastHit hit;
    static Ray ray;
    UICanEquipPropsItem.Consumable dragProps;
    /// <summary>
    /// Accepts drags only from DRAG_AREA, remembers the source index, and lets the panel create the
    /// drag icon and fill dragProps by reference; its return value decides whether the drag starts.
    /// </summary>
    bool OnBeginDrag(ref GameObject m_DraggingIcon,int index, int pos, Transform clickTrans)
    {
        if (pos != DragDropController.DRAG_AREA)
            return false;
        iDragIndex = index;
        return canEquipPropsItem.OnBeginDrag(ref m_DraggingIcon, index, ref dragProps);
    }
    /// <summary>
    /// Below 0 until a drag has started; OnDrop ignores drops before that.
    /// </summary>
    int iDragIndex = -1;
    int iDropIndex;
    /// <summary>
    /// Binds the dragged consumable to slot index and saves the choice in PropsManager, then clears
    /// the first other slot holding the same template, so a template ends up in one slot. Dropping
    /// template 101 onto slot 2 while slot 0 holds 101 leaves slot 0 unused and saved as 0.
    /// </summary>
    void OnDrop(int index, int pos)
    {
        if (iDragIndex < 0)
            return;
        if (pos != DragDropController.DROP_AREA)
            return;
        SetCurrEquipProps(currEquipProps[index], dragProps);
        PropsManager.SetCurrEquipPropList(index, dragProps.iTemplate);

        for (int i = 0; i < currEquipProps.Length; i++)
        {
            if (i == index)
                continue;
            if (currEquipProps[i].iTemplate == dragProps.iTemplate)
            {
                currEquipProps[i].Nonuse();
                PropsManager.SetCurrEquipPropList(i, 0);
                break;
            }
        }
        Control.audioManager.PlaySound("ui/yx_tuozhuai",0);
    }

    /// <summary>
    /// When a consumable arrives, it is bound to the first count-0 slot with the same template,
    /// which is how placeholders from InitAttr come alive; before InitAttr, currEquipProps is null
    /// and nothing happens.
    /// </summary>
    void OnAddConsumable(UICanEquipPropsItem.Consumable consumable)
    {
        if (currEquipProps == null)
            return;
        for (int i = 0; i < currEquipProps.Length; i++)
        {
            if(currEquipProps[i].iTemplate == consumable.iTemplate && currEquipProps[i].iCount == 0)
            {
                SetCurrEquipProps(currEquipProps[i], consumable);
                break;
            }
        }
    }

    /// <summary>
    /// Rebinds a slot: it unsubscribes the old consumable's onValueChange so that consumable stops
    /// updating this slot, then copies template, count, type and value, shows icon and count, and
    /// subscribes SetNumber so later count changes show. A click uses the slot through
    /// HandleUseEquipProp.
    /// </summary>
    void SetCurrEquipProps(UIEquipPropItem bagItem, UICanEquipPropsItem.Consumable consumable)
    {
        if (bagItem.currConsumbale != null)
        {
            bagItem.currConsumbale.onValueChange -= bagItem.SetNumber;
            bagItem.currConsumbale = null;
        }
        bagItem.currConsumbale = consumable;
        bagItem.iTemplate = consumable.iTemplate;
        bagItem.iCount = consumable.Count;
        bagItem.Type = consumable.Type;
        bagItem.iAffectValue = consumable.Value;
        bagItem.Active();
        bagItem.SetIcon(consumable.icon);
        bagItem.SetNumber(consumable.Count);
        bagItem.currConsumbale.onValueChange += bagItem.SetNumber;
        bagItem.AddOnClickListen(() => { UIEquipPropItem.HandleUseEquipProp(bagItem); });
    }
}
