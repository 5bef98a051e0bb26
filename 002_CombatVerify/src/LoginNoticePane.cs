/*
 * Notice board pane whose Show only sends a notice request. The reply handler registered in the
 * constructor hides the loading indicator and shows the pane. On return code 0 it rebuilds the
 * notice list from the returned string array; otherwise it shows the error for that code. Each
 * notice is a pooled item whose background is stretched to fit the label's height.
 */
using UnityEngine;
using System.Collections;

public class LoginNoticePane : UIPane
{
		private const string path = "GUI2.0/Prefabs/Gadgets/LoginNoticePane";
		private Transform mNoticePanelTf;

		public LoginNoticePane() : base(path) {
				mNoticePanelTf = centerTweenTf.FindChild("Content/Panel").transform;
				InitEvent();
		}

		void InitEvent(){
				UIEventManager.Instance().Ret_ReqUserNoticeGet = new ObserverBase.EventHandleFunction(Ret_ReqUserNoticeGet);
		}
	
		void ReqUserNoticeGet(){
				Loading.Instance().Show();
				PlayerController.Instance.RequestUserNotice();
		}
		void Ret_ReqUserNoticeGet(CSEvent evt){
				Loading.Instance().Hide();
				PreShow();

				int retCode = evt.GetUserData<int>(0);
				if(retCode == 0){
						Init(evt.GetUserData<string[]>(1).GetEnumerator());
						
				}else{
						ErrorCode.Instance().ShowErrorDialog(retCode);
				}
		}
	
		public void Init(System.Collections.IEnumerator noticesEn){
				//Clear old
				for(int i=mNoticePanelTf.childCount; i>0; i--){
						 GameObject chd = mNoticePanelTf.GetChild(i-1).gameObject;
						 // Detaching first matters because Object.Destroy takes effect later in
						 // the frame, so the table reposition below would otherwise still count
						 // the old children.
						 chd.transform.parent = null;
						 Object.Destroy(chd);
				}
				// Stops at the first null entry, so any notices after a null are dropped.
				while(noticesEn.MoveNext() && noticesEn.Current != null){
						AddNotice(noticesEn.Current.ToString());
				}
				NGUITools.SetActive(mNoticePanelTf.gameObject, true);
				mNoticePanelTf.GetComponent<UITable>().ForceReposition();
				mNoticePanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
		}
		void AddNotice(string content){
				// Turns the two-character sequence backslash-n in the text into a real line break.
				content = content.Replace("\\n", "\n");
				GameObject go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_Notice);
				go.transform.parent = mNoticePanelTf;
				go.transform.localPosition = Vector3.zero;
				int height = UIUtil.SetLabel(go.transform.FindChild("Content"), content);
				GameObject bg = go.transform.FindChild("Bg").gameObject;
				Vector3 scale = bg.transform.localScale;
				// Adds 30 units of padding: a label 40 high gives a background 70 high.
				scale.y = height + 30;
				bg.transform.localScale = scale;
				NGUITools.SetActive(go, true);
				NGUIToolsExt.AddWidgetCollider(go, -60);
		}
		
		public override void Destroy(){
		    for(int i=mNoticePanelTf.childCount;i>0;i--)
				   UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_Notice, mNoticePanelTf.GetChild(i-1).gameObject);
				base.Destroy();
		}
	
		public override void Show ()
		{
				ReqUserNoticeGet();
		}
}
