/*
 * Offers choices when the card count is over the limit: open the upgrade screen, open the card
 * store, or pay to extend storage. While enabled, the box installs its own handler for the pay
 * result in UIEventManager and keeps the handler that was there before, which Destroy puts back.
 * Show and Hide play the GokitAniCtrl animation and toggle the object, and Destroy also removes
 * the object half a second later.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 转生界面提升卡牌栏框
/// </summary>
class ExceedMessageBox : MonoBehaviour
{
    /// <summary>
    /// This is the handler that was installed before this box; ResetEvent restores it.
    /// </summary>
    private ObserverBase.EventHandleFunction mPrevPayFunction;

    public Transform upgradeBtnTf;
    public Transform sellBtnTf;
    public Transform extendBtnTf;

    public Transform go1Tf;
    public Transform go2Tf;

    public UILabel numLabel;

    public System.Action backAction; // 角色界面回退（专用）
    public System.Action hidePrePaneAction;

    /// <summary>
    ///  创建提示框实例
    /// </summary>
    /// <returns></returns>
    public static ExceedMessageBox CreateInstance()
    {
        GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Gadgets/ExceedMessageBox")) as GameObject;
        // The box is created inactive, so OnEnable, and with it the handler takeover, waits until
        // Show.
        NGUITools.SetActive(go, false);
        go.transform.parent = UIInfo.Instance().tempNode.transform;
        go.transform.localPosition = Vector3.zero;

        return go.GetComponent<ExceedMessageBox>();
    }

    /// <summary>
    /// 初始化关联事件，强制扩充
    /// </summary>
    private void InitEvent()
    {
        ObserverBase.EventHandleFunction current = UIEventManager.Instance().Ret_UserPayFunction;
        // Delegates built from the same method on the same object compare equal, so re-enabling
        // does not overwrite the saved handler with this box's own.
        if (current != (ObserverBase.EventHandleFunction)Ret_UserPayFunction)
            mPrevPayFunction = current;
        UIEventManager.Instance().Ret_UserPayFunction = Ret_UserPayFunction;
    }

    private void ResetEvent()
    {
        UIEventManager.Instance().Ret_UserPayFunction = mPrevPayFunction;
    }

    private void Ret_UserPayFunction(CSEvent evt)
    {
        Loading.Instance().Hide();

        // User data 0 is the error code, with 0 meaning success; on success, user data 1 fills in
        // the extend message.
        int errorCode = evt.GetUserData<int>(0);
        if (errorCode == 0)
        {
            MessageBox.ShowMessage(string.Format(Localization.instance.Get("_ExtendSuccess"), evt.GetUserData<int>(1)));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(errorCode);
        }

        // 返回
        if (backAction != null)
            backAction();
    }

    /// <summary>
    /// Runs on every enable, so Hide followed by Show takes the handler over again while keeping
    /// the saved previous handler.
    /// </summary>
    private void OnEnable()
    {
        InitEvent();

        numLabel.text = string.Format(Localization.instance.Get("_CardNum"), PlayerController.Instance.CardNum, PlayerController.Instance.MaxCardNum);

        // 转生并合成，界面切换
        UIEventListener.Get(upgradeBtnTf.gameObject).onClick = (go) =>
        {
            // Destroy restores the earlier pay handler before the screen switches.
            Destroy();
            hidePrePaneAction();
            MainPane.Instance().ShowUpgradePane();
        };

        // 卖出界面切换
        UIEventListener.Get(sellBtnTf.gameObject).onClick = (go) =>
        {
            Destroy();
            hidePrePaneAction();
            MainPane.Instance().ShowCardStorePane();
        };

        // 强制扩充
        UIEventListener.Get(extendBtnTf.gameObject).onClick = (go) =>
        {
            // 本prefab的隐藏
            Hide();

            MessageBox mb = new MessageBox(MessageBox.DialogResult.OKCancel);
            mb.SetTitle(string.Empty);
            mb.SetMessage(string.Format(Localization.instance.Get("_BuyExtend_Crystal"), DBManager.Instance().extendPayFunction.price));
            mb.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, (go3) =>
            {
                Loading.Instance().Show();
                // The result comes back through Ret_UserPayFunction, which hides this Loading
                // indicator.
                PlayerController.Instance.ReqMallPayFunction(DBManager.Instance().extendPayFunction.id, 1, PayFuncType.EXTEND_CARD_STORE);
            });
            mb.SetLeftButton(Localization.instance.Get("Cancel"), MessageBox.Btn_bg.normal, (go3) =>
            {
                // Cancel brings the box back; OnEnable runs again and rebinds the buttons.
                Show();
            });
            mb.Show();
        };
    }

    // 隐藏并释放Ui元素 供外界直接使用

    public void Show()
    {
        NGUITools.SetActive(gameObject, true);
        // Go1 starts shrunk to near zero; DelayHide restores its scale.
        go1Tf.localScale = UIInfo.closeToZero;

        // 通过关联的背景布局色块进行大小的显示，注意隐藏时并不能直接隐藏
        gameObject.transform.FindChild("Go1/Background").GetComponent<UIStretch>().uiCamera = UIInfo.Instance().D2UICamera;

        gameObject.GetComponent<GokitAniCtrl>().Play(false);
    }
    public void Hide()
    {
        gameObject.GetComponent<GokitAniCtrl>().Play(true);
        UICoroutineManager.Instance().StartCoroutine(DelayHide(0.5f));
    }
    IEnumerator DelayHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        NGUITools.SetActive(gameObject, false);
        go1Tf.localScale = Vector3.one; // 以便下次显示布局又正常了
        // After hiding, the Go2 sprite's colour is reset to white at alpha 100/255.
        go2Tf.GetComponent<UISlicedSprite>().color = new Color(1, 1, 1, 100f / 255);
    }

    public void Destroy()
    {
        // The handler is restored before the 0.5 second close, so later pay results reach the
        // earlier handler.
        ResetEvent();

        gameObject.GetComponent<GokitAniCtrl>().Play(true);
        UICoroutineManager.Instance().StartCoroutine(DelayDestroy(0.5f));
    }
    IEnumerator DelayDestroy(float delay)
    {
        yield return new WaitForSeconds(delay);
        NGUITools.SetActive(gameObject, false);
        Destroy(gameObject);
    }
}
