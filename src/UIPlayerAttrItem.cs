using System.Collections.Generic;
using ComponentEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's values on the equipment page: the main ones (health, energy, attack, defence),
/// which can show the change a piece of gear would bring, and the others (attack speed and the
/// elements).
/// </summary>
public class UIPlayerAttrItem : UIBaseItem
{
    private Text txt_hp_value;
    private Text txt_energy_value;
    private Text txt_attack_value;
    private Text txt_defense_value;
    private Text txt_hp_change;
    private Text txt_energy_change;
    private Text txt_attack_change;
    private Text txt_defense_change;
    private Text txt_attack_attr_value;
    private Text txt_attack_meta_value;
    private Text txt_attack_wood_value;
    private Text txt_attack_airr_value;
    private Text txt_attack_fire_value;
    private Text txt_attack_soil_value;
    private Text txt_defense_meta_value;
    private Text txt_defense_wood_value;
    private Text txt_defense_airr_value;
    private Text txt_defense_fire_value;
    private Text txt_defense_soil_value;

    public UIPlayerAttrItem(IGUI gui, Transform trans)
        : base(gui, trans)
    {
        Transform attr = trans.FindChild("PlayerAttr");
        txt_hp_value = GameTools.GetComponent<Text>(attr, "Txt_shengmingzhi");
        txt_energy_value = GameTools.GetComponent<Text>(attr, "Txt_mofazhi");
        txt_attack_value = GameTools.GetComponent<Text>(attr, "Txt_gongjizhi");
        txt_defense_value = GameTools.GetComponent<Text>(attr, "Txt_fangyuzhi");
        txt_hp_change = GameTools.GetComponent<Text>(attr, "Txt_shengmingbianhua");
        txt_energy_change = GameTools.GetComponent<Text>(attr, "Txt_mofabianhua");
        txt_attack_change = GameTools.GetComponent<Text>(attr, "Txt_gongjibianhua");
        txt_defense_change = GameTools.GetComponent<Text>(attr, "Txt_fangyubianhua");
        txt_attack_attr_value = GameTools.GetComponent<Text>(attr, "Txt_gongsu");
        txt_attack_meta_value = GameTools.GetComponent<Text>(attr, "Txt_jingongjizhi");
        txt_attack_wood_value = GameTools.GetComponent<Text>(attr, "Txt_mugongjizhi");
        txt_attack_airr_value = GameTools.GetComponent<Text>(attr, "Txt_shuigongjizhi");
        txt_attack_fire_value = GameTools.GetComponent<Text>(attr, "Txt_huogongjizhi");
        txt_attack_soil_value = GameTools.GetComponent<Text>(attr, "Txt_tugongjizhi");
        txt_defense_meta_value = GameTools.GetComponent<Text>(attr, "Txt_jinfangyuzhi");
        txt_defense_wood_value = GameTools.GetComponent<Text>(attr, "Txt_mufangyuzhi");
        txt_defense_airr_value = GameTools.GetComponent<Text>(attr, "Txt_shuifangyuzhi");
        txt_defense_fire_value = GameTools.GetComponent<Text>(attr, "Txt_huofangyuzhi");
        txt_defense_soil_value = GameTools.GetComponent<Text>(attr, "Txt_tufangyuzhi");
    }

    public void InitAttr(CombatPartComponent fightAttr)
    {
        ModifyOtherAttr(fightAttr);
    }

    /// <summary>
    /// Shows the main values with no change.
    /// </summary>
    public void ModifyMainAttr(CombatPartComponent fightAttr)
    {
        txt_hp_value.text = fightAttr.iMaxHp.ToString();
        txt_energy_value.text = fightAttr.iMaxEnergy.ToString();
        txt_attack_value.text = string.Format("{0}-{1}", fightAttr.iMinAttack, fightAttr.iMaxAttack);
        txt_defense_value.text = fightAttr.iDefense.ToString();
        txt_hp_change.enabled = false;
        txt_energy_change.enabled = false;
        txt_attack_change.enabled = false;
        txt_defense_change.enabled = false;
    }

    /// <summary>
    /// Shows the values after a change of gear or talents: the main ones too, as they change with
    /// them.
    /// </summary>
    public void ModifyOtherAttr(CombatPartComponent fightAttr)
    {
        ModifyMainAttr(fightAttr);
        // Attack speed is one of three labels, as on the monster panels.
        txt_attack_attr_value.text = Attr.StringAttackInter[Mathf.Clamp(fightAttr.fAttackInterval, 0, 2)];
        txt_attack_meta_value.text = fightAttr.iMetallicityAttack.ToString();
        txt_attack_wood_value.text = fightAttr.iWoodAttack.ToString();
        txt_attack_airr_value.text = fightAttr.iAirresAttack.ToString();
        txt_attack_fire_value.text = fightAttr.iFireAttack.ToString();
        txt_attack_soil_value.text = fightAttr.iSoilAttack.ToString();
        txt_defense_meta_value.text = fightAttr.iMetallicityDefense.ToString();
        txt_defense_wood_value.text = fightAttr.iWoodDefense.ToString();
        txt_defense_airr_value.text = fightAttr.iAirresDefense.ToString();
        txt_defense_fire_value.text = fightAttr.iFireDefense.ToString();
        txt_defense_soil_value.text = fightAttr.iSoilDefense.ToString();
    }

    /// <summary>
    /// Shows the main values with the change next to each: green for a gain, red for a loss,
    /// nothing where the value stays. The attack shows the changes of its lower and upper bounds.
    /// </summary>
    public void ShowAttrChange(CombatPartComponent fightAttr, Dictionary<EnumAttrType, int> attr_change)
    {
        ModifyMainAttr(fightAttr);
        SetChange(txt_hp_change, GetChange(attr_change, EnumAttrType.iMaxHp), 0);
        SetChange(txt_energy_change, GetChange(attr_change, EnumAttrType.iMaxEnergy), 0);
        SetChange(txt_attack_change, GetChange(attr_change, EnumAttrType.iMinAttack), GetChange(attr_change, EnumAttrType.iMaxAttack));
        SetChange(txt_defense_change, GetChange(attr_change, EnumAttrType.iDefense), 0);
    }

    int GetChange(Dictionary<EnumAttrType, int> attr_change, EnumAttrType type)
    {
        int value;
        attr_change.TryGetValue(type, out value);
        return value;
    }

    void SetChange(Text txt, int value, int second)
    {
        if (value == 0 && second == 0)
        {
            return;
        }
        txt.enabled = true;
        txt.color = value + second > 0 ? Color.green : Color.red;
        txt.text = txt == txt_attack_change ? string.Format("{0:+0;-0;0}~{1:+0;-0;0}", value, second) : string.Format("{0:+0;-0}", value);
    }
}
