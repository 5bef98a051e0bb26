/// <summary>
/// 商城道具类，以基础道具DB_BasePropItem作为基础，再添加价格等和商城相关信息
/// </summary>
public class Mall_PropItemInfo
{
    public bool ShowInMall;//是否可以商城购买
    public DB_BasePropItem BaseItem;
    public int Price;
    public PriceType PayType;
    /// <summary>
    /// An item starts hidden from the mall until SetInfo is called.
    /// </summary>
    public Mall_PropItemInfo(DB_BasePropItem baseItem) { this.BaseItem = baseItem; this.ShowInMall = false; }
    public void SetInfo(bool show, int price, int ptype)
    {
        // ptype is cast to PriceType without a check, since C# allows values that name no member.
        this.ShowInMall = show; this.Price = price; this.PayType = (PriceType)ptype;
    }
}
