/*
 * Builds the arena screen: a gold match entry, a promotion or relegation entry chosen by the
 * server, the player's win and loss record with a rank badge, and the PVP ticket counter with a
 * buy button. The constructor wires the buttons and registers three handlers on UIEventManager.
 * The first Show sends a PVP info request, and Ret_ReqPvpInfo then fills the record, adds or
 * removes the extra match entry and calls PreShow. Starting a match goes through TryBattle's
 * checks and a confirm dialog to StartArenaBattle, which shows Loading and asks MenuState for an
 * opponent; OnEnterBattleField hides Loading and closes the pane on success. Buying tickets
 * follows the same request-then-handler path through Ret_UserPayFunction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArenaPane : UIPane
{
	private const int EliminationGamePrice = 7;
    /// <summary>
    /// Number of tickets a gold match needs; TryBattle compares PvpToken against it, and the
    /// constructor prints it on the gold item's Label2.
    /// </summary>
    private const int GoldGamePrice = 5;
	private const string path = "GUI2.0/Prefabs/MissionSystem/ArenaPane";
    private PayFuncType mPayFunType;

	private Transform mCenterPanelTf;

	private PrestigeShopPane mPrestigeShopPane;
    private bool inited = false;   //刚开始窗口关闭，第一次打开界面要请求数据，第二次打开界面时不再请求

    //龙柱文字列表
    private readonly string[] levelStr = new string[11]; 

	public ArenaPane() : base(path)
    {
        // Registers the server-reply handlers by plain assignment, so each UIEventManager slot
        // points at this pane's method until something else assigns it.
        InitEvent();

		mCenterPanelTf = centerTweenTf.FindChild("Panel1");

        //初始化龙柱文字
        levelStr[0] = "rank_E";
        levelStr[1] = "rank_E+";
        levelStr[2] = "rank_D";
        levelStr[3] = "rank_D+";
        levelStr[4] = "rank_C";
        levelStr[5] = "rank_C+";
        levelStr[6] = "rank_B";
        levelStr[7] = "rank_B+";
        levelStr[8] = "rank_A";
        levelStr[9] = "rank_A+";
        levelStr[10] = "rank_AAA";


        //竞技场金币赛
        Transform arenaGold = centerTweenTf.FindChild("Panel1").FindChild("Item1");
        UIEventListener.Get(arenaGold.gameObject).onClick = OnArenaGold;
        UILabel labelPrice = arenaGold.FindChild("Label2").GetComponent<UILabel>();
        labelPrice.text = GoldGamePrice.ToString();

        // The prestige shop gets Show as its return callback, so leaving the shop reopens this
        // pane; Button1 hides this pane before opening the shop, so only one of the two is
        // visible.
        mPrestigeShopPane = new PrestigeShopPane();
        mPrestigeShopPane.SetReturnCallback(Show);
		UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = delegate(GameObject go) {
			Hide();
			mPrestigeShopPane.Show();
		};

		UIEventListener.Get(bottomRightTweenTf.FindChild("Button2").gameObject).onClick = delegate(GameObject go) {
            // When tickets are already at the cap, no purchase dialog opens; otherwise BuyPvpToken
            // runs with a null sender, which it does not use.
            if (PlayerController.Instance.PvpToken == PlayerController.Instance.MaxPvpToken)
            {
                BubbleTextManager.Instance().Show(Localization.instance.Get("m_TicketFull"));
                return;
            }
			BuyPvpToken(null);
		};
	}

	//系统事件
	#region
	private void InitEvent()
	{
		UIEventManager.Instance().Ret_ReqPvpInfo = Ret_ReqPvpInfo;
		UIEventManager.Instance().Ret_UserPayFunction = Ret_UserPayFunction;
		UIEventManager.Instance().OnEnterBattleField = OnEnterBattleField;
    }
	#endregion
    
    //更新战绩信息
    private void UpdateRecord(Pvp_InfoGet.nest_data info)
    {
		Transform flag = go_pane.transform.FindChild("TopLeft/TweenTransform/Flag");
		
		// winRate is a fraction; for example, 0.678 becomes floor(67.8) = 67 for the localized
		// format.
		flag.FindChild("WinRateLabel").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_WinRate"), Math.Floor(info.winRate * 100));
		flag.FindChild("WinTimeLabel").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_WinTime"), info.winNum);
		flag.FindChild("LoseTimeLabel").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_LoseTime"), info.lossNum);
		UISprite sprite = flag.FindChild("RankSprite").GetComponent<UISprite>();
        // info.level indexes levelStr, so it must be 0..10; MakePixelPerfect then resizes the
        // sprite to the chosen badge.
        sprite.spriteName = levelStr[info.level];
		sprite.MakePixelPerfect();
    }

	private void UpdateTicket()
	{
		// Only the current count sits inside the color tag that [-] closes; with 0 of 10 tickets
		// the 0 is red and "/10" keeps the default color, otherwise the count is white.
		bottomRightTweenTf.FindChild("Button3/Label2").GetComponent<UILabel>().text = (PlayerController.Instance.PvpToken == 0 ? UIInfo.LabelColorRed : UIInfo.LabelColorWhite) + string.Format("{0}[-]/{1}", PlayerController.Instance.PvpToken, PlayerController.Instance.MaxPvpToken);
	}

	//系统事件回调
    private void Ret_ReqPvpInfo(CSEvent evt)
	{
        Loading.Instance().Hide();

        // User data slot 0 is the result code, where 0 means success, and slot 1 carries the info
        // record.
        if (evt.GetUserData<int>(0) == 0)
        {
			Pvp_InfoGet.nest_data info = evt.GetUserData<Pvp_InfoGet.nest_data>(1);
			UpdateRecord(info);
			
			Transform itemTf = centerTweenTf.FindChild("Panel1");
			
			// A level_race of 1 adds a promotion entry and 2 adds a relegation entry to the Panel1
			// grid, both built from the Item_Arena2 prefab and named _Item; any other value
			// removes an existing _Item.
			if (info.level_race == 1)
			{ // 晋级赛
				GameObject go = UnityEngine.Object.Instantiate(Resources.Load(Item_Arena2.path)) as GameObject;
				go.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "promote_game";
				// Reparenting keeps the world transform, so the prefab's own local scale is saved
				// and restored after the entry is attached under the grid.
				Vector3 localScale = go.transform.localScale;
				go.transform.parent = itemTf;
				go.transform.localScale = localScale;
				go.name = "_Item";
				UIEventListener.Get(go).onClick = OnPromotionGame;
			}
			else if (info.level_race == 2)
			{ // 降级赛
				GameObject go = UnityEngine.Object.Instantiate(Resources.Load(Item_Arena2.path)) as GameObject;
				go.transform.FindChild("Background").GetComponent<UISprite>().spriteName = "relegate_game";
				Vector3 localScale = go.transform.localScale;
				go.transform.parent = itemTf;
				go.transform.localScale = localScale;
				go.name = "_Item";
				UIEventListener.Get(go).onClick = OnRelegationGame;
			}
			else
			{
				Transform tf = itemTf.FindChild("_Item");
				if (tf != null)
				{
					// Destroy is deferred to the end of the frame, so the item is first moved out
					// of the grid; otherwise ForceReposition below would still lay it out.
					tf.transform.parent = UIInfo.Instance().tempNode.transform;
					UnityEngine.Object.Destroy(tf.gameObject);
				}
			}
		}
		else
		{
			ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
		}
		
		// Runs on success and on failure alike, so the pane opens even when the request fails; the
		// grid and the scroll range are recomputed after the entry changes.
		PreShow();
		mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
		mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();

		UpdateTicket();
	}
	
	private void Ret_UserPayFunction(CSEvent evt)
	{
        // Replies that arrive while the pane is hidden are ignored here.
        if (go_pane.active)
        {
            Loading.Instance().Hide();
            if (evt.GetUserData<int>(0) == 0)
            {
				UpdateTicket();
				MessageBox.ShowMessage(string.Format(Localization.instance.Get("_BuyTicketSuccess"), PlayerController.Instance.PvpToken));
            }
            else
            {
                ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
            }
        }
	}

	private void OnEnterBattleField(CSEvent evt)
	{
        if (go_pane.active)
        {
            Loading.Instance().Hide();
            if (evt.GetUserData<int>(0) != 0)
            {
                ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
            }
            else
            {
                // On success, the pane's object is deactivated directly rather than through Hide.
                NGUITools.SetActive(go_pane, false);
            }
        }
	}

	//事件完毕
	#region
	private void OnArenaGold(GameObject go)
	{
		TryBattle((int)ArenaBattleType.ARENA_GOLD);
	}

	// 晋级赛
	private void OnPromotionGame(GameObject go)
	{
		TryBattle((int)ArenaBattleType.ARENA_PROMOTIONGAME);
	}
	
	// 降级赛
	private void OnRelegationGame(GameObject go)
	{
		TryBattle((int)ArenaBattleType.ARENA_RELEGATIONGAME);
	}

    private void BuyPvpToken(GameObject go)
    {

        List<mc_pay_function> func;
        // Only the first BUY_PVP_TOKEN pay function is used, and with none found the method does
        // nothing; AssetPayFunc can stop the purchase before any dialog appears.
        if (DBManager.Instance().FindPayFuncByType(PayFuncType.BUY_PVP_TOKEN, out func) && func.Count > 0)
        {
            if (!UIUtil.AssetPayFunc(func[0]))
            {
                return;
            }

            MessageBox mb = new MessageBox(MessageBox.DialogResult.OKCancel);
            mb.SetTitle(Localization.instance.Get("m_BuyTicket"));

            // pay_type picks the cost wording: 0 for crystal, 1 for gold, 2 for reputation; any
            // other type leaves the dialog without a message.
            switch (func[0].pay_type)
            {
                case 0:
                    mb.SetMessage(string.Format(Localization.instance.Get("_AddTicket_Crystal"), func[0].price));
                    break;
                case 1:
                    mb.SetMessage(string.Format(Localization.instance.Get("_AddTicket_Gold"), func[0].price));
                    break;
                case 2:
                    mb.SetMessage(string.Format(Localization.instance.Get("_AddTicket_Reputation"), func[0].price));
                    break;
            }

		    mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, delegate (GameObject btn)
		    {
                Loading.Instance().Show();
                // Buys one unit of the pay function; the result arrives in Ret_UserPayFunction,
                // which hides Loading and refreshes the counter.
                PlayerController.Instance.ReqMallPayFunction(func[0].id, 1, PayFuncType.BUY_PVP_TOKEN);
		    });

            mb.Show();
        }
    }
	#endregion

	//战斗
	#region
	//根据每一种竞技场战斗模式都要有先决条件，比如上场英雄数，时间，次数，金币，晶石，霸气等等
	private void TryBattle(int type)
	{
		// Checks run in order: a team must be set, the card count must not exceed the cap, then
		// the mode-specific rules apply; the first failing check shows its dialog and stops.
		if (!RoleStanceInfo.Instance().CanEnterBattle())
		{
			MessageBox.ShowWarningMessage(Localization.instance.Get("m_NoRoleInTeam"));
			return;
		}

		if (PlayerController.Instance.CardNum > PlayerController.Instance.MaxCardNum)
		{ // 卡牌数量超过上限
			ExceedMessageBox exceedMB = ExceedMessageBox.CreateInstance();
			exceedMB.backAction = null;
			// The exceed dialog hides this pane through hidePrePaneAction and has no back action.
			exceedMB.hidePrePaneAction = ()=>{
				Hide();	
			};
			exceedMB.Show();
			return;
		}

		if (type == (int)ArenaBattleType.ARENA_GOLD)
		{
            // With GoldGamePrice at 5, a player holding 4 tickets gets a prompt whose button opens
            // BuyPvpToken instead of a match.
            if (PlayerController.Instance.PvpToken < GoldGamePrice)
            {
                MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_TicketNotEnought"), BuyPvpToken);
                return;
            }
			MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_BountyGameCost"), delegate(GameObject btn)
			{
				StartArenaBattle(ArenaBattleType.ARENA_GOLD);
			});
		}
		else if (type == (int)ArenaBattleType.ARENA_PROMOTIONGAME)
		{			
			// Promotion and relegation both start an ARENA_LEVEL battle; only the confirmation
			// text differs.
			MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_PromotionGameCost"), delegate(GameObject btn)
			                       {
				StartArenaBattle(ArenaBattleType.ARENA_LEVEL);
			});
		}
		else if (type == (int)ArenaBattleType.ARENA_RELEGATIONGAME)
		{			
			MessageBox.ShowMessage(string.Empty, Localization.instance.Get("m_RelegationGameCost"), delegate(GameObject btn)
			{
				StartArenaBattle(ArenaBattleType.ARENA_LEVEL);
			});
		}
	}
	
	private void StartArenaBattle(ArenaBattleType btype)
	{
        // An ArenaBattleType outside the three cases still shows Loading but sends no request.
        Loading.Instance().Show();
        switch (btype)
        {
            case ArenaBattleType.ARENA_GOLD:
		     MenuState.Instance.ReqBattleEnemy(BatType.PVP_GOLD, 0);
                break;
            case ArenaBattleType.ARENA_ELIMINATION:
			 MenuState.Instance.ReqBattleEnemy(BatType.PVP_ELIMINATION, 0);
                break;
            case ArenaBattleType.ARENA_LEVEL:
			 MenuState.Instance.ReqBattleEnemy(BatType.PVP_LEVEL, 0);
			 break;
         }

	}
	#endregion

	public override void Show()
	{
        // Only the first call requests data, and Ret_ReqPvpInfo then calls PreShow; later calls
        // skip the request, so the record and match entries keep the values from that first reply.
        if (!inited)
        {
            Loading.Instance().Show();
		    PlayerController.Instance.ReqPvpInfo();
            inited = true;
        }
        else
        { // 已试过，则直接进界面
            PreShow();
        }
	}

    /// <summary>
    /// Ignores its argument and runs the parameterless Show.
    /// </summary>
    public override void Show(GameObject go)
    {
        Show();
    }

    public override void HideAndClean()
    {
        // Cleans the prestige shop owned by this pane before cleaning the pane itself.
        mPrestigeShopPane.HideAndClean();
        base.HideAndClean();
    }
}
