/*
 * Builds modal dialogs and short bubble notices. A MessageBox instance takes a dialog object from
 * UIPrototypeManager's pool, parents it under the temp UI node and adds pooled buttons according
 * to the DialogResult. OK gets one centered confirm button, OKCancel gets cancel on the left and
 * confirm on the right, and YesNoCancel adds a middle button. Callers then set the title, message,
 * color and button callbacks, and call Show. Every button first runs Hide, which plays the closing
 * animation and, half a second later, deactivates the dialog, resets it and returns it to the
 * pool. The static helpers wrap this sequence, while the title-less ShowMessage and
 * ShowWarningMessage overloads only show bubble text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/// <summary>
///    General message box for warning, prompt user something
///             and ask for confirmation.
/// </summary>

public class MessageBox{
    public enum DialogResult
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 2
    }

    public enum  COLORMODE
    {
        YELLOW = 0,
        GREEN = 1,
        RED = 2
    }

    public enum Btn_bg
    {
        normal = 0,
        red = 1,
        blue = 2
    }

    /// <summary>
    /// The pooled dialog instance this box uses until DelayHide returns it.
    /// </summary>
    GameObject prefab_dlg;

    GameObject go1;
    GameObject go2;

    /// <summary>
    /// bt1 is the left cancel button, bt2 the confirm button present in every layout, and bt4 the
    /// middle button; bt1 and bt4 stay null when the layout has no such button.
    /// </summary>
    GameObject bt1;
    GameObject bt2;
    GameObject bt4;

    UILabel label1;
    UILabel label2;

    /// <summary>
    /// Iniitialize.
    /// </summary>
    /// <param name="dialogResult">dialog result OK=OK, OKCANCEL = two buttom OK and Cancel,YesNoCancel = YesNo Cancel.</param>
    public MessageBox(DialogResult dialogResult) {
        prefab_dlg = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBox);
        // Kept inactive during setup; Show activates it.
        NGUITools.SetActive(prefab_dlg, false);

        prefab_dlg.transform.parent = UIInfo.Instance().tempNode.transform;
        prefab_dlg.transform.localPosition = new Vector3(0, 0,-200);
        prefab_dlg.transform.localScale = Vector3.one;

        Init(dialogResult);
    }

    /// <summary>
    /// 错误信息提示框-无内容确定回调
    /// </summary>
    /// <param name="str"></param>
    public static void ShowWarningDialog(string str)
    {
        // Passes no extra callback, so confirming only closes the dialog.
        ShowWarningDialog(str, null);
    }

    /// <summary>
    /// 错误信息提示框
    /// </summary>
    /// <param name="str">错误信息.</param>
    public static void ShowWarningDialog(string str,UIEventListener.VoidDelegate positiveCallback)
    {
        SoundManager.Instance().PlaySound("ErrorMsg");
        MessageBox box = new MessageBox(DialogResult.OK);
        box.SetTitle(Localization.instance.Get("Warn"));
        box.ColorMode = COLORMODE.RED;
        box.SetMessage(str);
        // In an OK box the right button is the single centered button.
        box.SetRightButton(Localization.instance.Get("Confirm"), Btn_bg.normal, positiveCallback);
        box.Show();
    }

    /// <summary>
    /// Shows bubble text only, no dialog; the two-argument overloads pass true as alterNumColor to
    /// BubbleTextManager.
    /// </summary>
    public static void ShowWarningMessage(string str)
    {
        ShowWarningMessage(str, true);
    }

    public static void ShowMessage(string str)
    {
        ShowMessage(str, true);
    }

    public static void ShowWarningMessage(string str, bool alterNumColor)
    {
        SoundManager.Instance().PlaySound("ErrorMsg");
        BubbleTextManager.Instance().Show(str,alterNumColor);
    }

    public static void ShowMessage(string str, bool alterNumColor)
    {
        BubbleTextManager.Instance().Show(str,alterNumColor);
    }

    /// <summary>
    /// Only the confirm button gets a callback; the cancel button just closes the box.
    /// </summary>
    public static void ShowMessage(string title, string content, UIEventListener.VoidDelegate positiveCallback)
    {
        MessageBox box = new MessageBox(DialogResult.OKCancel);
        box.SetRightButton(Localization.instance.Get("Confirm"), Btn_bg.normal, positiveCallback);
        box.ColorMode = COLORMODE.YELLOW;
        box.SetTitle(title);
        box.SetMessage(content);
        box.Show();
    }

    public static void ShowMessage(string title, string content, UIEventListener.VoidDelegate rightCallback, UIEventListener.VoidDelegate leftCallback)
    {
        MessageBox box = new MessageBox(DialogResult.OKCancel);
        box.SetRightButton(Localization.instance.Get("Confirm"), Btn_bg.normal, rightCallback);
        box.SetLeftButton(Localization.instance.Get("Cancel"), Btn_bg.normal, leftCallback);
        box.ColorMode = COLORMODE.YELLOW;
        box.SetTitle(title);
        box.SetMessage(content);
        box.Show();
    }

    public static void ShowMessage(string title, string content)
    {
        MessageBox box = new MessageBox(DialogResult.OK);
        box.SetTitle(title);
        box.ColorMode = COLORMODE.YELLOW;
        box.SetMessage(content);
        box.Show();
    }

    /// <summary>
    /// Colors the message label green or red, or for YELLOW an orange-yellow of (1, 0.8, 0).
    /// </summary>
    public COLORMODE ColorMode
    {
        set
        {
            GameObject go1 = prefab_dlg.transform.FindChild("Go1").gameObject;
            UILabel label2 = go1.transform.FindChild("Label2").GetComponent<UILabel>();
            if (value == COLORMODE.GREEN)//green
            {
                label2.color = Color.green;
            }
            else if (value == COLORMODE.RED)//red
            {
                label2.color = Color.red;
            }
            else
            {
                label2.color = new Color(1f, 0.8f, 0f);
            }
        }
    }

    /// <summary>
    /// Looks up the title and message labels under Go1 and builds the buttons. Each button's click
    /// starts as Hide, and the Set*Button methods add the caller's handler after it with +=, so
    /// closing starts before the handler runs.
    /// </summary>
    void Init(DialogResult dialogResult)
    {
        go1 = prefab_dlg.transform.FindChild("Go1").gameObject;
        go2 = prefab_dlg.transform.FindChild("Go2").gameObject;

        Transform t = prefab_dlg.transform.FindChild("Go1");
        label1 = t.FindChild("Label1").GetComponent<UILabel>();
        label2 = t.FindChild("Label2").GetComponent<UILabel>();

        switch(dialogResult)
        {
            case DialogResult.OK:
                bt2 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBoxBtn);
                bt2.name = "bt2";
                bt2.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Confirm");
                bt2.transform.parent = t.transform;
                bt2.transform.localPosition = new Vector3(0, -80, -180);
                bt2.transform.localScale = Vector3.one;
                bt2.transform.localRotation = Quaternion.Euler(Vector3.zero);
                UIEventListener.Get(bt2).onClick = Hide;
                // isRetButton is true on the cancel button or the lone OK button and false on the
                // others.
                bt2.GetComponent<ButtonControl>().isRetButton = true;
                break;
            case DialogResult.OKCancel:
                bt1 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBoxBtn);
                bt1.name = "bt1";
                bt1.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Cancel");
                bt1.transform.parent = t.transform;
                bt1.transform.localPosition = new Vector3(-300, -120, -180);
                bt1.transform.localScale = Vector3.one;
                bt1.transform.localRotation = Quaternion.Euler(Vector3.zero);
                bt1.GetComponent<ButtonControl>().isRetButton = true;


                bt2 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBoxBtn);
                bt2.name = "bt2";
                bt2.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Confirm");
                bt2.transform.parent = t.transform;
                bt2.transform.localPosition = new Vector3(300, -120, -180);
                bt2.transform.localScale = Vector3.one;
                bt2.transform.localRotation = Quaternion.Euler(Vector3.zero);
                bt2.GetComponent<ButtonControl>().isRetButton = false;

                UIEventListener.Get(bt1).onClick = Hide;
                UIEventListener.Get(bt2).onClick = Hide;
                break;
            case DialogResult.YesNoCancel:
                bt1 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBoxBtn);
                bt1.name = "bt1";
                bt1.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Cancel");
                bt1.transform.parent = t.transform;
                bt1.transform.localPosition = new Vector3(-320, -120, -180);
                bt1.transform.localScale = Vector3.one;
                bt1.transform.localRotation = Quaternion.Euler(Vector3.zero);
                bt1.GetComponent<ButtonControl>().isRetButton = true;

                bt2 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBoxBtn);
                bt2.name = "bt2";
                bt2.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("Confirm");
                bt2.transform.parent = t.transform;
                bt2.transform.localPosition = new Vector3(320, -120, -180);
                bt2.transform.localScale = Vector3.one;
                bt2.transform.localRotation = Quaternion.Euler(Vector3.zero);
                bt2.GetComponent<ButtonControl>().isRetButton = false;

                // The middle button gets no label text here; SetMiddleButton supplies it.
                bt4 = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.MessageBoxBtn);
                bt4.name = "bt4";
                bt4.transform.parent = t.transform;
                bt4.transform.localPosition = new Vector3(0, -120, -180);
                bt4.transform.localScale = Vector3.one;
                bt4.transform.localRotation = Quaternion.Euler(Vector3.zero);
                bt4.GetComponent<ButtonControl>().isRetButton = false;

                UIEventListener.Get(bt1).onClick = Hide;
                UIEventListener.Get(bt2).onClick = Hide;
                UIEventListener.Get(bt4).onClick = Hide;
                break;
        }
    }
    
    //Title
    public void SetTitle(string title)
    {
        label1.text = title;
    }

    //Message
    public void SetMessage(string message)
    {
        label2.text = message;
    }

    /// <summary>
    /// Any value other than blue or red, including normal, falls back to the standard sprite.
    /// </summary>
    void SetButtonSprite(GameObject button,Btn_bg bg)
    {
        UISprite sprite = button.transform.FindChild("Background").GetComponent<UISprite>();
        switch (bg)
        {
            case Btn_bg.blue:
                sprite.spriteName = "bt_blue";
                break;
            case Btn_bg.red:
                sprite.spriteName = "bt_red";
                break;
            default:
                sprite.spriteName = "bt_standard";
                break;
        }
    }

    public void SetRightButton(string str, Btn_bg bg, UIEventListener.VoidDelegate function)
    {
        UILabel label = bt2.transform.FindChild("Label").GetComponent<UILabel>();
        label.text = str;
        SetButtonSprite(bt2,bg);
        // The handler is added, not replaced, so Hide stays attached; calling this twice adds the
        // handler twice.
        UIEventListener.Get(bt2).onClick += function;
    }

    /// <summary>
    /// Only for YesNoCancel boxes, the only layout that creates bt4.
    /// </summary>
    public void SetMiddleButton(string str, Btn_bg bg, UIEventListener.VoidDelegate function)
    {
        UILabel label = bt4.transform.FindChild("Label").GetComponent<UILabel>();
        label.text = str;
        SetButtonSprite(bt4, bg);
        UIEventListener.Get(bt4).onClick += function;
    }

    /// <summary>
    /// Only for OKCancel or YesNoCancel boxes, the layouts that create bt1.
    /// </summary>
    public void SetLeftButton(string str, Btn_bg bg, UIEventListener.VoidDelegate function)
    {
        UILabel label = bt1.transform.FindChild("Label").GetComponent<UILabel>();
        label.text = str;
        SetButtonSprite(bt1, bg);
        UIEventListener.Get(bt1).onClick += function;
    }

    /// <summary>
    /// MessageBox is not a MonoBehaviour, so the delayed close runs on UICoroutineManager's
    /// coroutine host.
    /// </summary>
    private void Hide(GameObject go)
    {
        prefab_dlg.GetComponent<GokitAniCtrl>().Play(true);
        UICoroutineManager.Instance().StartCoroutine(DelayHide(0.5f));
    }

    /// <summary>
    /// Undoes what Show changed, restoring Go1's scale and Go2's color with alpha 100/255, before
    /// returning the object to the pool so the next box starts from the same state.
    /// </summary>
    private IEnumerator DelayHide(float delay)
    {
        yield return new WaitForSeconds(delay);

        NGUITools.SetActive(prefab_dlg,false);
        go1.transform.localScale = Vector3.one;
        go2.GetComponent<UISlicedSprite>().color = new Color(1, 1, 1, 100 / 255f);
        UIPrototypeManager.Instance().ReturnMessageBoxGameObject(prefab_dlg);
    }

    /// <summary>
    /// Go1 starts scaled near zero before the opening animation plays, and DelayHide later restores
    /// it. The background's stretch is pointed at the 2D UI camera each time. Show plays the
    /// animation with false and Hide with true.
    /// </summary>
    public void Show()
    {
        UIMaskManager.Instance().active = false;
        NGUITools.SetActive(prefab_dlg,true);
        go1.transform.localScale = UIInfo.closeToZero;
        Transform t = prefab_dlg.transform.FindChild("Go1/Background");
        t.GetComponent<UIStretch>().uiCamera = UIInfo.Instance().D2UICamera;
        prefab_dlg.GetComponent<GokitAniCtrl>().Play(false);
    }
}
