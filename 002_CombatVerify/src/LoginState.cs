/*
 * Handles the login game state: it shows the login pane, sends trial, register and login requests,
 * and receives their replies through the listener callbacks. A successful login queues guide-step
 * and user-info requests. The player-data reply starts a coroutine that loads resources,
 * initializes the player and may show a daily login reward. GuideRoute then picks what follows: a
 * scripted guide battle, a resumed combat, or the menu.
 */
using UnityEngine;
using System.Collections;

public class LoginState : GSBase, ILoginStateNetListener
{
    private LoginPane mLoginPanel;

    /// <summary>
    /// Set by the constructor, so Instance refers to the most recently constructed LoginState and
    /// is null before one exists.
    /// </summary>
    private static LoginState sInstance = null;

    public static LoginState Instance
    {
        get { return sInstance; }
    }

    public LoginState()
        : base(GameState.GS_LOGIN)
    {
        sInstance = this;
    }

    #region Overide Function
    public override void Init()
    {
        PlayerController.ReloadLoginInfo();
        mLoginPanel = new LoginPane();
    }

    public override void EnterState()
    {
        // Cleared on entry, so a switch requested during an earlier visit does not fire again.
        ReadyToSwitchState = false;

        // The pane is destroyed and nulled after a successful login, so returning to this state
        // rebuilds it.
        if (mLoginPanel == null)
        {
            mLoginPanel = new LoginPane();
        }
        mLoginPanel.Show();

        BackgroundControl.Instance().Show();
        BackgroundControl.Instance().AnimationState = true;

        GUIDebug.ShowLoginUtil = true;
    }

    public override void ExitState()
    {
        // The background stays visible when leaving for any state other than combat.
        if (NextState == GameState.GS_COMBAT)
        {
            BackgroundControl.Instance().Hide();
        }
        GUIDebug.ShowLoginUtil = false;
    }

    public override void UpdateState()
    {

    }
    #endregion

    #region Local Function



    #endregion

    #region State Function

    public void BeginGuideBattle()
    {
        #region 新手
        // Each side is a six-slot array whose unassigned slots stay null; the first set is passed
        // as the player side and the two-element array as the enemy side.
        BatUserInfo playerInfo = new BatUserInfo();

        //boss
        playerInfo.BatUnits = new BatUserInfo.UnitInfo[6];
        playerInfo.BatUnits[1] = new BatUserInfo.UnitInfo(10084, 1, 7100, 0, 5400, 0, UnitType.Normal);

        //群体
        playerInfo.BatUnits[3] = new BatUserInfo.UnitInfo(10080, 1, 3450, 0, 3570, 0, UnitType.Normal);

        playerInfo.BatUnits[4] = new BatUserInfo.UnitInfo(10093, 1, 5370, 0, 5170, 0, UnitType.Normal);

        playerInfo.BatUnits[5] = new BatUserInfo.UnitInfo(10088, 1, 5150, 0, 5390, 0, UnitType.Normal);

        //我方
        BatUserInfo enemyInfo1 = new BatUserInfo();

        //前排
        enemyInfo1.BatUnits = new BatUserInfo.UnitInfo[6];
        enemyInfo1.BatUnits[1] = new BatUserInfo.UnitInfo(10027, 1, 2000, 0, 1600, 0, UnitType.Normal);

        enemyInfo1.BatUnits[2] = new BatUserInfo.UnitInfo(10007, 1, 2000, 0, 1000, 0, UnitType.Normal);

        //后排
        enemyInfo1.BatUnits[4] = new BatUserInfo.UnitInfo(10089, 1, 2000, 0, 2400, 0, UnitType.Normal);

        enemyInfo1.BatUnits[5] = new BatUserInfo.UnitInfo(10203, 1, 2000, 0, 1200, 0, UnitType.Normal);


        BatUserInfo enemyInfo2 = new BatUserInfo();

        enemyInfo2.BatUnits = new BatUserInfo.UnitInfo[6];
        enemyInfo2.BatUnits[1] = new BatUserInfo.UnitInfo(10106, 1, 99999, 0, 99999, 0, UnitType.Boss);


        // Two enemy waves: a team of four, then the boss.
        BatUserInfo[] enemyInfo = new BatUserInfo[2];

        enemyInfo[0] = enemyInfo1;
        enemyInfo[1] = enemyInfo2;



        // The combat type is set before SwitchToState, which only records the request; the
        // transition itself happens outside this method.
        CombatState.Instance.SetGuideCombatEnemy(playerInfo, enemyInfo);

        CombatState.CombatType = BatType.GUIDE;
        SwitchToState(GameState.GS_COMBAT);
        #endregion
    }

    public void ReqTryGameLogin()
    {
        ArrayList reqData = new ArrayList();
        // The trial login sends only the device's MAC address.
        reqData.Add(NetworkManager.MacAddr);

        NetworkManager.Instance().SendRequest(NetRequestID.Index_tryGame, reqData);

        // Without a bound account, the stored account info is set to empty strings.
        if (!PlayerController.HasBindAccount)
        {
            PlayerController.SetAccInfo(string.Empty, string.Empty, string.Empty);
        }
    }

