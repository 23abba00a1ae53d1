using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 商城商品: one ware of the diamond store (ti_zuanshi_shangcheng.dat) and what buying it gives.
/// </summary>
public class StoreData
{
    public int iGuid;
    public int iLinkId;
    public string strProductId;     //Google Play sku
    public string strName;
    public string strIcon;
    public string strDes;
    /// <summary>The store's own price text (sku details), shown instead of Price once known.</summary>
    public string strFinalPrice;
    /// <summary>The screen the store was opened from (statistics).</summary>
    public string strOpenGUIName;
    /// <summary>0 plain, 1 hot, 2 discount.</summary>
    public int flag;
    public bool hadNightModel;
    /// <summary>Times it may be bought (-1 = no limit) and times it was bought.</summary>
    public int iMaxBuyTime;
    public int iHadBuyTime;
    /// <summary>Goods of a purchase, of the first purchase ever and of the first one of a day.</summary>
    public List<Props> toGetGoods;
    public List<Props> firChargeAward;
    public List<Props> dailyFirChargeAward;
    public Texture2D texPhoto;

    public float Price { get; set; }

    /// <summary>
    /// The price charged, in the store's currency unit.
    /// </summary>
    public float FinalPrice
    {
        get { return Price; }
    }

    /// <summary>
    /// "templateId,count|…" as props (for showing them); "-1" or empty gives an empty list.
    /// </summary>
    public static List<Props> InitGoods(string info)
    {
        List<Props> goods = new List<Props>();
        if (info == null || info == string.Empty || info == "-1")
        {
            return goods;
        }
        foreach (string item in info.Split('|'))
        {
            string[] v = item.Split(',');
            Props p = PropsManager.CreateProps(int.Parse(v[0]), int.Parse(v[1]));
            if (p != null)
            {
                goods.Add(p);
            }
        }
        return goods;
    }

    /// <summary>
    /// A new period of buying: the times bought start again.
    /// </summary>
    public void Reset()
    {
        iHadBuyTime = 0;
    }

    public void HandleGetGoods()
    {
        foreach (Props p in toGetGoods)
        {
            PropsManager.HandleGetProps(p.iTempleteId, p.iCurrStack, false, strName);
        }
    }
}
