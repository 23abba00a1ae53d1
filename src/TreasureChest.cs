/// <summary>
/// 宝箱: a chest of the chest table (ti_baoxiang.dat). Opening it costs iComsumeValue of the
/// currency Type and gives its award ({templateId, count} each). iSmallType is the kind of chest
/// its unit is (5 box, 10 jar, 14 enchant chest), which picks its mark on the map.
/// </summary>
public class TreasureChest
{
    public int iId;
    public string strName;
    public string strModel;
    public int iSmallType;
    public EComsumeType Type;
    public int iComsumeValue;
    public int[][] award;
}
