/*
 * Game state for SDK login. Init reloads stored login info and initialises the SDK. EnterState
 * starts an SDK login and shows a mask whose click retries the login. Network replies come in
 * through the listener methods. ReqUserInfo queues the guide-step and user-info requests on a zero
 * code. OnReqPlayerData starts a coroutine that loads resources and initialises the player.
 * GuideRoute then picks the scripted guide battle, a saved combat, or the menu. The instance built
 * most recently is reachable through Instance.
 */
using UnityEngine;
using System.Collections;
public class SDKLoginState : GSBase, ILoginStateNetListener
{
    /// <summary>
    /// Set by the constructor, so it holds the most recently built state and is null before any is
    /// built.
    /// </summary>
    static SDKLoginState sInstance = null;
    GameObject mLoginMaskGo;

    public SDKLoginState() : base(GameState.GS_LOGIN)
    {
        sInstance = this;
    }

    public static SDKLoginState Instance
    {
        get
        {
            return sInstance;
        }
    }

    private GameObject loginMask 
    { 
        get 
        {
            // The mask is built lazily on first read and kept until DestroyMask. It starts hidden,
            // so showing it is left to the reader.
            if (mLoginMaskGo == null)
            {
                mLoginMaskGo = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Login/LoginMask")) as GameObject;
                mLoginMaskGo.transform.parent = UIInfo.Instance().tempNode.transform;
                mLoginMaskGo.transform.localPosition = Vector3.zero;
                NGUITools.SetActive(mLoginMaskGo, false);
                UIEventListener.Get(mLoginMaskGo).onClick = (go) =>
                {
                    // With no network a localized warning is shown. Otherwise the SDK login is
                    // called again with two empty arguments, the same call EnterState makes.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        MessageBox.ShowWarningMessage(Localization.instance.Get("_NetNotReachable"));
                    }
                    else
                    {
                        SeltenorSdk.CallPluginMethod(PluginMethod.Login, new string[] {string.Empty, string.Empty});
                    }                    
                };
            }

            return mLoginMaskGo;
        }
    }

    public override void Init()
    {
        PlayerController.ReloadLoginInfo();
        SeltenorSdk.CallPluginMethod(PluginMethod.InitKLSDK, 
                               new string[]{
                                            SeltenorSdk.location,
                                            SeltenorSdk.productId, 
                                            SeltenorSdk.unionId, 
                                            SeltenorSdk.unionSid, 
                                            SeltenorSdk.gameCode});
        GUIDebug.Log("InitKLSDK");
    }

    public override void EnterState()
    {
        ReadyToSwitchState = false;
        GUIDebug.Log("SDK_LOGIN");
        SeltenorSdk.CallPluginMethod(PluginMethod.Login, new string[] { string.Empty, string.Empty });
        // Reading loginMask here creates the mask on the first entry.
        NGUITools.SetActive(loginMask, true);
        BackgroundControl.Instance().Show();
        GUIDebug.ShowLoginUtil = true;
    }

    public override void ExitState()
    {
        // The background stays shown when leaving for any state other than combat.
        if (NextState == GameState.GS_COMBAT)
        {
            BackgroundControl.Instance().Hide();
        }
        GUIDebug.ShowLoginUtil = false;
    }

    /// <summary>
    /// Does nothing when no mask exists. After it runs, the next read of loginMask builds a fresh
    /// mask.
    /// </summary>
    public void DestroyMask()
    {
        if (mLoginMaskGo != null)
        {
            Object.Destroy(mLoginMaskGo);
            mLoginMaskGo = null;
        }
    }

    public override void UpdateState()
    {
    }

    public void BeginGuideBattle()
    {
        // Each side uses six slots, with null marking an empty slot. The player fields four units.
        BatUserInfo playerInfo = new BatUserInfo()
        {
            BatUnits = new BatUserInfo.UnitInfo[]
            {
                null,                                            
		        new BatUserInfo.UnitInfo(10084,1,7100,0,5400,0,UnitType.Normal),		
		        null,                                            
		        new BatUserInfo.UnitInfo(10080,1,3450,0,3570,0,UnitType.Normal),		
		        new BatUserInfo.UnitInfo(10093,1,5370,0,5170,0,UnitType.Normal),		
		        new BatUserInfo.UnitInfo(10088,1,5150,0,5390,0,UnitType.Normal) 	
            }
        };
        // Two enemy entries; the second holds a single Boss unit in slot index 1.
        BatUserInfo[] enemyInfo = new BatUserInfo[]
        {
            new BatUserInfo()
            {
                BatUnits = new BatUserInfo.UnitInfo[]
                {
                    null,
                    new BatUserInfo.UnitInfo(10027,1,2000,0,1600,0,UnitType.Normal),
                    new BatUserInfo.UnitInfo(10007,1,2000,0,1000,0,UnitType.Normal),
                    null,
                    new BatUserInfo.UnitInfo(10089,1,2000,0,2400,0,UnitType.Normal),
                    new BatUserInfo.UnitInfo(10203,1,2000,0,1200,0,UnitType.Normal),
                }
            },
            new BatUserInfo()
            {
                BatUnits = new BatUserInfo.UnitInfo[]
                {
                    null,
                    new BatUserInfo.UnitInfo(10106,1,99999,0,99999,0,UnitType.Boss),
                    null,
                    null,
                    null,
                    null,
                }
            }
        };
 
        CombatState.Instance.SetGuideCombatEnemy(playerInfo, enemyInfo);
        CombatState.CombatType = BatType.GUIDE;
        SwitchToState(GameState.GS_COMBAT);
    }

    public void ReqUserInfo(int retCode, string retMsg)
    {
        // On a zero code both requests are queued first and then sent by one buffer flush.
        // Otherwise stored login info is reloaded, loading is hidden and the error is shown.
        if (retCode == 0)
        {
            NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_GetGuideStep, null);
            NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_InfoGet, null);
            NetworkManager.Instance().ProcessRequestBuffer();
        }
        else
        {
            PlayerController.ReloadLoginInfo();
            Loading.Instance().Hide();
            ErrorCode.Instance().ShowErrorDialog(retCode, retMsg);
        }
    }

    private IEnumerator InitPlayerResource(int retCode, string retMsg, User_InfoGet.nest_data userInfo)
    {
        // Resource initialisation runs to completion before retCode is checked, so resources load
        // even when the request failed.
        yield return CardGame.Instance().StartCoroutine(CardGame.Instance().InitResource());
        if (retCode == 0)
        {
            PlayerController.Instance.Init(userInfo);
            System.DateTime lastLoginTime = CardGame.ToLocalDateTime(userInfo.user.lastLoginTime);
            System.DateTime todayDate = System.DateTime.Now;
            // The reward pane shows only when at least one guide step is done and the last login
            // fell on an earlier local date. For example, yesterday 23:59 against today 00:01
            // qualifies. Routing then waits for the pane's return callback.
            if (PlayerController.Instance.FinishedGuideStep > 0
                && lastLoginTime.Date < todayDate.Date)
            {
                LoginRewardPane loginPane = new LoginRewardPane();
                loginPane.Init(System.DateTime.Now.Month, userInfo.user.keepLoginDay);
                loginPane.SetReturnCallback((go) =>
                {
                    GuideRoute();
                });
                loginPane.Show();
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

    public void OnReqPlayerData(int retCode, string retMsg, User_InfoGet.nest_data userInfo)
    {
        // These two steps run at once; the rest runs in a coroutine started on CardGame.
        ValueUpdateControl.Instance().enabled = true;
        Loading.Instance().Hide();
        CardGame.Instance().StartCoroutine(InitPlayerResource(retCode, retMsg, userInfo));
    }

    void GuideRoute()
    {
        // A step count of zero or less means the guide has not started, so the scripted battle
        // begins.
        int finishStep = PlayerController.Instance.FinishedGuideStep;
        if (finishStep <= 0)
        {
            BeginGuideBattle();
            GuideRouter.Instance().Enter(GuideRouter.KeyStep.Act_Combat);
        }
        else
        {
            // Loaded combat data resumes combat. Otherwise section 101 enters PreAct1_1, any other
            // section enters the guide phase from UIInfo if one is returned, and the state moves
            // to the menu.
            if (CombatState.Instance.LoadBatSvData())
            {
                LoadingPanel.Instance().NewPhase();
                SwitchToState(GameState.GS_COMBAT);
            }
            else
            {
                if(PlayerController.Instance.LastSectionID == 101)
                    GuideRouter.Instance().Enter(GuideRouter.KeyStep.PreAct1_1);
                else
                {
                    GuideRouter.KeyStep key;
                    int val;
                    if (UIInfo.Instance().GetGuidePhase(out key, out val))
                        GuideRouter.Instance().Enter(key, val);
                }
                SwitchToState(GameState.GS_MENU);
            }
        }

        // Server update requests start after every route, including the guide battle.
        NetworkManager.Instance().StartReqSrvUpdate();
    }
}
