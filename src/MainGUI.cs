/*
 * Main in-game HUD. Open builds either a scene panel or a fuben panel depending on
 * PlayerManager.IsInFuben, and Close frees whichever one is live. Both panels sit in static
 * fields, so they are shared across MainGUI instances. Action advances floating battle prompts and
 * gained-item popups on every call and the panels only while focused. GUIEvent routes button
 * events to other screens and managers. Init must run before Open, Action and the Append methods,
 * because it creates the lists and looks up the widgets they use.
 */
using System;
using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MainGUI : IGUI
{
    #region Action Event

    /// <summary>
    /// GUIEvent codes; case 0 passes EVENT_FLEE to StartChapter, while EVENT_FLEE itself walks the
    /// player back and exits the battle.
    /// </summary>
    public const int EVENT_FLEE = 101;
    public const int EVENT_OPEN_PackageGUI = 102;
    public const int EVENT_OPEN_StoreGUI = 103;
    public const int EVENT_OPEN_ArchiveGUI = 104;
    public const int EVENT_OPEN_StrengthenGUI = 105;
    public const int EVENT_OPEN_ReformGUI = 106;
    public const int EVENT_FREE_DIAMOND = 107;
    public const int EVENT_MORE_GAME = 108;
    public const int EVENT_MORE_MapGUI = 109;
    public const int ARCHIVE_ANGLE_Y = 180;
    /// <summary>
    /// Static, so SceneBuildTrigger, reached through the global BuildTrigger.buildTrigger, sees
    /// whichever scene panel is current.
    /// </summary>
    private static UISceneInfoItem sceneInfoItem;
    private static UIFubenInfoItem fubenInfoItem;
    public static GameObject player;
    /// <summary>
    /// The free-diamond video's award, "templateId,count|…" ("-1" for none); ChapterManager
    /// reads it from ti_setup.dat.
    /// </summary>
    public static string AdAwardDiamond;

    #endregion

    /// <summary>
    /// Finished items are gathered in the toRemove lists during a pass and removed afterwards, so
    /// the lists aren't changed while being walked by index.
    /// </summary>
    private List<UIBattlePromptItem> unitPromptList;
    private List<UIBattlePromptItem> toRemovePromptList;
    private List<UIGainPropItem> gainPropList;
    private List<UIGainPropItem> toRemoveGainList;

    private Button btn_package, btn_next_layer;
    private Button btn_open_ui, btn_get_prop;
    private InputField input_field;
    /// <summary>
    /// Read only in Init; changing it later toggles nothing until Init runs again.
    /// </summary>
    public static bool EnableAssist;
    private Image img_tanhao;
    private Image img_mark;

    private static UnityAction db;

    /// <summary>
    /// Registered as BuildTrigger.buildTrigger in Init. parms[0] must box an int and parms[1] a
    /// bool, or the casts throw. Calls that arrive outside the game loop or while the scene panel
    /// is missing (inside a fuben, after Close) or disabled are dropped.
    /// </summary>
    public void SceneBuildTrigger(object[] parms)
    {
        if (Control.gameStatus != Control.STATUS_GAMELOOP)
            return;
        if (parms == null || parms.Length < 2)
            return;
        if (sceneInfoItem == null || !sceneInfoItem.Enable)
            return;
        sceneInfoItem.SceneBuildTrigger((int) parms[0], (bool) parms[1]);
    }

    /// <summary>
    /// Each call advances every prompt and gain item once and frees those reporting IsDone.
    /// Removing them inside the first loop would skip the item after each removed one.
    /// </summary>
    public override void Action()
    {
        // show unit prompts
        for (int i = 0; i < unitPromptList.Count; i++)
        {
            unitPromptList[i].Action();
            if (unitPromptList[i].IsDone)
            {
                unitPromptList[i].Free();
                toRemovePromptList.Add(unitPromptList[i]);
            }
        }

        if (toRemovePromptList.Count > 0)
        {
            for (int i = 0; i < toRemovePromptList.Count; i++)
            {
                unitPromptList.Remove(toRemovePromptList[i]);
            }

            toRemovePromptList.Clear();
        }

        // game prop
        for (int i = 0; i < gainPropList.Count; i++)
        {
            gainPropList[i].Action();
            if (gainPropList[i].IsDone)
            {
                gainPropList[i].Free();
                toRemoveGainList.Add(gainPropList[i]);
            }
        }

        if (toRemoveGainList.Count > 0)
        {
            for (int i = 0; i < toRemoveGainList.Count; i++)
            {
                gainPropList.Remove(toRemoveGainList[i]);
            }

            toRemoveGainList.Clear();
        }


        // Prompts keep animating while another screen has focus; only the panels pause.
        if (!isFocus)
            return;

        if (fubenInfoItem != null)
            fubenInfoItem.Action();
        if (sceneInfoItem != null)
            sceneInfoItem.Action();
    }

    /// <summary>
    /// Outside a fuben, a new scene panel is created on every Open, replacing any held one. Inside
    /// a fuben, an existing panel is reused, and only a newly made one gets InitAttr.
    /// </summary>
    public override void Open()
    {
        if (!PlayerManager.IsInFuben)
        {
            sceneInfoItem = new UISceneInfoItem(this, trans.FindChild("SceneInfo"));
            sceneInfoItem.Enable = true;
        }
        else
        {
            if (fubenInfoItem == null)
            {
                fubenInfoItem = new UIFubenInfoItem(this, trans.FindChild("FubenInfo"));
                fubenInfoItem.Enable = true;
                fubenInfoItem.InitAttr();
            }
        }
        // The mask image shows only inside a fuben.
        img_mark.enabled = PlayerManager.IsInFuben;
        isOpen = true;
        btn_package.gameObject.SetActive(true);
        img_tanhao.enabled = PlayerManager.currRecord.toShowGetStatpoint;
        // Focus comes last, after the widgets are set for the current mode.
        SetFoucs(true);
    }

    public void ModifyStoreAwardState()
    {
        if (sceneInfoItem != null)
            sceneInfoItem.ModifyStoreAwardState();
    }

    // update the angle value
    public void SetSceneCameraAngleY(int angle)
    {
        if (sceneInfoItem == null)
            return;
        sceneInfoItem.SetCameraAngleY(angle);
    }

    public void EndBattle()
    {
        if (fubenInfoItem != null)
            fubenInfoItem.EndBattle();
    }

    /// <summary>
    /// true hides the current mode's panel, the package button and the alert; false restores them,
    /// with the alert only if a stat point notice is pending. Does nothing unless open.
    /// </summary>
    public void Hide(bool ok)
    {
        if (!isOpen)
            return;
        if (PlayerManager.IsInFuben)
            fubenInfoItem.Enable = !ok;
        else
            sceneInfoItem.Enable = !ok;
        btn_package.gameObject.SetActive(!ok);
        img_tanhao.enabled = !ok && PlayerManager.currRecord.toShowGetStatpoint;
    }

    // update fuben name
    public void ModifyLayerInfo(string name)
    {
        if (fubenInfoItem != null)
        {
            fubenInfoItem.ModifyLayerName(name);
            fubenInfoItem.InitMiniMapInfo(true);
        }
    }

    public void InitMiniMapInfo(bool ok)
    {
        if (fubenInfoItem != null)
            fubenInfoItem.InitMiniMapInfo(ok);
    }

    /// <summary>
    /// GUIEvent uses this to keep the package screen from opening over an open fuben info item.
    /// </summary>
    public bool HadOpenFubenInfo()
    {
        if (!PlayerManager.IsInFuben)
            return false;
        if (fubenInfoItem == null)
            return false;
        return fubenInfoItem.HadOpenInfoItem();
    }

    /// <summary>
    /// Expects the fuben panel to exist, that is, Open ran inside a fuben.
    /// </summary>
    public void OpenMonsterInfo(DomeUnitCore unit)
    {
        if (!fubenInfoItem.Enable)
            return;
        fubenInfoItem.OpenMonsterInfo(unit);
    }

    public void OpenFightInfo(DomeUnitCore unit)
    {
        if (!fubenInfoItem.Enable)
            return;
        fubenInfoItem.OpenFightInfo(unit);
    }

    /// <summary>
    /// Frees only the panel for the current mode, so IsInFuben must still match the mode Open used.
    /// Gained-item popups are not cleared here; Action frees them as they finish.
    /// </summary>
    public override void Close()
    {
        if (!isOpen)
            return;
        if (PlayerManager.IsInFuben)
        {
            fubenInfoItem.Free();
            fubenInfoItem.Enable = false;
            fubenInfoItem = null;
        }
        else
        {
            sceneInfoItem.Free();
            sceneInfoItem.Enable = false;
            // Unhooks the scene panel's SetMoney from Record.onMoneyChanged before the panel
            // reference is dropped.
            Record.onMoneyChanged -= sceneInfoItem.SetMoney;
            sceneInfoItem = null;
        }
        for (int i = 0; i < unitPromptList.Count; i++)
        {
            unitPromptList[i].Free();
        }
        unitPromptList.Clear();


        btn_package.gameObject.SetActive(false);
        img_tanhao.enabled = false;
        img_mark.enabled = false;
        isOpen = false;
    }

    public void CheckStatpointState()
    {
        // Reads the button component's enabled flag, not whether its object is active.
        img_tanhao.enabled = btn_package.enabled && PlayerManager.currRecord.toShowGetStatpoint;
    }

    /// <summary>
    /// Ignored unless focused; the click sound plays before the guide check, so clicks during a
    /// guide still sound but do nothing.
    /// </summary>
    public override void GUIEvent(int eventType)
    {
        if (!isFocus)
            return;
        Control.audioManager.PlaySound("ui/yx_anniu");
        if (Control.myGuideManager.IsGuiding)
            return;
        switch (eventType)
        {
            case 0:
                Control.chapterManager.StartChapter(EVENT_FLEE, 0);
                break;
            case EVENT_OPEN_PackageGUI:
                if (HadOpenFubenInfo())
                    return;
                PlayerManager.currPlayerUnit.StandBy();
                Control.guiManager.OpenGUI(new PackageGUI(false));
                break;
            case EVENT_OPEN_StoreGUI:
                Control.guiManager.OpenGUI(new StoreGUI());
                break;
            case EVENT_OPEN_ReformGUI:
                Control.guiManager.OpenGUI(new ReformGUI());
                break;
            case EVENT_OPEN_StrengthenGUI:
                Control.guiManager.OpenGUI(new StrengthenGUI());
                break;
            case EVENT_OPEN_ArchiveGUI:
                // With a finished chapter it opens the archive. Otherwise it shows an ad screen
                // for the fast chapter if ads exist, or else starts that chapter directly and sets
                // the relive count to 1 only if it started.
                if (ChapterManager.iFinishChapterCount > 0)
                    Control.guiManager.OpenGUI(new ArchiveGUI(0));
                else if (Control.existAd)
                {
                    Control.guiManager.OpenGUI(new AdGUI(ChapterManager.FastChapter));
                }
                else
                {
                    if (Control.chapterManager.StartChapter(ChapterManager.FastChapter))
                        ChapterManager.iCurrReliveTime = 1;
                }
                break;
            case EVENT_FLEE:
                // Paths the player from the current position back to the battle entry point, then
                // leaves the battle.
                MySceneManager.currSceneLayout.WayToPoint(PlayerManager.currPlayerPos.CurrPosition, SceneLayout.curr_enter_battle_pos, Vector3.zero);
                Control.mySceneManager.ExitBattle();
                break;
            case EVENT_FREE_DIAMOND:
                // Without a loaded video the player gets a wait message; otherwise the video
                // plays, tagged with this screen's id.
                if (!GpDeviceInterface.existVideoAd)
                {
                    GpDeviceInterface.PostMsg("please wait,the video is loading…");
                }
                else
                {
                    GpDeviceInterface.PlayVideoAD(iUiId);
                }
                break;
            case EVENT_MORE_GAME:
                GpDeviceInterface.GoogleShowMoreGame();
                break;
            case EVENT_MORE_MapGUI:
                PlayerManager.currPlayerUnit.StandBy();
                //主界面的地图
                InitMiniMapInfo(false);
                //全区地图
                MapGUI gui = new MapGUI();
                Control.guiManager.OpenGUI(gui);
                break;
        }
    }

    public override void Init()
    {
        // IGUI.SetFoucs checks the main screen's id to leave this canvas's sort order alone.
        iUiId = GUIDef.GUI_MainGUI;
        // Every named child must exist under the root, since each lookup's result is used at once.
        unitPromptList = new List<UIBattlePromptItem>();
        toRemovePromptList = new List<UIBattlePromptItem>();
        gainPropList = new List<UIGainPropItem>();
        toRemoveGainList = new List<UIGainPropItem>();
        btn_package = GameTools.GetComponent<Button>(trans, "Btn_beibao");
        btn_package.onClick.AddListener(()=> {
            // The package button does nothing while the player unit is dead.
            if (PlayerManager.currPlayerUnit != null && PlayerManager.currPlayerUnit.IsDead)
            {
                return;
            }
            GUIEvent(EVENT_OPEN_PackageGUI);
        });

        btn_get_prop = GameTools.GetComponent<Button>(trans, "Btn_GetProps");
        btn_get_prop.onClick.AddListener(()=> {
            MySceneManager.isTouchGUIButton = true;
            string msg = input_field.text;
            if (msg == null)
                return;
            // Entries are "id,count" joined by '|'; "5,2|7,1" calls HandleGetProps(5, 2, …) then
            // (7, 1, …). "-1" and empty entries are skipped, and an entry that fails to parse or
            // has no count is dropped while the rest go on.
            string[] props = msg.Split('|');
            if (props == null || props.Length < 1)
                return;
            for (int i = 0; i < props.Length; i++)
            {
                if (props[i] == null || props[i] == "-1" || props[i] == string.Empty)
                    continue;
                string[] temp = props[i].Split(',');
                try
                {
                    PropsManager.HandleGetProps(int.Parse(temp[0]), int.Parse(temp[1]), true, "test");
                }
                catch (Exception)
                {
                }
            }
        });

        btn_next_layer = GameTools.GetComponent<Button>(trans, "Btn_GoToNext");
        btn_next_layer.onClick.AddListener(()=> {
            MySceneManager.isTouchGUIButton = true;
            Control.chapterManager.GotoNextLayer();
        });

        btn_open_ui = GameTools.GetComponent<Button>(trans, "Btn_OpenUI");
        btn_open_ui.onClick.AddListener(()=> {
            MySceneManager.isTouchGUIButton = true;
            try
            {
                // The text is read as a GUIDef screen id. Listed ids open that screen, any other
                // number goes to OnSpecialElem, and non-numeric text is swallowed by the catch.
                int state = int.Parse(input_field.text);
                switch (state)
                {
                    case GUIDef.GUI_GildGUI:
                        Control.guiManager.OpenGUI(new GildGUI(null));
                        break;
                    case GUIDef.GUI_EnchantGUI:
                        Control.guiManager.OpenGUI(new EnchantGUI());
                        break;
                    case GUIDef.GUI_StrengthenGUI:
                        Control.guiManager.OpenGUI(new StrengthenGUI());
                        break;
                    case GUIDef.GUI_ReformGUI:
                        Control.guiManager.OpenGUI(new ReformGUI());
                        break;
                    case GUIDef.GUI_ReliveGUI:
                        Control.guiManager.OpenGUI(new ReliveGUI());
                        break;
                    default:
                        Control.mySceneManager.OnSpecialElem(state, 0);
                        break;
                }
            }
            catch (Exception)
            {
            }
        });

        input_field = GameTools.GetComponent<InputField>(trans, "InputField");
        input_field.gameObject.SetActive(EnableAssist);
        btn_next_layer.gameObject.SetActive(EnableAssist);
        btn_get_prop.gameObject.SetActive(EnableAssist);
        btn_open_ui.gameObject.SetActive(EnableAssist);

        // The alert image is a child of the package button, so it is looked up under that button.
        img_tanhao = GameTools.GetComponent<Image>(btn_package.transform, "Img_tanhao");
        img_tanhao.enabled = false;

        img_mark = GameTools.GetComponent<Image>(trans, "Img_zezhao");
        img_mark.enabled = false;

        // Each Init replaces any earlier global registration with this instance.
        BuildTrigger.buildTrigger = SceneBuildTrigger;
    }

    /// <summary>
    /// Losing focus calls Free on an enabled scene panel but leaves the reference and its Enable
    /// flag in place, unlike Close.
    /// </summary>
    public override void SetFoucs(bool ok)
    {
        base.SetFoucs(ok);
        if (!ok && sceneInfoItem != null && sceneInfoItem.Enable)
        {
            sceneInfoItem.Free();
        }
    }

    /// <summary>
    /// Projects the unit's name position to the screen and then into this screen's local space; if
    /// that mapping fails, no prompt is made. The null camera is what Unity expects for a
    /// screen-space overlay canvas.
    /// </summary>
    public void AppendUnitPromptMsg(DomeUnitCore unit, PromptMsg msg)
    {
        if (unit == null)
            return;
        Vector2 promptPos = Vector2.zero;
        Vector3 outerPos = Vector3.zero;
        unit.Draw.GetNameRect(ref outerPos);
        outerPos = Camera.main.WorldToScreenPoint(outerPos);
        EDriections dir = EDriections.ETop;
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTrans, outerPos, null, out promptPos))
        {
            var obj = UnityEngine.Object.Instantiate(Resources.Load("Layout/Items/BattlePromptItem")) as GameObject;
            UIBattlePromptItem uiBattlePromptItem = new UIBattlePromptItem(obj.transform);
            switch (msg.msgType)
            {
                case EMsgType.ECombat:
                    // The rounded x of the current target direction picks the side: x = 0.8 rounds
                    // to 1, giving ERight for the player and ELeft for other units, and any other
                    // rounded value gives the opposite.
                    int dirX = Mathf.RoundToInt(UIFightInfoItem.curr_target_dir.x);
                    if (unit.uType == EUnitType.EPlayer)
                        dir = dirX == 1 ? EDriections.ERight : EDriections.ELeft;
                    else
                        dir = dirX == 1 ? EDriections.ELeft : EDriections.ERight;
                    uiBattlePromptItem.InitAttr(RectTrans, promptPos, (CombatPromptMsg) msg, dir);
                    break;
                case EMsgType.ENormal:
                    uiBattlePromptItem.InitAttr(RectTrans, promptPos, (NormalPromptMsg) msg);
                    break;
                case EMsgType.EMoney:
                    uiBattlePromptItem.InitAttr(RectTrans, promptPos, (MoneyPromptMsg) msg);
                    break;
            }
            unitPromptList.Add(uiBattlePromptItem);
        }
    }

    /// <summary>
    /// Also has propTipsGUI show the item, then spawns a popup icon. name_pos goes to InitAttr as
    /// given, with none of the screen-space conversion AppendUnitPromptMsg does.
    /// </summary>
    public void AppendGainProp(Vector3 name_pos, Props props)
    {
        if (props == null)
            return;

        Control.propTipsGUI.SetShowProps(props, -1);
        var obj = UnityEngine.Object.Instantiate(Resources.Load("Layout/Items/GainPropItem")) as GameObject;
        UIGainPropItem uiGainProp = new UIGainPropItem(obj.transform);
        uiGainProp.InitAttr(RectTrans, name_pos, props.strIcon);
        gainPropList.Add(uiGainProp);
    }
}
