using ComponentEngine;

/// <summary>
/// 宝箱: a chest standing in the way. Stepping next to it asks whether to pay its price and open
/// it (OpenTreasureChestQuestion); a free one opens at once. An opened chest stays open.
/// </summary>
public class ChestsTrigger : ITrigger
{
    public TreasureChest treasureChest;

    public ChestsTrigger(TreasureChest chest)
        : base(ETriggerType.EChests)
    {
        treasureChest = chest;
    }

    public override void OnTrigger(DomeUnitCore unit)
    {
        if (hadTrigger)
        {
            return;
        }
        if (treasureChest.iComsumeValue <= 0)
        {
            OpenTreasureChest(treasureChest, unit);
            hadTrigger = true;
            SceneLayout.TriggerUnit(unit);
            return;
        }
        Control.guiManager.OpenGUI(new QuestionGUI(string.Format(S._("是否开启{0}?"), treasureChest.strName), new OpenTreasureChestQuestion(this, unit), (int)treasureChest.Type, treasureChest.iComsumeValue));
    }

    /// <summary>
    /// Pays the chest's price, gives its award (each prop flies from the chest) and opens it. The
    /// caller has checked that the price can be paid.
    /// </summary>
    public static void OpenTreasureChest(TreasureChest chest, DomeUnitCore unit)
    {
        PropsManager.HandleUsePropsByTemplateId((int)chest.Type, chest.iComsumeValue, S._("开启宝箱"));
        if (chest.award != null)
        {
            foreach (int[] award in chest.award)
            {
                Props prop = PropsManager.CreateProps(award[0], award[1]);
                if (prop == null)
                {
                    continue;
                }
                Control.mainGUI.AppendGainProp(unit.NamePos, prop);
                PropsManager.HandleGetProps(prop, true, S._("开启宝箱"));
            }
        }
        if (unit.Action != null)
        {
            unit.Action.PlayAnimation("open", -1);
        }
    }
}
