/*
 * Gives each screen a fixed integer id from 101 to 129 and maps most of them to a layout name. The
 * ids are what screens store in iUiId and pass to Control.guiManager.CloseGUI. GuiLayoutName
 * covers ids 101 through 122 only, so every other id gets an empty string.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIDef
{
    /// <summary>
    /// The ids are consecutive, so each new screen takes the next free number after 129 and must
    /// not reuse an existing one.
    /// </summary>
    public const int GUI_MainGUI = 101; //主界面
    public const int GUI_QuestionGUI = 102; //答题界面
    public const int GUI_PauseGUI = 103; //游戏暂停
    public const int GUI_TipsInfoGUI = 104; //弹个小黑条提示信息
    public const int GUI_GetPropsTipsGUI = 105; //获得道具后的提示
    public const int GUI_SettingGUI = 106; //设置界面
    public const int GUI_ArchiveGUI = 107; //我的理想
    public const int GUI_EnchantGUI = 108; //附魔界面
    public const int GUI_GildGUI = 109; //镀金界面
    public const int GUI_HandbookGUI = 110; //手册界面
    public const int GUI_HarvestGUI = 111; //每次返回主界面的收获界面
    public const int GUI_LoginGUI = 112; //登录GUI
    public const int GUI_MapGUI = 113; //地图界面
    public const int GUI_MonsterGUI = 114; //邪恶资料界面
    public const int GUI_MysteryStoreGUI = 115; //神秘商城
    public const int GUI_PackageGUI = 116; //背包界面
    public const int GUI_ReformGUI = 117; //升级界面
    public const int GUI_SkillGUI = 118; //技能界面
    public const int GUI_StoreGUI = 119; //商店界面
    public const int GUI_StrengthenGUI = 120; //强化界面
    public const int GUI_ReliveGUI = 121; //复活界面
    public const int GUI_StoryGUI = 122; //剧情对话界面
    public const int GUI_GuildGUI = 123; //工会弹窗界面
    public const int GUI_TouchMoveGUI = 124; //治疗触摸移动前台界面
    public const int GUI_AdGUI = 125; //广告显示界面
    public const int GUI_FightInfoGUI = 126; //战斗记录
    public const int GUI_MonsterInfoGUI = 127;
    public const int GUI_GainPropsGUI = 128; //无三方渠道版的GetPropsTipsGUI
    public const int GUI_ExchangeGUI = 129; //兑换码界面

    /// <summary>
    /// A plain lookup by id. For example, GUI_MapGUI (113) returns "MapGUI", while GUI_GuildGUI
    /// (123) has no case and falls through to the default branch.
    /// </summary>
    public static string GuiLayoutName(int gui_id)
    {
        switch (gui_id)
        {
            case GUI_MainGUI:
                return "MainGUI";
            case GUI_QuestionGUI:
                return "QuestionGUI";
            case GUI_PauseGUI:
                return "PauseGUI";
            case GUI_TipsInfoGUI:
                return "TipsInfoGUI";
            case GUI_GetPropsTipsGUI:
                return "GetPropsTipsGUI";
            case GUI_SettingGUI:
                return "SettingGUI";
            case GUI_ArchiveGUI:
                return "ArchiveGUI";
            case GUI_EnchantGUI:
                return "EnchantGUI";
            case GUI_GildGUI:
                return "GildGUI";
            case GUI_HandbookGUI:
                return "HandbookGUI";
            case GUI_HarvestGUI:
                return "HarvestGUI";
            case GUI_LoginGUI:
                return "LoginGUI";
            case GUI_MapGUI:
                return "MapGUI";
            case GUI_MonsterGUI:
                return "MonsterGUI";
            case GUI_MysteryStoreGUI:
                return "MysteryStoreGUI";
            case GUI_PackageGUI:
                return "PackageGUI";
            case GUI_ReformGUI:
                return "ReformGUI";
            case GUI_SkillGUI:
                return "SkillGUI";
            case GUI_StoreGUI:
                return "StoreGUI";
            case GUI_StrengthenGUI:
                return "StrengthenGUI";
            case GUI_ReliveGUI:
                return "ReliveGUI";
            case GUI_StoryGUI:
                return "StoryGUI";
            // Any id without a case, including the 123 to 129 range and values outside the table,
            // returns an empty string rather than throwing.
            default:
                return string.Empty;
        }
    }
}
