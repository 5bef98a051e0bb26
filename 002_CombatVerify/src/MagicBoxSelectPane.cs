/*
 * Lets the player pick a card to train, switching between unit and equipment card lists by tab.
 * Clicking a card highlights it, looks up its training experience and time, shows them, and slides
 * in a confirm button. Confirming passes the card's base id and time id to SelectCallBack, which
 * the training screen points at its start-training request. Hiding drops the highlight and slides
 * the button out again.
 */
using UnityEngine;

// 魔法屋开启面板中的选择卡牌面板
public class MagicBoxSelectPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/CardSystem/MagicBoxSelectPane";
    /// <summary>
    /// Only the owner sets this; the confirm button calls it with base id and time id.
    /// </summary>
    public System.Action<int, int> SelectCallBack{ private get; set; }

    private MagicBoxUnitCardLoopPagePane mUnitPane;
    private MagicBoxEquipCardLoopPagePane mEquipPane;
    private Transform mLeftPanelTf;
    private UILabel mTrainingInfoLabel;
    private Transform mBottomRightTweenTf2; //底部选择cultCard ButtonBar
    /// <summary>
    /// The card currently highlighted; the confirm button reads it, so the button is only slid in
    /// after one is picked.
    /// </summary>
    private BigCardControl curSelectedCard;

    public MagicBoxSelectPane() : base(path)
    {
        mUnitPane = new MagicBoxUnitCardLoopPagePane();
        mUnitPane.gameObject.name = "MagicUnitPane";
        mUnitPane.cardClickCallback = SelectCard;
        mEquipPane = new MagicBoxEquipCardLoopPagePane();
        mEquipPane.cardClickCallback = SelectCard;

        mLeftPanelTf = leftTweenTf.FindChild("Panel1");
        mLeftPanelTf.GetChild(0).GetComponent<TabControl>().onClick = ShowUnits;
        mLeftPanelTf.GetChild(1).GetComponent<TabControl>().onClick = ShowEquips;

        mTrainingInfoLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();

        //右下角选择按钮
        mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button1").gameObject).onClick = delegate(GameObject go)
        {
            if(SelectCallBack != null)
            {
                SelectCallBack(curSelectedCard.baseId, curSelectedCard.timeId);   
            }
        };
    }

    private void ShowUnits(GameObject go)
    {
        // Switching tab slides the confirm button out, so confirming needs a card picked in the
        // new list.
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        mUnitPane.Show();
        mEquipPane.Hide();
    }

    private void ShowEquips(GameObject go)
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        mEquipPane.Show();
        mUnitPane.Hide();
    }

    private void ShowTreasures(GameObject go)
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        mUnitPane.Hide();
        mEquipPane.Hide();
    }

    private void SelectCard(GameObject go)
    {
        // The previous card is deselected so only one is highlighted.
        if(curSelectedCard != null)
        {
            curSelectedCard.selected = false;
        }
        curSelectedCard = go.GetComponent<BigCardControl>();
        curSelectedCard.selected = true;

        // Experience depends on LastSectionID divided by 100 with integer division (e.g. 305 gives
        // 3) and on the card's star level; the training time depends only on the star level.
        int addedExp = 
            DBManager.Instance().GetCardCultivateExp(PlayerController.Instance.LastSectionID / 100, curSelectedCard.starLevel);
        int cost = DBManager.Instance().GetCardCultivateTime(curSelectedCard.starLevel);
        mTrainingInfoLabel.text = string.Format(Localization.instance.Get("_CulCardInfo"), UIUtil.SecsToHHMMSS(cost), addedExp); 
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
    }

    #region Pane实现

    public override void Show()
    {
        PreShow();
        // The training label starts at zero time and experience until a card is picked.
        ActivateTab(1);
        mTrainingInfoLabel.text = string.Format(Localization.instance.Get("_CulCardInfo"), "00:00:00", 0);     
    }

    public override void Hide()
    {
        // Only the highlight is cleared; curSelectedCard still refers to the card.
        if(curSelectedCard != null)
        {
            curSelectedCard.selected = false;
        }
        mUnitPane.Hide();
        mEquipPane.Hide();
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        PreHide();
    }

    public override void HideAndClean()
    {
        if(curSelectedCard != null)
        {
            curSelectedCard.selected = false;
        }
        mUnitPane.HideAndClean();
        mEquipPane.HideAndClean();

        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        base.HideAndClean();
    }
    #endregion
}
