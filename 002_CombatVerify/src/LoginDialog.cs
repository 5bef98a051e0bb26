/*
 * Account login popup. The login button closes it and sends the entered name and password through
 * LoginState. The register button hides it and opens a RegisterDialog that reopens this one on
 * cancel, and the return button destroys it.
 */
using UnityEngine;
using System.Collections;

class LoginDialog : MonoBehaviour {
	
		public ScaleControl scaleControl;
		public Transform retBtnTf;
		public Transform registerBtnTf;
		public Transform loginBtnTf;
		public UILabel nameLabel;
		public UILabel pwdLabel;

		public static LoginDialog CreateInstance(){
				GameObject obj = Instantiate(Resources.Load("GUI2.0/Prefabs/Gadgets/LoginDialog")) as GameObject;
				obj.transform.parent = UIInfo.Instance().tempNode.transform;
				obj.transform.localPosition = new Vector3(0,0,-50);

				NGUITools.SetActive(obj, false);
				return obj.GetComponent<LoginDialog>();
		}
		void OnEnable(){
				// Handlers are reassigned each time the object is enabled.
				UIEventListener.Get(retBtnTf.gameObject).onClick = delegate(GameObject go){
						Destroy();
				};
				UIEventListener.Get(registerBtnTf.gameObject).onClick = OnRegist;
				UIEventListener.Get(loginBtnTf.gameObject).onClick = OnLogin;
		}
		void OnLogin(GameObject go){
				// Both fields must be non-empty; otherwise only a warning is shown and the dialog
				// stays open.
				if(!string.IsNullOrEmpty(nameLabel.text) && !string.IsNullOrEmpty(pwdLabel.text)){
						Destroy();
						Loading.Instance ().Show();
						LoginState.Instance.ReqLogin(nameLabel.text, pwdLabel.text);
				}else{
						MessageBox.ShowWarningMessage(Localization.instance.Get("m_LoginInputWrong"));
				}
		}
		void OnRegist(GameObject go){
				Hide();

				RegisterDialog reg = RegisterDialog.CreateInstance();
				reg.cancleAction = delegate() {
						Show();
				};
				reg.Show(false);
		}
	
		public void Show(){
				scaleControl.Play(false);
				NGUITools.SetActive(gameObject, true);
		}

		public void Hide(){
				scaleControl.Play(true);
				// Deactivation waits 0.3 s so the scale-out animation can play. It runs on the
				// shared coroutine manager because a coroutine started on this object stops once
				// the object is deactivated or destroyed.
				UICoroutineManager.Instance().StartCoroutine(Hide(0.3f));
		}
		IEnumerator Hide(float delay){
				yield return new WaitForSeconds(delay);
				NGUITools.SetActive(gameObject, false);
		}

		void Destroy(){
				scaleControl.Play(true);
				UICoroutineManager.Instance().StartCoroutine(CoDestroy(0.3f));
		}
		IEnumerator CoDestroy(float delay){
				yield return new WaitForSeconds(delay);
				Object.Destroy(gameObject);
		}
}
