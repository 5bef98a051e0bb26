/*
 * Shows the player's prop items in a card carousel and lets the player view details or use one. A
 * card click records clickedCardBaseId and slides the bottom-right buttons in only when the card's
 * count is above zero. Use asks for confirmation, and ConfirmUseProp checks that the refill target
 * isn't already full before sending the request. The response plays the reward, and its callbacks
 * use inDetailPane to reopen whichever pane was showing when the use was confirmed. Hide and
 * HideAndClean clear the card selection and retract the buttons.
 */
using System.Collections.Generic;
using UnityEngine;

class PackagePane : UIPane
{
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/PackagePane";

    /// <summary>
    /// Written by the reward display's confirm callback and read by its retry callback, so confirm
    /// must run first for retry to reopen the right pane.
    /// </summary>
    private bool inDetailPane;
    /// <summary>
    /// Base id of the last clicked carousel card. ConfirmUseProp sends this id, including when the
    /// use starts from the detail pane.
    /// </summary>
    public int clickedCardBaseId;

    private PropCardLoopPagePane propPane;

    private GeneralDetailPane generalDetailPane;

    private Transform bottomRightTweenTf2;
    public PackagePane()
        : base(path)
    {
        InitEvent();

        generalDetailPane = new GeneralDetailPane(DetailShowMode.PROPHOME);
        // Use from the detail pane checks the stock of the detail pane's BaseId. With zero left,
        // only a warning is shown and no dialog opens.
        generalDetailPane.usePropCallback = (go) =>
            {
                var num = PlayerController.Instance.GetPropItem(generalDetailPane.BaseId).Num;
                if (num > 0)
                {
                    var dlg = new MessageBox(MessageBox.DialogResult.OKCancel);
                    dlg.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, (xx) =>
                        {
                            ConfirmUseProp(xx);
                        });
                    dlg.SetTitle(string.Empty);
                    dlg.SetMessage(Localization.instance.Get("m_UseProp"));
                    dlg.Show();
                }
                else
                {
                    MessageBox.ShowWarningMessage(Localization.instance.Get("m_PropNumIs0"));
                }
            };
        generalDetailPane.SetReturnCallback((go) =>
        {
            generalDetailPane.Hide();
            Show();
        });

        // First child of the BottomRight2 node under the pane root. Its TweenPosition plays
        // forward to slide the buttons in and backward to slide them out.
        bottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2").GetChild(0);
        // 详情
        UIEventListener.Get(bottomRightTweenTf2.FindChild("Button1").gameObject).onClick = (go) =>
        {
            // With no card selected the button does nothing. Otherwise TimeId is reset to 0 and
            // only the selected card's base id is passed.
            if (BigCardControl.selectedCom != null)
            {
                generalDetailPane.TimeId = 0;
                generalDetailPane.BaseId = BigCardControl.selectedCom.baseId;
                generalDetailPane.Show();
                Hide();
            }
        };
        // 使用
        UIEventListener.Get(bottomRightTweenTf2.FindChild("Button2").gameObject).onClick = UseProp;
		
		// 道具轮播
		propPane = new PropCardLoopPagePane();
		propPane.cardClickCallback = delegate(GameObject go)
		{
			// Clearing first leaves only the clicked card marked as selected.
			BigCardControl.ClearCardSelectEffect();
			BigCardControl _com = go.GetComponent<BigCardControl>();
			_com.selected = true;
			if (_com.num > 0)
			{
				bottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
			}
			else
			{
				bottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
			}
			clickedCardBaseId = _com.baseId;
		};
    }

    private void InitEvent()
    {
        UIEventManager.Instance().Ret_UsePropertyItem = OnUsePropertyItem;
    }

    private void OnUsePropertyItem(CSEvent evt)
    {
        Loading.Instance().Hide();

        if (evt.GetUserData<int>(0) == 0)
        {
            var dropItems = evt.GetUserData<List<DropItem>>(1);
            DropPlayManager.Instance().ReceiveReward(dropItems, (go) =>
            {// 确认
                // Records where the use came from and hides that pane while the reward plays.
                if (generalDetailPane.IsActive())
                {
                    inDetailPane = true;
                    generalDetailPane.Hide();
                }
                else
                {
                    inDetailPane = false;
                    Hide();
                }
            }, 1.5f, (go) =>
            {// 再来一次
                if (inDetailPane)
                {
                    generalDetailPane.Show();
                }
                else
                {
                    Show();
                }
            });
                
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    private void UseProp(GameObject go)
    {
        var dlg = new MessageBox(MessageBox.DialogResult.OKCancel);
        dlg.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, ConfirmUseProp);
        dlg.SetTitle(string.Empty);
        dlg.SetMessage(Localization.instance.Get("m_UseProp"));
        dlg.Show();
    }

    private void ConfirmUseProp(GameObject go)
    {
        DB_BasePropItem baseData;
        // If the base data isn't found, or its type isn't listed below, the request is sent
        // without a capacity check.
        if (DBManager.Instance().FindBasePropItemData(clickedCardBaseId, out baseData))
        {
            // Types 2, 3 and 4 refill energy, action points and arena tokens. Using one while that
            // value is already at its maximum is blocked with a message.
            switch (baseData.type)
            {
                // 体力
                case 2:
                    if (PlayerController.Instance.Energy >= PlayerController.Instance.MaxEnergy)
                    {
                        MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_EnergyFull_Prop"));
                        return;
                    }
                    break;
                // 行动力
                case 3:
                    if (PlayerController.Instance.ActionPoint >= PlayerController.Instance.MaxActionPoint)
                    {
                        MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_ActPointFull_Prop"));
                        return;
                    }
                    break;
                // 竞技点
                case 4:
                    if (PlayerController.Instance.PvpToken >= PlayerController.Instance.MaxPvpToken)
                    {
                        MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_TicketFull_Prop"));
                        return;
                    }
                    break;
                default:
                    break;
            }
        }
        
        // Loading stays up until OnUsePropertyItem hides it.
        Loading.Instance().Show();
        PlayerController.Instance.ReqUsePropertyItem(clickedCardBaseId);
    }

    public override void Show()
    {
		propPane.Show();
        base.Show();
    }
	
	public override void HideAndClean()
	{
		BigCardControl.ClearCardSelectEffect();
		// Playing the tween backwards retracts the buttons, so the next Show starts without them
		// until a card is clicked.
		bottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        propPane.HideAndClean();
		base.HideAndClean();
	}

    public override void Hide()
    {
        BigCardControl.ClearCardSelectEffect();
        bottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        propPane.Hide();
        base.Hide();
    }
}
