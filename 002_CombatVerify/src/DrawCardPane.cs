/*
 * Lists purchasable card packages and routes a purchase into a PrayPane. The first Show builds one
 * package item per entry from the database enumerator. Each item's click hides this pane and opens
 * the shared PrayPane with the matching currency and per-draw price. Each item also gets a corner
 * badge showing how many draws the player can afford. The PrayPane's return callback is this
 * pane's Show, and initialized keeps repeat calls from building the items again. HideAndClean
 * restores the top-left user info style and tears down the PrayPane.
 */
using System;
using UnityEngine;

// 抽卡Pane
public class DrawCardPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/DrawCardPane";

    private Transform mCenterPanelTf; 

    private PrayPane mPrayPane;

    public DrawCardPane()
        : base(path)
	{
		// center/panel1
		mCenterPanelTf = centerTweenTf.FindChild("Panel1");

        mPrayPane = new PrayPane();
        // Returning from the pray pane calls this pane's Show, which skips Request after the first
        // time.
        mPrayPane.SetReturnCallback(Show);
	}

    private bool initialized;
	public override void Show()
	{
        if (!initialized)
        {
            Request();
            initialized = true;
        }

		base.Show();
		// Runs after base.Show so the grid and the drag restriction range are recalculated with
		// every package item that Request created.
		mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();

		UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.reputation;
	}

    private void Request()
	{
		// This is the same transform as mCenterPanelTf; new items are parented here so the UIGrid
		// lays them out.
		Transform mDrawCardLayoutTf = centerTweenTf.FindChild("Panel1");

        var enumerator = DBManager.Instance().PayDrawCardEnumerator;
        while (enumerator.MoveNext())
        {
            var go = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/ShoppingSystem/Item_CardPackage")) as GameObject;
            go.transform.parent = mDrawCardLayoutTf;

            var com = go.GetComponent<Item_DrawCard>();
            com.Init(enumerator.Current);

            // 为按钮添加回调
            if (enumerator.Current.pay_type == 2)
            {
                com.Callback = (xx) =>
                {
                    Hide();
                    mPrayPane.payType = PlayerController.PayType.Reputation;
                    mPrayPane.prayOncePrice = xx.GetComponent<Item_DrawCard>().Price;
                    mPrayPane.Show();
                };

                var cornerMarkCom = go.transform.FindChild("CornerMark").GetComponent<CornerMarkControl>();
                cornerMarkCom.updateLabelValueAction = (trans) =>
                {
                    var tmpCom = trans.parent.GetComponent<Item_DrawCard>();
                    // Number of affordable draws: for example, 2500 reputation at a price of 20
                    // gives 125, which is shown as 99+.
                    var num = PlayerController.Instance.Reputation / tmpCom.Price;
                    trans.FindChild("Label").GetComponent<UILabel>().text = num > 99 ? "99+" : num.ToString();
                };
                cornerMarkCom.Init();
            }
            else if(enumerator.Current.pay_type == 0)
            {
                com.Callback = (xx) =>
                {
                    Hide();
                    mPrayPane.payType = PlayerController.PayType.Crystal;
                    mPrayPane.prayOncePrice = xx.GetComponent<Item_DrawCard>().Price;
                    mPrayPane.Show();
                };

                var cornerMarkCom = go.transform.FindChild("CornerMark").GetComponent<CornerMarkControl>();
                cornerMarkCom.updateLabelValueAction = (trans) =>
                {
                    var tmpCom = trans.parent.GetComponent<Item_DrawCard>();
                    var num = PlayerController.Instance.Crystal / tmpCom.Price;
                    trans.FindChild("Label").GetComponent<UILabel>().text = num > 99 ? "99+" : num.ToString();
                };
                cornerMarkCom.Init();
            }
            else
            {
                Debug.LogError("error");
            }
        }
	}

    public override void HideAndClean()
    {
        UserInfoPane.Instance().TopLeftStyle = UserInfoPane.Style.expSlider;
        // Clears the shared 3D panel reference that DisplayPane uses as the parent for its layout
        // object.
        UIInfo.Instance().D3UIPanelTf = null;
        mPrayPane.HideAndClean();
        base.HideAndClean();
    }

    public override void Hide()
    {
        base.Hide();
    }
}
