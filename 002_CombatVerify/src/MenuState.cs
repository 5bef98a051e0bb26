/*
 * Handles the main menu state. It owns the main UI, spawns a preview scene from the
 * Misc/Prefab_Show resource on entry and removes it on exit, and loads one unit avatar at a time
 * into that scene's slot. It also sends the requests that start a battle or change the default
 * formation and handles their replies: it dispatches events to PlayerController and switches to
 * combat when the enemy data is ready.
 */
using UnityEngine;
using System.Collections;

public class MenuState : GSBase, IMenuStateNetListener
{
    /// <summary>
    /// Set by the constructor, so Instance is the most recently constructed MenuState.
    /// </summary>
    private static MenuState sInstance = null;

    public static MenuState Instance
    {
        get { return sInstance; }
    }

    public MenuState()
        : base(GameState.GS_MENU)
    {
        sInstance = this;

        mMainUI = new MainUI();
    }

    /// <summary>
    /// Valid only while the preview prefab exists, since mAvatarCamera is set in EnterState.
    /// </summary>
    public Camera PerviewCamera { get { return mAvatarCamera.camera; } }

    public void BackToLoginPane()
    {
        SwitchToState(GameState.GS_LOGIN);
    }

    #region State 
    public override void Init()
    {
        mMainUI.Init();
    }

    public override void EnterState()
    {
        // Cleared on entry, so an earlier switch request does not take effect again.
        ReadyToSwitchState = false;
        mMainUI.SetActive(true);

        mPlayerController = PlayerController.Instance;

        mPrefabShow = GameObject.Instantiate(Resources.Load("Misc/Prefab_Show")) as GameObject;

        if (mPrefabShow != null)
        {
            // The preview scene is moved 1000 units up in world space, away from the origin.
            mPrefabShow.transform.Translate(0, 1000, 0, Space.World);
            mAvatarSlot = mPrefabShow.transform.FindChild("slot");
            mAvatarCamera = mPrefabShow.transform.FindChild("Camera");
        }
        else
        {
            GUIDebug.Log("Load Prefab_Show Fail");
        }
    }

    public override void ExitState()
    {
        mMainUI.SetActive(false);
        // Only the first child is destroyed here; destroying the prefab afterwards removes its
        // remaining children with it.
        if (mAvatarSlot != null && mAvatarSlot.childCount > 0)
        {
            GameObject.Destroy(mAvatarSlot.GetChild(0).gameObject);
        }

        if (mPrefabShow != null)
        {
            GameObject.Destroy(mPrefabShow);
        }
    }

    public override void UpdateState()
    {
    }

    public void ClearPreviewAvatar()
    {
        // Unity defers Destroy to the end of the frame, so DetachChildren is what brings
        // childCount to 0 at once and lets the next loaded avatar become child 0.
        for (int i = 0; i < mAvatarSlot.childCount; ++i)
        {
            GameObject.Destroy(mAvatarSlot.GetChild(i).gameObject);
        }
        mAvatarSlot.DetachChildren();
    }

    public void LoadPreviewAvatar(int baseId)
    {
        // Avatars are named after their baseId on load, so a first child with a matching name is
        // already shown; for example, baseId 7 with a child named 7 does nothing.
        if (mAvatarSlot.childCount > 0)
        {
            Transform avatar = mAvatarSlot.GetChild(0);
            if (avatar == null || !avatar.name.Equals(baseId.ToString()))
            {
                Loading.Instance().Show();
                ClearPreviewAvatar();
                CardGame.RunCoroutine(ResourceManager.Instance.CreateAvatar(baseId, UnitType.Origin, UnloadPolicy.AutoUnload, OnUnitAvatarLoaded));
            }
        }
        else
        {
            Loading.Instance().Show();
            CardGame.RunCoroutine(ResourceManager.Instance.CreateAvatar(baseId, UnitType.Origin, UnloadPolicy.AutoUnload, OnUnitAvatarLoaded));
        }        
    }

