/*
 * Lets the player redeem a gift code. The button handler checks the typed text locally and sends
 * it to the server. The registered response handler either plays the reward or shows the error for
 * the returned code. The Loading indicator is shown before the request and hidden in the response
 * handler.
 */
using System.Text.RegularExpressions;
using UnityEngine;

// 礼包码Pane
class GiftCodePane : UIPane
{
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/GiftCodePane";

    public GiftCodePane()
        : base(path)
    {
        InitEvent();

        // 右下
        // 输入按钮
        UIEventListener.Get(bottomRightTweenTf.FindChild("Button1").gameObject).onClick = RequestCosumeGiftCode;
    }

    private void InitEvent()
    {
        UIEventManager.Instance().Ret_ConsumeGiftCode = Ret_ConsumeGiftCode;
    }

    private void Ret_ConsumeGiftCode(CSEvent evt)
    {
        Loading.Instance().Hide();

        // Slot 0 is the result code, with 0 meaning success; slot 1 then holds the reward data.
        if (evt.GetUserData<int>(0) == 0)
        {
            // Puts the input label back to its localized prompt text in white, so the used code
            // isn't left in the box.
            var lab = centerTweenTf.FindChild("Input/Label").GetComponent<UILabel>();
            lab.text = Localization.instance.Get("PleaseInput");
            lab.color = Color.white;
            
            var data = evt.GetUserData<User_ConsumeGiftCode.nest_data>(1);
            DropPlayManager.Instance().ReceiveReward(data, delegate(GameObject go)
            {// 确认
                Hide();
            }, 1.5f, delegate(GameObject go)
            {// 再来一次
                Show();
            });
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(evt.GetUserData<int>(0));
        }
    }

    //-------------------------------------------
    // 向服务器请求消费一次礼包码
    private void RequestCosumeGiftCode(GameObject go)
    {
        var str = centerTweenTf.FindChild("Input/Label").GetComponent<UILabel>().text;
        // The player's own invite friend code is refused before any request is sent.
        if (str == PlayerController.Instance.InviteFriendCode.ToString())
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_InvitationCodeCantSelf"));
            return;
        }

        // Accepts one or more ASCII letters and digits only; spaces, symbols or empty text fail.
        if (!Regex.IsMatch(str, "^[A-Za-z0-9]+$"))
        {
            MessageBox.ShowMessage(Localization.instance.Get("m_GiftCodeInvalid"));
        }
        else
        {
            Loading.Instance().Show();
            PlayerController.Instance.RequestConsumeGiftCode(str);
        }
    }
}
