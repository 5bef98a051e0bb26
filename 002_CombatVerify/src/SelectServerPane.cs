using UnityEngine;
using System.Collections.Generic;
using System.Collections;

class SelectServerPane : UIPane {
    private const string path = "GUI2.0/Prefabs/Login/SelectServerPane";

    public List<string> regionIds = new List<string>();
    public List<string> serverNames = new List<string>();
    public List<string> serverUrls = new List<string>();
    public List<string> initedTime = new List<string>();

    private Transform mEnterGameBtnTf;
    private Transform mEnterCenterBtnTf;
    private Transform mCurrentServerButtonTf;

    private Transform mServerPanelTf;

    private UISprite mPanelSprite;

    private string mKlsso;
    private int mUid;
    private string mRegionId;
    private string mServerUrl;
    private string mServerName;

    public SelectServerPane(string klsso, int uid) : base(path) {
        mKlsso = klsso;
        mUid = uid;

        mEnterGameBtnTf = centerTweenTf.FindChild("Button1");
        mEnterCenterBtnTf = go_pane.transform.FindChild("TopRight/TweenTransform/Button2");

        mCurrentServerButtonTf = centerTweenTf.FindChild("CurrentServerButton");

        UIEventListener.Get(mEnterGameBtnTf.gameObject).onClick = delegate(GameObject go) {
            for (int i = mServerPanelTf.childCount; i > 0; i--) {
                var item = mServerPanelTf.GetChild(i - 1).gameObject;
                UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Server, item);
            }
            UIPrototypeManager.Instance().ClearCache(E_PrototypeType.Item_Server);
            Object.Destroy(go_pane);

            NetDef.SetServerURL(NetDef.Server.Server_3rd, mServerUrl);
            NetDef.ServerIndex = NetDef.Server.Server_3rd;

            NetworkManager.Instance().regionId = mRegionId;
            ArrayList tmparg = new ArrayList();
            tmparg.Add(mKlsso);
            tmparg.Add(mUid);
            tmparg.Add(false);
            NetworkManager.Instance().SendRequest(NetRequestID.Index_getKey, tmparg);
        };

        UIEventListener.Get(mEnterCenterBtnTf.gameObject).onClick = delegate(GameObject go) {
#if (UNITY_IPHONE || UNITY_ANDROID) && (!UNITY_EDITOR)
            SeltenorSdk.CallPluginMethod(PluginMethod.EnterCenter, null);
#endif
        };

        UIEventListener.Get(mCurrentServerButtonTf.gameObject).onClick = delegate(GameObject go) {
            NGUITools.SetActive(mCurrentServerButtonTf.gameObject, false);
            NGUITools.SetActive(mEnterGameBtnTf.gameObject, false);

            mServerPanelTf.GetComponent<UIPanel>().enabled = true;
            InitList();
            mPanelSprite.enabled = true;
            NGUITools.SetActive(mServerPanelTf.gameObject, true);

            mServerPanelTf.GetComponent<UIGrid>().ForceReposition();
            mServerPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
        };

        mServerPanelTf = centerTweenTf.FindChild("Panel");
        mServerPanelTf.GetComponent<UIPanel>().enabled = false;

        mPanelSprite = centerTweenTf.FindChild("PanelSprite").GetComponent<UISprite>();
    }

    public override void Show() {
        int mostRecentIndex = 0;
        int mostRecentValue = 0;
        for (int i = 0; i < initedTime.Count; i++) {
            int value = int.Parse(initedTime[i]);
            if (value > mostRecentValue) {
                mostRecentValue = value;
                mostRecentIndex = i;
            }
        }

        UILabel testLabel = mCurrentServerButtonTf.FindChild("Label").GetComponent<UILabel>();
        if (serverNames.Count > 0) {
            testLabel.text = serverNames[mostRecentIndex];
            mRegionId = regionIds[mostRecentIndex];
            mServerUrl = serverUrls[mostRecentIndex];
            mServerName = serverNames[mostRecentIndex];
        } else {
            testLabel.text = string.Empty;
        }

        mPanelSprite.enabled = false;

        base.Show();

        NGUITools.SetActive(mServerPanelTf.gameObject, false);
    }

    private  void InitList() {
        for (int i = mServerPanelTf.childCount; i > 0; i--) {
            var item = mServerPanelTf.GetChild(i - 1).gameObject;
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Server, item);
        }

        var first = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Server);
        first.transform.parent = mServerPanelTf.transform;
        Item_Server itemServer = first.GetComponent<Item_Server>();
        itemServer.serverName = mServerName;
        itemServer.serverUrl = mServerUrl;
        itemServer.regionId = mRegionId;
        itemServer.callbackAction = SelectAction;
        itemServer.selected = true;

        for (int i = 0; i < serverNames.Count; i++) {
            if (serverNames[i] != mServerName) {
                var item = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Server);
                item.transform.parent = mServerPanelTf.transform;
                Item_Server iteSrc = item.GetComponent<Item_Server>();
                iteSrc.serverName = serverNames[i];
                iteSrc.serverUrl = serverUrls[i];
                iteSrc.regionId = regionIds[i];
                iteSrc.callbackAction = SelectAction;
                iteSrc.selected = false;
            }
        }
    }

    private void SelectAction(string regionId, string serverUrl, string serverName) {
        mRegionId = regionId;
        mServerUrl = serverUrl;
        mServerName = serverName;
        mCurrentServerButtonTf.FindChild("Label").GetComponent<UILabel>().text = serverName;

        NGUITools.SetActive(mServerPanelTf.gameObject, false);
        mPanelSprite.enabled = false;

        NGUITools.SetActive(mCurrentServerButtonTf.gameObject, true);
        NGUITools.SetActive(mEnterGameBtnTf.gameObject, true);
    }
}
