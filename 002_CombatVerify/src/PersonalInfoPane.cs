/*
 * Shows the player's portrait and name, a logout button and an asset download button, and opens a
 * portrait picker. Choosing a portrait sets PlayerController.UserIconId and updates the icon. The
 * picker then closes, and the parent ConfigPane and this pane are shown again; the picker's return
 * button reshows both as well. The name field is read from PlayerController on Show and written
 * back on Hide.
 */
using UnityEngine;

class PersonalInfoPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/Config/PersonalInfoPane";
    ChangeUserPortraitPane changeUserPortraitPane;
    private ConfigPane parentPane;

    GameObject iconGo;
    SysFontControl mSysFontControl;

    public UIEventListener.VoidDelegate LogoutCallback
    {
        // Only the owner sets this. The logout button calls it directly, so it has to be set
        // before that click.
        private get;
        set;
    }

    public PersonalInfoPane(ConfigPane parentPane)
        : base(path)
    {
        this.parentPane = parentPane;

        mSysFontControl = centerTweenTf.FindChild("Button2/SysFont").GetComponent<SysFontControl>();

        changeUserPortraitPane = new ChangeUserPortraitPane();
        changeUserPortraitPane.CardClickCallBack = (go) =>
        {
            int id = go.GetComponent<CardIcon>().BaseId;
            PlayerController.Instance.UserIconId = id;
            UIAtlasManager.Instance().SetIconSprite(iconGo.transform.FindChild("Sprite1").GetComponent<UISprite>(), id);
            changeUserPortraitPane.Hide();
            // The parent is shown again before this pane, undoing ShowChangeUserPortraitPane,
            // which hides the parent before opening the picker.
            parentPane.Show();
            Show();
        };
        changeUserPortraitPane.SetReturnCallback((go) =>
        {
            parentPane.Show();
            this.Show();
        });

        iconGo = centerTweenTf.FindChild("Button1/Button").gameObject;
        UIEventListener.Get(iconGo).onClick = ShowChangeUserPortraitPane;
        UIEventListener.Get(centerTweenTf.FindChild("Button3").gameObject).onClick = (go) => LogoutCallback(go);
    }

    void UpdateDownloadAssetBtn()
    {
        // When every asset is cached, the label says so and clicks do nothing. Otherwise a click
        // starts a full download, and only a fully successful download switches the label and
        // clears the click. After a failed download the button still works, so the player can try
        // again.
        if (ResourceManager.Instance.IsAllAssetsCached())
        {
            centerTweenTf.FindChild("Button4/Label2").GetComponent<UILabel>().text = Localization.instance.Get("HaveDownload");
            UIEventListener.Get(centerTweenTf.FindChild("Button4/Label2").gameObject).onClick = UIEventListenerExtension.NullVoidDelegate;
        }
        else
        {
            centerTweenTf.FindChild("Button4/Label2").GetComponent<UILabel>().text = Localization.instance.Get("HaveNotDownload");
            UIEventListener.Get(centerTweenTf.FindChild("Button4/Label2").gameObject).onClick = (btn) =>
            {
                ResourceManager.Instance.DownloadAllAssets((allSuc) =>
                {
                    if (allSuc)
                    {
                        centerTweenTf.FindChild("Button4/Label2").GetComponent<UILabel>().text = Localization.instance.Get("HaveDownload");
                        UIEventListener.Get(centerTweenTf.FindChild("Button4/Label2").gameObject).onClick = UIEventListenerExtension.NullVoidDelegate;
                    }
                });
            };
        }
    }

    public override void Show()
    {
        int id = PlayerController.Instance.UserIconId;
        // The picker builds its list from IconID, so IconID is set here before the picker is ever
        // shown.
        changeUserPortraitPane.IconID = id;
        UIAtlasManager.Instance().SetIconSprite(iconGo.transform.FindChild("Sprite1").GetComponent<UISprite>(), id);
        mSysFontControl.text = PlayerController.Instance.UserName;
        UpdateDownloadAssetBtn();
        PreShow();
    }

    public override void Hide()
    {
        // Whatever name is in the field is saved each time the pane hides.
        PlayerController.Instance.UserName = mSysFontControl.text;
        PreHide();
    }

    void ShowChangeUserPortraitPane(GameObject go)
    {
        parentPane.Hide();
        changeUserPortraitPane.Show();
    }

    public override void HideAndClean()
    {
        Debug.LogError("error");
    }

    public override void Destroy()
    {
        // The picker is destroyed first, so its pooled portraits go back to the pool.
        changeUserPortraitPane.Destroy();
        base.Destroy();
    }
}