    public void ReqRegistAccount(string uid, string pwd, NetReqCallback callback)
    {
        NetworkManager.Instance().ReqCallback = callback;

        ArrayList reqData1 = new ArrayList();
        reqData1.Add(uid);
        // Only the MD5 hash of the password is sent, and the same list serves both requests.
        reqData1.Add(CardGame.ComputeMD5(pwd));

        
        // Registration and login are queued in that order and then processed together, so the
        // login uses the account just registered.
        NetworkManager.Instance().AppendRequestBuffer(NetRequestID.Index_registForTest, reqData1);
        NetworkManager.Instance().AppendRequestBuffer(NetRequestID.Index_loginForTest, reqData1);
        NetworkManager.Instance().ProcessRequestBuffer();
        // Account info is stored before any reply arrives; the failure paths in the reply handlers
        // reload the saved info.
        PlayerController.SetAccInfo(uid, pwd, string.Empty);
    }

    public void OnReqRegistAccount(int retCode, string retMsg)
    {
        if (retCode == 0)
        {
          
        }
        else
        {
            // On failure the saved login info is reloaded and the remaining queued requests are
            // cancelled through CancelAllRequest.
            PlayerController.ReloadLoginInfo();
            NetworkManager.Instance().CancelAllRequest();
        }
    }

    public void ReqLogin(string uid, string pwd)
    {
        ArrayList reqData = new ArrayList();
        reqData.Add(uid);
        reqData.Add(CardGame.ComputeMD5(pwd));
        reqData.Add(false);

        NetworkManager.Instance().SendRequest(NetRequestID.Index_loginForTest, reqData);

        PlayerController.SetAccInfo(uid, pwd, string.Empty);
    }

    public void OnReqLogin(int retCode, string retMsg, bool isTryGame, Ret_LoginMessage msg)
    {
        if (retCode == 0)
        {
            // On success the pane is destroyed, the account is saved with its trial flag, and
            // session data is built from the reply's sid and key.
            mLoginPanel.Destroy();
            mLoginPanel = null;
            PlayerController.SaveAccInfo(isTryGame);
            PlayerController.Instance.GenLoginData(msg.sid, msg.key);

            // Queued rather than sent; ReqRegistAccount shows that ProcessRequestBuffer is what
            // sends such a queue.
            NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_GetGuideStep, null);
            NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_InfoGet, null);
        }
        else
        {
            // On failure the account info set by ReqLogin is replaced by the saved info before the
            // error dialog is shown.
            PlayerController.ReloadLoginInfo();
            Loading.Instance().Hide();
            ErrorCode.Instance().ShowErrorDialog(retCode, retMsg);
        }
    }

    public void OnReqPlayerData(int retCode, string retMsg, User_InfoGet.nest_data userInfo)
    {
        ValueUpdateControl.Instance().enabled = true;
        Loading.Instance().Hide();
        // Resource loading runs as a coroutine, so this reply handler returns at once.
        CardGame.RunCoroutine(InitPlayerResource(retCode, retMsg, userInfo));
    }

    private IEnumerator InitPlayerResource(int retCode, string retMsg, User_InfoGet.nest_data userInfo)
    {
        // Resources are initialized before retCode is checked, so they load even when the
        // player-data request failed.
        yield return CardGame.RunCoroutine(CardGame.Instance().InitResource());

        if (retCode == 0)
        {
            PlayerController.Instance.Init(userInfo);
            System.DateTime lastLoginTime = CardGame.ToLocalDateTime(userInfo.user.lastLoginTime);

            // The daily reward is considered only once at least one guide step is finished; for
            // example, a last login yesterday with step 3 shows the reward pane, and GuideRoute
            // then runs only from its return callback.
            if (PlayerController.Instance.FinishedGuideStep > 0)
            {
                // Only calendar days are compared, so a login earlier today skips the pane.
                if (lastLoginTime.Date < System.DateTime.Now.Date)
                {
                    LoginRewardPane loginRewardPane = new LoginRewardPane();
                    loginRewardPane.Init(System.DateTime.Now.Month, userInfo.user.keepLoginDay);
                    loginRewardPane.SetReturnCallback((GameObject go) =>
                        {
                            GuideRoute();
                        });
                    loginRewardPane.Show();
                }
                else
                {
                    GuideRoute();
                }
            }
            else
            {
                GuideRoute();
            }
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(retCode, retMsg);
        }
    }

    private void GuideRoute()
    {
        // A value of 0 or below means no guide step is finished; local card data is then cleared
        // and the scripted guide battle starts.
        int finishedGuideStep = PlayerController.Instance.FinishedGuideStep;

        if (finishedGuideStep <= 0)
        {
            CardsInfo.ClearLocalCardData();
            BeginGuideBattle();
            GuideRouter.Instance().Enter(GuideRouter.KeyStep.Act_Combat);
        }
        else
        {
            // A true result resumes a saved battle, which takes precedence over the guide and menu
            // routes.
            bool rebundle = CombatState.Instance.LoadBatSvData();

            if (rebundle)
            {
                LoadingPanel.Instance().NewPhase();
                SwitchToState(GameState.GS_COMBAT);
            }
            else
            {
                // Section 101 leads to a fixed guide step; otherwise the guide phase comes from
                // UIInfo and is entered only if one is reported.
                if (PlayerController.Instance.LastSectionID == 101)
                {
                    GuideRouter.Instance().Enter(GuideRouter.KeyStep.PreAct1_1);
                }
                else
                {
                    GuideRouter.KeyStep curKeyStep;
                    int curPhase;
                    if (UIInfo.Instance().GetGuidePhase(out curKeyStep, out curPhase))
                    {
                        GuideRouter.Instance().Enter(curKeyStep, curPhase);
                    }
                }

                SwitchToState(GameState.GS_MENU);
            }
        }

        // Runs on every route, so server updates start whichever state comes next.
        NetworkManager.Instance().StartReqSrvUpdate();
    }
    #endregion
}
