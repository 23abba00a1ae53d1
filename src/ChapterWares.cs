using System.Collections.Generic;

/// <summary>
/// The mystery store wares of a chapter and mode (ti_npc_shangcheng.dat), in the dungeon and in
/// town, with how many of each list are offered.
/// </summary>
public class ChapterWares
{
    public int iChapterId;
    public int iMode;
    public List<BsWares> dungeon_gold_wares;
    public List<BsWares> dungeon_diamond_wares;
    public List<BsWares> town_gold_wares;
    public List<BsWares> town_diamond_wares;
    public int iDungeonGoldWaresCount;
    public int iDungeonDiamondWaresCount;
    public int iTownGoldWaresCount;
    public int iTownDiamondWaresCount;
}
