/*
 * Popup for creating or binding an account by e-mail and password. Show(forBindUse) activates it,
 * clears the two validation markers and points the OK button at either registration through
 * LoginState or binding through PlayerController. Both paths validate with Asset first, then wait
 * for a result callback that hides the loading indicator and runs backAction. The callback then
 * either closes the dialog and fires UpdateAccountText, or shows the error and reopens the dialog.
 * Cancel closes it and runs cancleAction.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

class RegisterDialog : MonoBehaviour {

		public ScaleControl scaleControl;
		public UILabel okBtnLabel;
		public UILabel emailLabel;
		public UILabel pwd1Label;
		public UILabel pwd2Label;
		public System.Action backAction;
		public System.Action cancleAction;
		public UIEventListener.VoidDelegate UpdateAccountText;
		public Item_Asset asset1Com;
		public Item_Asset asset2Com;
		public Transform cancleBtnTf;
		public Transform okBtnTf;

		public static RegisterDialog CreateInstance(){
				GameObject obj = Instantiate(Resources.Load("GUI2.0/Prefabs/Gadgets/RegisterDialog")) as GameObject;
				obj.transform.parent = UIInfo.Instance().tempNode.transform;
				obj.transform.localPosition = new Vector3(0,0,-50);
				RegisterDialog dialog = obj.GetComponent<RegisterDialog>();
				NGUITools.SetActive(obj, false);
				return dialog;
		}
		void OnEnable(){
				// Assigned on every enable. The OK handler set here is the register one, which
				// Show replaces right after activation when binding.
				UIEventListener.Get(cancleBtnTf.gameObject).onClick = delegate(GameObject go){
						Destroy();
						if(cancleAction!=null)
								cancleAction();
				};
				UIEventListener.Get(okBtnTf.gameObject).onClick = OnRegister;
		}
		void OnRegister(GameObject go){
				if(Asset()){
						Loading.Instance().Show();
						LoginState.Instance.ReqRegistAccount(emailLabel.text, pwd1Label.text, OnRegistResult);
				}
		}

		void OnBind(GameObject go){
				if(Asset()){
						Loading.Instance().Show();
						PlayerController.Instance.ReqBindAccount(emailLabel.text, pwd1Label.text, OnBindResult);
				}
		}

		// return if assets pass.
		bool Asset(){
				// Checks run in order and stop at the first failure. Empty-field and e-mail errors
				// are shown on asset1Com; password errors are shown on asset2Com, with asset1Com
				// marked correct.
				if(string.IsNullOrEmpty(emailLabel.text) || string.IsNullOrEmpty(pwd1Label.text) || string.IsNullOrEmpty(pwd2Label.text)){
						asset1Com.text = Localization.instance.Get("m_IDInfoEmpty");
						asset1Com.state = Item_Asset.State.Error;
						asset2Com.state = Item_Asset.State.Normal;
						return false;
				}
				// Requires a local part of word characters, dots or dashes, then '@', then a
				// domain of dotted labels or a bracketed numeric address, ending in 2 to 4 letters
				// or 1 to 3 digits.
				if(!Regex.IsMatch(emailLabel.text, @"^([\w-\.]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$")){
						asset1Com.text = Localization.instance.Get("m_IDFormatWrong");
						asset1Com.state = Item_Asset.State.Error;
						asset2Com.state = Item_Asset.State.Normal;
						return false;
				}
				// The lower bound is checked on the first password and the upper bound on the
				// second. Together with the equality check that follows, a pair that passes has 6
				// to 20 characters.
				if(pwd1Label.text.Length < 6 || pwd2Label.text.Length > 20){
						asset1Com.state = Item_Asset.State.Right;
						asset2Com.text = Localization.instance.Get("m_PWLengthWrong");
						asset2Com.state = Item_Asset.State.Error;
						return false;
				}
				if(!pwd1Label.text.Equals(pwd2Label.text)){
						asset1Com.state = Item_Asset.State.Right;
						asset2Com.text = Localization.instance.Get("m_PWDifferent");
						asset2Com.state = Item_Asset.State.Error;
						return false;
				}
				return true;
		}
		/// <summary>
		/// backAction runs before the result is inspected, so it fires on success and failure
		/// alike.
		/// </summary>
		void OnRegistResult(int retCode, string retMsg){
				Loading.Instance().Hide();
				
				if(backAction != null)
						backAction();
				if(retCode != 0){
						ErrorCode.Instance().ShowErrorDialog(retCode, retMsg);
						// Re-runs Show in register mode, which resets the validation markers while
						// the dialog stays open.
						Show(false);
				}else{
						if(UpdateAccountText!=null)
								UpdateAccountText(null);
						Destroy();
				}
		}

		void OnBindResult(int retCode, string retMsg){
				Loading.Instance().Hide();

				if(backAction != null)
						backAction();
				if(retCode == 0){
						if(UpdateAccountText!=null)
								UpdateAccountText(null);
						MessageBox.ShowMessage(Localization.instance.Get("m_BindSuccess"));
						Destroy();
				}else{
						ErrorCode.Instance().ShowErrorDialog(retCode, retMsg);
						// Return code 18 closes the dialog like a success: after the error dialog
						// is shown, the account text is refreshed and the dialog is destroyed.
						if(retCode == 18){
								if(UpdateAccountText!=null)
										UpdateAccountText(null);
								Destroy();
						}else{
								// Any other failure re-runs Show in bind mode, so the OK button
								// stays bound to OnBind.
								Show(true);
						}
				}
		}

		public void Show(bool forBindUse){
				NGUITools.SetActive(gameObject, true);
				asset1Com.text = string.Empty;
				asset1Com.state = Item_Asset.State.Normal;
				asset2Com.state = Item_Asset.State.Normal;
				scaleControl.Play(false);
				if(forBindUse){
						okBtnLabel.text = Localization.instance.Get("Bind");
						UIEventListener.Get(okBtnTf.gameObject).onClick = OnBind;
				}else{
						okBtnLabel.text = Localization.instance.Get("Register");
						UIEventListener.Get(okBtnTf.gameObject).onClick = OnRegister;
				}
		}

		void Hide(GameObject go){
				Hide();
		}
		
		public void Hide(){
				scaleControl.Play(true);
				// Deactivation waits 0.3 s for the scale-out animation. It runs on the shared
				// coroutine manager, which keeps running after this object is deactivated.
				UICoroutineManager.Instance().StartCoroutine(CoHide(0.3f));
		}
		IEnumerator CoHide(float delay){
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
