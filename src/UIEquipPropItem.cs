/*
 * A slot in a consumable/prop bar that shows an icon, a count, a selection flag and a click
 * button, and applies the prop to the current player when used. Type must be set before SetIcon
 * and SetNumber, because both branch on it, and SetIcon must come before SetNumber, because
 * SetNumber builds its greyed icon from the texture SetIcon stored. For non-skill slots in the
 * equip group, a count of zero or less swaps the icon for a gray copy. That copy is made once and
 * destroyed when the icon changes or in Free. The static HandleUseEquipProp checks death, count
 * and battle state, then either applies the effect and consumes one prop or opens a dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEquipPropItem : UIBaseItem
{
    /// <summary>
    /// Largest gap in seconds between two clicks that still counts as a double click in
    /// AddOnDoubleClickListen.
    /// </summary>
    const float DOUBLE_CLICK_TIME = 0.3f;
    private RawImage rimag_icon;
    private Image imag_flag;
    private Text txt_number;
    private Button btn_click;

    private bool inEquipgroup;
    /// <summary>
    /// Gray copy of tex, made lazily by SetNumber and owned by this item: destroyed in SetIcon when
    /// the texture changes and in Free.
    /// </summary>
    private Texture2D grayTex;
    private Texture2D tex;//原背景

    // 物品属性
    public int iTemplate;           // 模板id
    public int iCount;              // 数量
    public ESundriesType Type;      // 道具类型
    public int iAffectValue;        // 影响值

    public UICanEquipPropsItem.Consumable currConsumbale;
    /// <summary>
    /// -1 means no click has been recorded yet.
    /// </summary>
    private float clickTime = -1f;
    /// <summary>
    /// The equip flag decides whether a zero count greys out the icon in SetNumber.
    /// </summary>
    public UIEquipPropItem(IGUI gui, Transform trans, bool equip)
        : base(gui, trans)
    {
        rimag_icon = GameTools.GetComponent<RawImage>(trans, "RImg_icon");
        imag_flag = GameTools.GetComponent<Image>(trans, "Img_selected_flag");
        txt_number = GameTools.GetComponent<Text>(trans, "Txt_number");
        btn_click = GameTools.GetComponent<Button>(trans, "Btn_click");
        btn_click.gameObject.SetActive(true);
        rimag_icon.gameObject.SetActive(true);
        imag_flag.gameObject.SetActive(true);
        txt_number.gameObject.SetActive(true);
        inEquipgroup = equip;
        SetSelected(false);
    }

    /// <summary>
    /// Marks the slot empty with iTemplate -1 and hides its visuals, but leaves the button active;
    /// Active re-shows the icon and number but not the flag.
    /// </summary>
    public void Nonuse()
    {
        rimag_icon.gameObject.SetActive(false);
        imag_flag.gameObject.SetActive(false);
        txt_number.gameObject.SetActive(false);
        iTemplate = -1;
    }

    public void Active()
    {
        rimag_icon.gameObject.SetActive(true);
        txt_number.gameObject.SetActive(true);
    }

    /// <summary>
    /// Skill slots return before tex is stored, which is harmless because SetNumber's skill branch
    /// never swaps textures.
    /// </summary>
    public void SetIcon(Texture2D tex)
    {
        rimag_icon.enabled = true;
        rimag_icon.texture = tex;
        if (Type == ESundriesType.ESkill)
        {
            return;
        }

        // A different texture makes the cached gray copy stale, so it is destroyed and the next
        // zero count rebuilds it from the new texture.
        if (this.tex != tex && grayTex != null)
        {
            Object.Destroy(grayTex);
            grayTex = null;
        }
        this.tex = tex;
    }

    public void SetNumber(int value)
    {
        txt_number.text = value.ToString();
        iCount = value;
        if (Type == ESundriesType.ESkill)
        {
            txt_number.alignment = TextAnchor.MiddleCenter;
            txt_number.color = Color.green;
        }
        else
        {
            txt_number.color = Color.white;
            txt_number.alignment = TextAnchor.MiddleRight;
            // Example: in the equip group, a value of 0 shows the gray icon and a value of 3
            // restores the original tex.
            if (inEquipgroup && value <= 0)
            {
                if (grayTex == null)
                {
                    grayTex = Utils.Color2Gray(tex);
                }
                rimag_icon.texture = grayTex;
            }
            else
            {
                rimag_icon.texture = tex;
            }
        }
    }

    public void AddOnClickListen(UnityEngine.Events.UnityAction action)
    {
        // Clears every listener, including a double-click handler added earlier, so call this
        // before AddOnDoubleClickListen, not after.
        btn_click.onClick.RemoveAllListeners();
        btn_click.onClick.AddListener(action);
    }

    public void AddOnDoubleClickListen(UnityEngine.Events.UnityAction action)
    {
        // Adds without removing, so each call stacks another handler. Example: clicks at 1.0 and
        // 1.2 fire the action at 1.2, and because the clock restarts there, a click at 1.4 fires
        // again, while one at 1.8 only restarts the clock.
        btn_click.onClick.AddListener(delegate
        {
            if (clickTime == -1f)
            {
                clickTime = Time.time;
                return;
            }
            if (Time.time - clickTime <= DOUBLE_CLICK_TIME)
            {
                if (action != null)
                {
                    action();
                }
                clickTime = Time.time;
            }
            else
            {
                clickTime = Time.time;
            }
        });

    }

    public void SetSelected(bool ok)
    {
        if (ok)
        {
            imag_flag.gameObject.SetActive(true);
        }
        else
        {
            imag_flag.gameObject.SetActive(false);
        }
    }

    public override void Free()
    {
        if (grayTex != null)
        {
            Object.Destroy(grayTex);
        }
        Object.Destroy(gameObject);
    }

    public static void HandleUseEquipProp(UIEquipPropItem bagItem)
    {
        // Set before any early return, so the touch counts as a GUI press even when nothing is
        // used.
        MySceneManager.isTouchGUIButton = true;
        if (PlayerManager.currPlayerUnit != null && PlayerManager.currPlayerUnit.IsDead)
        {
            return;
        }
        // An empty slot does nothing and plays no sound.
        if (bagItem.iCount <= 0)
        {
            return;
        }
        Control.audioManager.PlaySound("ui/yx_anniu", 0f, 0f);
        switch (bagItem.Type)
        {
            // hp for use
            case ESundriesType.EHp:
                // At full HP only a tip is shown and nothing is consumed.
                if (PlayerManager.currPlayerFightAttr.iMaxHp <= PlayerManager.currPlayerFightAttr.iCurrHp)
                {
                    Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("满血状态!")));
                }
                else
                {
                    Control.audioManager.PlaySound("ui/sg_yx_shengji", 0f, 0f);
                    // Adds iAffectValue to current HP, plays the effect and prompt, then consumes
                    // one prop of this template.
                    PlayerManager.currPlayerFightAttr.ChangeAttribute(ComponentEngine.EnumAttrType.iCurrHp, bagItem.iAffectValue, false);
                    ComponentEngine.VisualManager.Instance.PlaySpecialEffectBundle(PlayerManager.currPlayerPos.Transform, Config.EFFECT_ADD_HP, string.Empty, PlayerManager.currPlayerGameObject.name, 3f);
                    Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new ComponentEngine.CombatPromptMsg(bagItem.iAffectValue, ComponentEngine.EUnitType.EPlayer, 1, false, false));
                    PropsManager.HandleUsePropsByTemplateId(bagItem.iTemplate, 1, string.Empty, true);
                }
                break;
            // energy for use
            case ESundriesType.EEnergy:
                // Same flow as HP, but checked and applied against energy.
                if (PlayerManager.currPlayerFightAttr.iMaxEnergy <= PlayerManager.currPlayerFightAttr.iCurrEnergy)
                {
                    Control.guiManager.OpenGUI(new TipsInfoGUI(2f, S._("满魔法状态!")));
                }
                else
                {
                    Control.audioManager.PlaySound("ui/sg_yx_shengji", 0f, 0f);
                    PlayerManager.currPlayerFightAttr.ChangeAttribute(ComponentEngine.EnumAttrType.iCurEnergy, bagItem.iAffectValue, false);
                    ComponentEngine.VisualManager.Instance.PlaySpecialEffectBundle(PlayerManager.currPlayerPos.Transform, Config.EFFECT_ADD_ENERGY, string.Empty, PlayerManager.currPlayerGameObject.name, 3f);
                    Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new ComponentEngine.CombatPromptMsg(bagItem.iAffectValue, ComponentEngine.EUnitType.EPlayer, -1, false, false));
                    PropsManager.HandleUsePropsByTemplateId(bagItem.iTemplate, 1, string.Empty, true);
                }
                break;
            // Blocked during battle; outside battle it only opens a confirmation dialog, and
            // nothing is consumed here.
            case ESundriesType.EBackToTown:
                if (MySceneManager.sceneCore != null && MySceneManager.sceneCore.isInBattle)
                {
                    return;
                }
                Control.guiManager.OpenGUI(new QuestionGUI(S._("确定返回小镇??"), new BackToTownQuestion(bagItem.iTemplate, true), false, null, null));
                break;
            case ESundriesType.EIce:
                if (MySceneManager.sceneCore != null && MySceneManager.sceneCore.isInBattle)
                {
                    return;
                }
                // Outside battle, turns off SceneLayout.showMark and consumes one prop.
                SceneLayout.showMark = false;
                Control.audioManager.PlaySound("ui/sg_yx_shengji", 0f, 0f);
                PropsManager.HandleUsePropsByTemplateId(bagItem.iTemplate, 1, string.Empty, true);
                break;
            case ESundriesType.ESkill:
                if (MySceneManager.sceneCore != null && MySceneManager.sceneCore.isInBattle)
                {
                    return;
                }
                // For skills, iCount acts as the energy cost: with less current energy a red
                // prompt is shown, otherwise iAffectValue and iCount go to OnSpecialElem, and no
                // prop is consumed here.
                if (PlayerManager.currPlayerFightAttr.iCurrEnergy < bagItem.iCount)
                {
                    Control.mainGUI.AppendUnitPromptMsg(PlayerManager.currPlayerUnit, new ComponentEngine.NormalPromptMsg(S._("能量不足"), Color.red, false));
                    break;
                }
                Control.mySceneManager.OnSpecialElem(bagItem.iAffectValue, bagItem.iCount);
                break;
        }
    }

}
