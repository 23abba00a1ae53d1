using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 章节: a chapter of one mode with its layers, state, award and ad award (a row of
/// ti_zhangjie.dat).
/// </summary>
public class Chapter
{
    public int iChapterId;
    public int iMode;
    public string strName;
    /// <summary>Where the chapter award is reached (shown as "到达{0}开启").</summary>
    public string strAwardName;
    public EChapterState State = EChapterState.EClose;
    public bool hadGetAward;
    /// <summary>The chapter award once it is finished: {templateId, count} each; empty for none.</summary>
    public int[][] award;
    /// <summary>The ad award: {templateId, count}.</summary>
    public int[] adAward;
    /// <summary>Diamonds of the first relive; each relive costs this times its number.</summary>
    public int iReliveConsume;
    public Color lightColor;
    public Color fogColor;
    public List<LayerDetails> layers = new List<LayerDetails>();
    /// <summary>Index into layers of the layer being played.</summary>
    public int iCurrLayer;

    /// <summary>(chapterId &lt;&lt; 32) + mode: the key of chapter states, wares and assist pools.</summary>
    public long Refid
    {
        get { return (((long)iChapterId) << 32) + iMode; }
    }

    public LayerDetails CurrLayerDetails
    {
        get { return layers[iCurrLayer]; }
    }

    /// <summary>
    /// The prop the ad gives for this chapter (handed out when the dungeon has loaded).
    /// </summary>
    public Props HandleGetAdAward()
    {
        return PropsManager.CreateProps(adAward[0], adAward[1]);
    }
}
