/*
 * Fills a unit attribute panel: name, health, attack range, attack speed, defence, five elemental
 * attack and defence values, and a weakness icon. The constructor finds every Text and Image by
 * child name and writes the four fixed captions. InitAttr then pushes each value from a
 * CombatPartComponent through SetAttr, and ModifyHp updates health alone. SetAttr keeps current
 * and maximum health and minimum and maximum attack in fields, because each pair shares one text
 * and either half can change alone.
 */
using UnityEngine;
using ComponentEngine;
using UnityEngine.UI;

public class UIUnitAttrItem : UIBaseItem
{
    Text txt_attack_value;
    Text txt_defense_value;
    Text txt_attack_attr_value;
    Text txt_hp_value;
    Text txt_attack_name;
    Text txt_defense_name;
    Text txt_weakness_name;
    Text txt_hp_name;
    Text txt_attack_meta_value;
    Text txt_attack_wood_value;
    Text txt_attack_airr_value;
    Text txt_attack_fire_value;
    Text txt_attack_soil_value;
    Text txt_defense_meta_value;
    Text txt_defense_wood_value;
    Text txt_defense_airr_value;
    Text txt_defense_fire_value;
    Text txt_defense_soil_value;
    Text txt_weakness_value;
    Text txt_name_value;
    Image imag_weakness;
    /// <summary>
    /// Last values set for the paired texts, all starting at zero; when only one half of a pair
    /// changes, its other half is shown from here.
    /// </summary>
    int iMinAttack;
    int iMaxAttack;
    int iCurrHp;
    int iMaxHp;
    public UIUnitAttrItem(Transform trans, bool fightInfo = false) : base(null, trans)
    {
        txt_hp_name = GameTools.GetComponent<Text>(trans, "Txt_shengming"); txt_hp_name.text = S._("生命:");
        txt_attack_name = GameTools.GetComponent<Text>(trans, "Txt_gongji"); txt_attack_name.text = S._("攻击:");
        txt_defense_name = GameTools.GetComponent<Text>(trans, "Txt_fangyu"); txt_defense_name.text = S._("防御:");
        txt_weakness_name = GameTools.GetComponent<Text>(trans, "Txt_ruodian"); txt_weakness_name.text = S._("弱点:");

        txt_hp_value = GameTools.GetComponent<Text>(trans, "Txt_shengmingzhi");
        txt_name_value = GameTools.GetComponent<Text>(trans, "Txt_guaiwumingcheng");
        txt_attack_value = GameTools.GetComponent<Text>(trans, "Txt_gongjizhi");
        txt_defense_value = GameTools.GetComponent<Text>(trans, "Txt_fangyuzhi");
        txt_attack_attr_value = GameTools.GetComponent<Text>(trans, "Txt_gongsu");
        txt_attack_meta_value = GameTools.GetComponent<Text>(trans, "Txt_jingongjizhi");
        txt_attack_wood_value = GameTools.GetComponent<Text>(trans, "Txt_mugongjizhi");
        txt_attack_airr_value = GameTools.GetComponent<Text>(trans, "Txt_shuigongjizhi");
        txt_attack_fire_value = GameTools.GetComponent<Text>(trans, "Txt_huogongjizhi");
        txt_attack_soil_value = GameTools.GetComponent<Text>(trans, "Txt_tugongjizhi");
        txt_defense_meta_value = GameTools.GetComponent<Text>(trans, "Txt_jinfangyuzhi");
        txt_defense_wood_value = GameTools.GetComponent<Text>(trans, "Txt_mufangyuzhi");
        txt_defense_airr_value = GameTools.GetComponent<Text>(trans, "Txt_shuifangyuzhi");
        txt_defense_fire_value = GameTools.GetComponent<Text>(trans, "Txt_huofangyuzhi");
        txt_defense_soil_value = GameTools.GetComponent<Text>(trans, "Txt_tufangyuzhi");
        txt_weakness_value = GameTools.GetComponent<Text>(trans, "Txt_ruodianwuzhi");
        imag_weakness = GameTools.GetComponent<Image>(trans, "Img_ruodiantubiao");
    }
    /// <summary>
    /// The health text shows the current health over the maximum, e.g. "114/120".
    /// </summary>
    public void ModifyHp(int hp,int max)
    {
        // Current health is set before the maximum, so the text briefly pairs the new current with
        // the old maximum. With an old maximum of 100, ModifyHp(80,150) writes "80/100" and then
        // "80/150".
        SetAttr(EnumAttrType.iCurrHp, hp);
        SetAttr(EnumAttrType.iMaxHp, max);
    }
    /// <summary>
    /// Sets the name and then every shown attribute in a fixed order; the health and attack texts
    /// are final only after both halves of each pair are set.
    /// </summary>
    public void InitAttr(string name,CombatPartComponent fightAttr)
    {
        txt_name_value.text = name;
        SetAttr(EnumAttrType.iCurrHp, fightAttr.iCurrHp);
        SetAttr(EnumAttrType.iMaxHp, fightAttr.iMaxHp);
        SetAttr(EnumAttrType.iMinAttack, fightAttr.iMinAttack);
        SetAttr(EnumAttrType.iMaxAttack, fightAttr.iMaxAttack);
        SetAttr(EnumAttrType.fAttackInterval, fightAttr.fAttackInterval);
        SetAttr(EnumAttrType.iDefense, fightAttr.iDefense);
        SetAttr(EnumAttrType.iMetallicityAttack, fightAttr.iMetallicityAttack);
        SetAttr(EnumAttrType.iWoodAttack, fightAttr.iWoodAttack);
        SetAttr(EnumAttrType.iAirresAttack, fightAttr.iAirresAttack);
        SetAttr(EnumAttrType.iFireAttack, fightAttr.iFireAttack);
        SetAttr(EnumAttrType.iSoilAttack, fightAttr.iSoilAttack);
        SetAttr(EnumAttrType.iMetallicityDefense, fightAttr.iMetallicityDefense);
        SetAttr(EnumAttrType.iWoodDefense, fightAttr.iWoodDefense);
        SetAttr(EnumAttrType.iAirresDefense, fightAttr.iAirresDefense);
        SetAttr(EnumAttrType.iFireDefense, fightAttr.iFireDefense);
        SetAttr(EnumAttrType.iSoilDefense, fightAttr.iSoilDefense);
        SetAttr(EnumAttrType.iWeakness, fightAttr.iWeakness);
    }
    void SetAttr(EnumAttrType attrType, int value)
    {
        switch(attrType)
        {
            case EnumAttrType.iWeakness:
                // Zero or less means no weakness, so a "--" text replaces the icon.
                if (value <= 0)
                {
                    txt_weakness_value.enabled = true;
                    txt_weakness_value.text = "--";
                    imag_weakness.enabled = false;
                }
                else
                {
                    // Weakness values count from 1, so 3 selects icon index 2; anything beyond the
                    // array uses its last icon.
                    value = Mathf.Clamp(value - 1, 0, CommonTexture.WeaknessIcon.Length - 1);
                    txt_weakness_value.enabled = false;
                    imag_weakness.enabled = true;
                    imag_weakness.sprite = CommonTexture.WeaknessIcon[value];
                }
                
                break;
            case EnumAttrType.iCurrHp:
                iCurrHp = value;
                txt_hp_value.text = string.Format("{0}/{1}", iCurrHp, iMaxHp);
                break;
            case EnumAttrType.iMaxHp:
                iMaxHp = value;
                txt_hp_value.text = string.Format("{0}/{1}", iCurrHp, iMaxHp);
                break;
            case EnumAttrType.iMinAttack:
                iMinAttack = value;
                // Shown as "min-max", e.g. "12-18"; the half not being set comes from its field.
                txt_attack_value.text = string.Format("{0}-{1}", iMinAttack, iMaxAttack);
                break;
            case EnumAttrType.iMaxAttack:
                iMaxAttack = value;
                txt_attack_value.text = string.Format("{0}-{1}", iMinAttack, iMaxAttack);
                break;
            case EnumAttrType.fAttackInterval:
                // The value is forced into 0..2 before indexing the attack-speed strings, so 5
                // shows the entry at 2 and -1 the entry at 0.
                value = Mathf.Clamp(value, 0, 2);
                txt_attack_attr_value.text = string.Format("{0}", Attr.StringAttackInter[value]);
                break;
            case EnumAttrType.iDefense:
                // Defence and the elemental values below are written directly, with no stored
                // copy.
                txt_defense_value.text = string.Format("{0}", value);
                break;
            case EnumAttrType.iMetallicityAttack:
                txt_attack_meta_value.text = value.ToString();
                break;
            case EnumAttrType.iMetallicityDefense:
                txt_defense_meta_value.text = value.ToString();
                break;
            case EnumAttrType.iWoodAttack:
                txt_attack_wood_value.text = value.ToString();
                break;
            case EnumAttrType.iWoodDefense:
                txt_defense_wood_value.text = value.ToString();
                break;
            case EnumAttrType.iAirresAttack: 
                txt_attack_airr_value.text = value.ToString();
                break;
            case EnumAttrType.iAirresDefense: 
                txt_defense_airr_value.text = value.ToString();
                break;
            case EnumAttrType.iFireAttack:
                txt_attack_fire_value.text = value.ToString();
                break;
            case EnumAttrType.iFireDefense:
                txt_defense_fire_value.text = value.ToString();
                break;
            case EnumAttrType.iSoilAttack:
                txt_attack_soil_value.text = value.ToString();
                break;
            case EnumAttrType.iSoilDefense:
                txt_defense_soil_value.text = value.ToString();
                break;
        }
    }
}