    private void OnUnitAvatarLoaded(int baseId, AvatarController avatar)
    {
        // Loading is hidden even when the load failed and avatar is null.
        if (avatar != null)
        {
            avatar.name = baseId.ToString();
            avatar.transform.parent = mAvatarSlot;
            avatar.transform.localPosition = Vector3.zero;            
            avatar.transform.localEulerAngles = Vector3.zero;

            // The camera takes its position and rotation from the avatar's preview transform, and
            // that transform's x scale becomes the orthographic size.
            mAvatarCamera.position = avatar.PreviewCameraTransform.position;
            mAvatarCamera.rotation = avatar.PreviewCameraTransform.rotation;
            mAvatarCamera.camera.orthographicSize = avatar.PreviewCameraTransform.localScale.x;            
        }
        Loading.Instance().Hide();
    }
    #endregion

    #region Start Battle
    public void ReqBattleEnemy(BatType type, int secId)
    {
        // CombatType is set before sending, so it is in place when the reply arrives; types
        // without a case send nothing.
        CombatState.CombatType = type;

        ArrayList reqData = new ArrayList();
        switch (type)
        {
            case BatType.PVE_ADVENTURE:
                reqData.Add(secId);
                NetworkManager.Instance().SendRequest(NetRequestID.Section_MonsterGet, reqData);
                break;
            case BatType.PVE_ACTVITY:
                reqData.Add(secId);
                NetworkManager.Instance().SendRequest(NetRequestID.Section_MonsterGet, reqData);
                break;
            case BatType.PVP_GOLD:
                // The PVP types all use Pvp_GameEnter and differ only in the fixed argument each
                // one passes.
                reqData.Add(1);
                NetworkManager.Instance().SendRequest(NetRequestID.Pvp_GameEnter, reqData);
                break;
            case BatType.PVP_ELIMINATION:
                reqData.Add(2);
                NetworkManager.Instance().SendRequest(NetRequestID.Pvp_GameEnter, reqData);
                break;
            case BatType.PVP_LEVEL:
                reqData.Add(3);
                NetworkManager.Instance().SendRequest(NetRequestID.Pvp_GameEnter, reqData);
                break;
        }
    }

    public void OnReqBattleEnyReady(int retCode, string retMsg)
    {
        // The event carries retCode and is dispatched for failures too; only a zero code switches
        // to combat.
        CSEvent evt = new CSEvent(CSEventID.OnEnterBattleField);
        evt.PushUserData<int>(retCode);
        PlayerController.Instance.DispatchEvent(evt);

        if (retCode == 0)
        {
            SwitchToState(GameState.GS_COMBAT);
        }
    }
    #endregion

    #region BtnBar
    public void ReqSetDefFmtIdx(int fmtIdx)
    {
        // Only indexes 1 to 3 are accepted; any other value is ignored and no request is made.
        if (fmtIdx == 1 || fmtIdx == 2 || fmtIdx == 3)
        {
            ArrayList reqData = new ArrayList();
            reqData.Add(fmtIdx);

            // Queued rather than sent here; ReqAutoEquip follows the queued request.
            NetworkManager.Instance().AppendRequestBuffer(NetRequestID.User_FormationSetToDef, reqData);
            PlayerController.Instance.ReqAutoEquip();
        }
    }

    public void OnReqSetDefFmtIdx(int retCode, int newIdx, string msg)
    {
        if (retCode == 0)
        {
            // mPlayerController is assigned in EnterState, so this reply expects the state to have
            // been entered.
            mPlayerController.DefaultFmtIndex = newIdx;
        }
        else
        {
            GUIDebug.FormatLog("Change formation failed, {0}", new object[] { msg });
        }

        CSEvent evt = new CSEvent(CSEventID.Ret_SetDefFmtIdx);
        evt.PushUserData<int>(retCode);
        PlayerController.Instance.DispatchEvent(evt);
    }
    #endregion

    private MainUI mMainUI;
    private PlayerController mPlayerController;
    /// <summary>
    /// The preview objects exist only between EnterState and ExitState.
    /// </summary>
    private GameObject mPrefabShow;
    private Transform mAvatarCamera;
    private Transform mAvatarSlot;
}
