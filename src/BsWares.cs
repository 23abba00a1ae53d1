/// <summary>
/// A ware of the mystery store's table: template, price and how many may be bought.
/// </summary>
public class BsWares
{
    public int iTempleteId;
    public int iPrice;
    public int iMaxCount;
}
