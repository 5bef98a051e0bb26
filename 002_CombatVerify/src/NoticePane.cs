/*
 * Shows the notice board in a web view. Show selects the first tab and requests the notice list.
 * The response handler sizes the web view to the area right of the tab column and loads the
 * returned content. Both ways out of the pane, PreHide and HideAndClean, hide the web view.
 */
using UnityEngine;

// 公告Pane
public class NoticePane : UIPane
{
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/ActivityPane";

    private Transform mTab1Tf;

    public NoticePane()
        : base(path)
    {
        InitEvent();

        // left
        mTab1Tf = leftTweenTf.FindChild("Panel1").transform.GetChild(0);
        UIEventListener.Get(mTab1Tf.gameObject).onClick = ShowActivityContentPane;
    }

    private void InitEvent()
    {
        UIEventManager.Instance().Ret_NoticeListGet = Ret_NoticeListGet;
    }

    // 查看公告
    // WebView initialized here
    private void Ret_NoticeListGet(CSEvent evt)
    {
        // A response that arrives after the pane was closed is dropped, so the web view isn't
        // opened over another screen.
        if (!go_pane.active)
        {
            return;
        }

        Loading.Instance().Hide();

        float _left = 178f;
        float _top = 60f;
        // Margins are in view units: 178 left, 10 right, 60 top and 60 bottom. For example, a 960
        // by 640 view gives a 772 by 520 area.
        float _width = UIInfo.ViewWidth - _left - 10f;
        float _height = UIInfo.ViewHeight - _top - 60;
        Rect _rect;
        float _scaleHeight = (float)UIInfo.ScreenHeight / (float)UIInfo.ViewHeight, _scaleWidth = (float)UIInfo.ScreenWidth / (float)UIInfo.ViewWidth;

        // Converts the area to screen pixels. On wide screens the left and top offsets use the
        // height scale; otherwise they use the width scale.
        if (UIInfo.isWideScreen)
        {
            _rect = new Rect(_left * _scaleHeight, _top * _scaleHeight, _width * _scaleWidth, _height * _scaleHeight);
        }
        else
        {
            _rect = new Rect(_left * _scaleWidth, _top * _scaleWidth, _width * _scaleWidth, _height * _scaleHeight);
        }

        WebView.initWebView(_rect);
        WebView.loadData(evt.GetUserData<string>(0));
    }

    // 显示公告内容
    private void ShowActivityContentPane(GameObject go)
    {
        WebView.Show();
    }

    public override void Show()
    {
        mTab1Tf.GetComponent<TabControl>().Set();
        Loading.Instance().Show();
        PlayerController.Instance.RequestNoticeList();
        PreShow();
    }

    protected override void PreHide()
    {
        WebView.Hide();
        base.PreHide();
    }

    public override void HideAndClean()
    {
        WebView.Hide();
        base.HideAndClean();
    }
}
