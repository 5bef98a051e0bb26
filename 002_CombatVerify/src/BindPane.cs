/*
 * Lists the social platforms the player can link, and drives binding, rebinding and unbinding
 * through GartaFen before saving the result to the server. The static platformId is the shared
 * state: zero means nothing is bound, and InvitationPane reads it through the two static getters.
 * Binding runs Bind, then NetworkManager's OnBind, then a save request. The reply to that request,
 * in Ret_UserSaveSNSInfo, decides which items offer Bind or UnBind.
 */
using UnityEngine;

public class BindPane : UIPane
{
    static int platformId;
    const string path = "GUI2.0/Prefabs/FriendSystem/BindPane";
    private bool initialized;

    public BindPane() : base(path)
    {
        InitEvent();
    }

    void InitEvent()
    {
        UIEventManager.Instance().Ret_UserGetSNSList = Ret_UserGetSNSList;
        UIEventManager.Instance().Ret_UserSaveSNSInfo = Ret_UserSaveSNSInfo;
        NetworkManager.Instance().OnBind = OnBind;
    }

    public static int getBindedPlatFormId()
    {
        return platformId;
    }

    public static bool isAnyPlatBinded()
    {
        if (platformId == 0)
        {
            return false;
        }
        return true;
    }

    void Ret_UserSaveSNSInfo(CSEvent evt)
    {
        Loading.Instance().Hide();
        // A non-zero error code only hides the loading indicator, and the item buttons stay as
        // they were.
        int errorCode = evt.GetUserData<int>(0);
        if (errorCode == 0)
        {
            // A successful save with platformId 0 is the reply to UnBind, so every list item
            // offers Bind again.
            if (platformId == 0)
            {
                Transform tfItems = centerTweenTf.FindChild("Panel1");
                for (int i = tfItems.childCount; i > 0; i--)
                    tfItems.GetChild(i - 1).GetComponent<Item_Bind>().EnableBind(Bind);
                return;
            }
            Transform tfParent = centerTweenTf.FindChild("Panel1");
            for (int i = tfParent.childCount; i > 0; i--)
            {
                GameObject go = tfParent.GetChild(i - 1).gameObject;
                Item_Bind comp = go.GetComponent<Item_Bind>();
                // Only the item for the just-bound platform offers UnBind, and every other item is
                // disabled.
                if (comp.PlatformID == platformId)
                {
                    comp.EnableUnBind(UnBind);
                }
                else
                    comp.Disable();
            }
        }
    }

    void Ret_UserGetSNSList(CSEvent evt)
    {
        int[] snsArray = evt.GetUserData<int[]>(0);
        Transform tfParent = centerTweenTf.FindChild("Panel1");
        bool isBind = false;
        // platformId is loaded from the player's saved platform before the loop, so BindOldUser
        // passes that platform to GartaFen when an item is bound.
        platformId = PlayerController.Instance.SNSPlatformId;

        foreach (int snsId in snsArray)
        {
            GameObject obj = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Bind);
            obj.transform.parent = tfParent;
            Item_Bind comp = obj.GetComponent<Item_Bind>();
            comp.Init(snsId);

            // BindOldUser is called once for every item that reports itself bound.
            if (comp.IsBinded == true)
            {
                isBind = true;
                BindOldUser(PlayerController.Instance.SNSUserName, PlayerController.Instance.SNSToken, PlayerController.Instance.SNSTokenSecret);
            }
        }

        //绑定生效情况下
        if (isBind)
        {
            for (int i = tfParent.childCount; i > 0; i--)
            {
                Item_Bind itemBind = tfParent.GetChild(i - 1).GetComponent<Item_Bind>();
                if (itemBind.IsBinded == true)
                {
                    itemBind.EnableUnBind(UnBind);
                }
                else
                    itemBind.Disable();
            }
        }
        else
        {
            for (int i = tfParent.childCount; i > 0; i--)
            {
                Item_Bind itemBind = tfParent.GetChild(i - 1).GetComponent<Item_Bind>();
                itemBind.EnableBind(Bind);
            }
        }

        // Items are built, then the panel is shown.
        NGUITools.SetActive(tfParent.gameObject, true);
    }

    void OnBind(string snsUserName, string snsToken, string snsTokenSecret)
    {
        Loading.Instance().Show();
        PlayerController.Instance.RequestSaveSNSInfo(snsUserName, snsToken, snsTokenSecret);
    }

    public void Show()
    {
        if (initialized == false)
        {
            initialized = true;

        }
        PreShow();
    }

    void Bind(GameObject go)
    {
        Debug.Log("binding");
        // The clicked button sits under the Item_Bind row, so the row's PlatformID is read from
        // the parent and kept for the save reply to match against.
        platformId = go.transform.parent.GetComponent<Item_Bind>().PlatformID;
        GartaFen.bindNewUsr(platformId);
    }



    void BindOldUser(string snsUserName, string snsToken, string snsTokenSecret)
    {
        GartaFen.bindOldUsr(platformId, snsToken, snsTokenSecret);
    }

    void UnBind(GameObject go)
    {
        // platformId must hold the row's ID for the GartaFen call and be reset to zero before the
        // save request. The reset makes the reply take the unbind branch and makes isAnyPlatBinded
        // return false.
        platformId = go.transform.parent.GetComponent<Item_Bind>().PlatformID;
        GartaFen.unbind(platformId);
        platformId = 0;
        PlayerController.Instance.RequestSaveSNSInfo(string.Empty, string.Empty, string.Empty);
    }
}
