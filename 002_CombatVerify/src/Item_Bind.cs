/*
 * A row for linking the account to one social platform. Init names the row from the database and
 * shows it as bound when the player's current platform id matches. EnableBind and EnableUnBind set
 * the button and status text and the click handler, and restore the button's hover effects.
 * Disable greys the button and removes its click listener.
 */
using UnityEngine;

class Item_Bind : MonoBehaviour
{
    public Transform btnTf;
    public UILabel btnLabel;
    public UILabel nameLabel;
    public UILabel statusLabel;
    public UISprite iconSprite;
    public int PlatformID { get; private set; }
    /// <summary>
    /// Only Init sets this, and only to true.
    /// </summary>
    public bool IsBinded { get; private set; }


    public void EnableBind(UIEventListener.VoidDelegate func)
    {
        btnLabel.text = Localization.instance.Get("Bind");
        statusLabel.text = Localization.instance.Get("BindTo");
        UIEventListener.Get(btnTf.gameObject).onClick = func;
        btnTf.GetComponent<UIButtonColor>().enabled = true;
        btnTf.GetComponent<UIButtonOffset>().enabled = true;
        btnTf.FindChild("Background").GetComponent<UISprite>().color = Color.white;
    }

    public void EnableUnBind(UIEventListener.VoidDelegate func)
   
    {
        btnLabel.text = Localization.instance.Get("BindCancle");
        // Status shows the platform name from nameLabel, so Init must have run first.
        statusLabel.text = Localization.instance.Get("BindTo") + nameLabel.text;
        UIEventListener.Get(btnTf.gameObject).onClick = func;
        btnTf.GetComponent<UIButtonColor>().enabled = true;
        btnTf.GetComponent<UIButtonOffset>().enabled = true;
        btnTf.FindChild("Background").GetComponent<UISprite>().color = Color.white;
    }

    public void Disable()
    {
        btnTf.GetComponent<UIButtonColor>().enabled = false;
        btnTf.GetComponent<UIButtonOffset>().enabled = false;
        btnTf.FindChild("Background").GetComponent<UISprite>().color = Color.grey;

        // Removing the listener stops clicks; a later Enable call re-adds one through
        // UIEventListener.Get.
        var listener = btnTf.GetComponent<UIEventListener>();
        if (listener != null)
        {
            Destroy(listener);
        }
       
    }

    public void Init(int platformID)
    {
        PlatformID = platformID;
        mc_sns_list data = DBManager.Instance().GetSNSInfoById(platformID);
        if (data == null)
        {
            Debug.LogError("Database Error: can't find sns info with platformID:" + platformID);
        }
        nameLabel.text = data.name;
        // The icon sprite is named by the platform id as text.
        iconSprite.spriteName = platformID.ToString();

        int snsPlatformId = PlayerController.Instance.SNSPlatformId;
        if (snsPlatformId == platformID)
        {
            IsBinded = true;
            btnLabel.text = Localization.instance.Get("BindCancle");
            statusLabel.text = Localization.instance.Get("BindTo") + PlayerController.Instance.SNSUserName;
        }
    }
}
