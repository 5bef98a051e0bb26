/// <summary>
/// 卡牌礼包类，提供卡牌礼包基本信息：价格、数量等
/// </summary>
public class Mall_CardPackage
{
    public int id;
    public string name;
    public int goods_type;
    public string content;
    public int price;
    public int pay_type;
    public string desc;

    /// <summary>
    /// Copies each of the seven fields straight from the nested package record, with no checking or
    /// conversion.
    /// </summary>
    public Mall_CardPackage(Mall_InfoGet.nest_data.nest_cardPackage package)
    {
        this.id = package.id;
        this.name = package.name;
        this.goods_type = package.goods_type;
        this.content = package.content;
        this.price = package.price;
        this.pay_type = package.pay_type;
        this.desc = package.desc;
    }
}
