/// <summary>
/// 神秘商店商品: a ware on offer, its item (shown with its attributes), price, currency and the
/// count left.
/// </summary>
public class Wares : System.IComparable
{
    public Props prop;
    public int Price;
    public int MaxCount;
    public EComsumeType comsumeType;

    public Wares(BsWares bs, EComsumeType type)
    {
        prop = PropsManager.CreateProps(bs.iTempleteId);
        Price = bs.iPrice;
        MaxCount = bs.iMaxCount;
        comsumeType = type;
    }

    /// <summary>
    /// Pays n times the price and gives n items: the item shown first (a new one is shown next).
    /// True when none are left.
    /// </summary>
    public bool HandleBuy(int n)
    {
        PropsManager.HandleUsePropsByTemplateId((int)comsumeType, Price * n, S._("神秘商店"), false);
        if (prop.iMaxStack > 1)
        {
            PropsManager.HandleGetProps(prop.iTempleteId, n, false, S._("神秘商店"));
        }
        else
        {
            for (int i = 0; i < n; i++)
            {
                PropsManager.HandleGetProps(prop, false, S._("神秘商店"));
                prop = PropsManager.CreateProps(prop.iTempleteId);
            }
        }
        MaxCount -= n;
        return MaxCount <= 0;
    }

    /// <summary>
    /// Diamond wares first, then by item.
    /// </summary>
    public int CompareTo(object obj)
    {
        Wares w = obj as Wares;
        if (w.comsumeType != comsumeType)
        {
            return comsumeType.CompareTo(w.comsumeType);
        }
        return prop.CompareTo(w.prop);
    }
}
