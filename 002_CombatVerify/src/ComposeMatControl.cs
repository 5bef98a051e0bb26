/*
 * Fills one material slot on a compose screen with an icon, a border and a have/need count label.
 * Init and InitAsNull set BaseId first, which picks the icon and border. They then set NeedNum,
 * which reads the owned amount for that id. The label turns green when there is enough, or red
 * with a blinking alpha effect when there is not.
 */
using UnityEngine;

public class ComposeMatControl : MonoBehaviour
{
    public UISprite iconSprite; // 合成的素材图标

    public UILabel numLabel; // 数量
    public AlphaControl numLabelCom; // 数量

    public UISprite borderSprite; // 边框

    private int mBaseId;
    private int mNeedNum;

    public void Init(int baseId, int num)
    {
        iconSprite.transform.localScale = new Vector3(96, 96, 1);
        numLabel.transform.localScale = new Vector3(35, 35, 1);

        // BaseId comes first, because the NeedNum setter reads mBaseId to count what is owned.
        BaseId = baseId;
        NeedNum = num;
    }

    public void InitAsNull()
    {
        BaseId = 0;
        NeedNum = 0;

        // A near-zero scale hides the slot while keeping it in the layout. It comes after BaseId,
        // whose setter gives the icon its full size.
        iconSprite.transform.localScale = UIInfo.closeToZero;
        numLabel.transform.localScale = UIInfo.closeToZero;
    }

    public int BaseId
    {
        get
        {
            return mBaseId;
        }
        set
        {
            mBaseId = value;
            // Ids whose division by 100000 gives 6 (600000 to 699999) take the fragment branch;
            // the icon id is the remainder, so 612345 uses icon 12345, drawn at 80 instead of 96.
            if (mBaseId / 100000 == 6)
            {
                UIAtlasManager.Instance().SetIconSprite(iconSprite, value % 100000);
                iconSprite.transform.localScale = new Vector3(80, 80, 1); // 碎片图标比较小一点
                if (borderSprite != null)
                {
                    borderSprite.spriteName = "border4";
                }
            }
            else
            {
                UIAtlasManager.Instance().SetIconSprite(iconSprite, value);
                iconSprite.transform.localScale = new Vector3(96, 96, 1);
                if (borderSprite != null)
                {
                    borderSprite.spriteName = "border_white";
                }
            }
        }
    }

    public int NeedNum
    {
        get
        {
            return mNeedNum;
        }

        set
        {
            int num;
            if (mBaseId / 100000 == 6)
                num = PlayerController.Instance.GetFragNum(mBaseId); // 根据id获取数量信息 碎片
            else
                num = PlayerController.Instance.GetCardNumByBaseId(BaseId); // 根据baseId获取数量信息 素材，属性
            // A count of -1 is shown as 0.
            if (num == -1)
                num = 0;
            numLabel.text = string.Format("{0}/{1}", num, value);

            // 数量不足时进行提示
            if (num >= value)
            {
                numLabel.color = Color.green;
                numLabelCom.Stop();
            }
            else
            {
                numLabel.color = Color.red;
                numLabelCom.Play();
            }

            mNeedNum = value;
        }
    }
}
