/*
 * A purchase button for a card draw. One Init sets it up from a draw-cards row, picking a
 * background by id and renaming the object. The other stores a mall package's description, id,
 * price and pay type for the click handler. Both pick the currency icon from pay_type and resize
 * it with MakePixelPerfect.
 */
using UnityEngine;

class Item_DrawCard : MonoBehaviour {

    public UILabel priceLabel;
    public UISprite payTypeSprite;
    public UISprite bgSprite;
    /// <summary>
    /// Replaces any earlier click handler on this object.
    /// </summary>
    public UIEventListener.VoidDelegate Callback
    {
        set
        {
            UIEventListener.Get(gameObject).onClick = value;   
        }
    }

    public void Init(mc_pay_draw_cards data)
    {
        // Only ids 1000 and 1001 set a name and background; any other id logs an error and keeps
        // both as they were.
        if (data.id == 1000)
        {
            name = "Item2";
            bgSprite.spriteName = "crystal_call";
        }
        else if (data.id == 1001)
        {
            name = "Item1";
            bgSprite.spriteName = "free_call";
        }
        else
        {
            Debug.LogError("error");
        }

        bgSprite.MakePixelPerfect();
        Price = data.price;
        priceLabel.text = data.price.ToString();
        // Pay types outside 0 to 2 leave the icon unchanged.
        switch (data.pay_type)
        {
            case 0:
                payTypeSprite.spriteName = "icon_crystal_";
                break;
            case 1:
                payTypeSprite.spriteName = "icon_gold";
                break;
            case 2:
                payTypeSprite.spriteName = "icon_reputation_";
                break;
        }
        payTypeSprite.MakePixelPerfect();
    }

    public int PayType { get; private set; }
    public int Price { get; private set; }
    public string Description { get; private set; }
    public int ID { get; private set; }

    public void Init(Mall_InfoGet.nest_data.nest_cardPackage package)
    {
        Description = package.desc;
        ID = package.id;
        Price = package.price;
        priceLabel.text = package.price.ToString();

        PayType = package.pay_type;
        // Here pay types 1 and 2 both show the gold icon.
        switch (package.pay_type)
        {
            case 0:
                payTypeSprite.spriteName = "icon_crystal";
                break;
            case 1:
                payTypeSprite.spriteName = "icon_gold";
                break;
            case 2:
                payTypeSprite.spriteName = "icon_gold";
                break;
        }
        payTypeSprite.MakePixelPerfect();


    }

}
