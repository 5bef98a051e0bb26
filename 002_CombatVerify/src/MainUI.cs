/*
 * Shell singleton for the login and main screens. The constructor creates the shared UI singletons
 * in a fixed order, ending with MainPane. Init then wires the panes and a log hook. SetActive
 * toggles the background, main pane and user info pane together, and the login pane is destroyed
 * one second after it is hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 主界面的壳，有登陆界面和主界面，不包括游戏 
/// </summary>
public class MainUI {
	private static MainUI instance;

	private LoginPane loginPane;

	public MainUI() {
		//初始化工作
		UIInfo.Instance();
		Loading.Instance();
		UIEventManager.Instance();
		
		//main ui manager
		MainPane.Instance();	
    }

	public static MainUI Instance() {
		if (instance == null) {
			instance = new MainUI();
		}
		return instance;
    }

	/// <summary>
	/// Forwards only errors, asserts and exceptions to GUIDebug, skipping plain logs and warnings.
	/// </summary>
	void HandleLog(string logString, string stackTrace, LogType type) {
		if(type != LogType.Log && type != LogType.Warning){
		GUIDebug.FormatLog("Log:{0}\nStack:{1}", logString, stackTrace);
		}
	}

	/// <summary>
	/// Must follow construction, since it calls InitPanes on the MainPane the constructor created.
	/// </summary>
	public void Init() {
		MainPane.Instance().InitPanes();

		Application.RegisterLogCallback(HandleLog);
	}

	public void ShowLoginPane() {
		loginPane = new LoginPane();
		loginPane.Show();
	}

	public void CloseLoginPane() {
		loginPane.Hide();
		// Destroys the login pane one second later so its hide can finish; ShowLoginPane must have
		// run first.
		UICoroutineManager.Instance().StartCoroutine(DelayDestroyLoginPane(1f));
	}

	IEnumerator DelayDestroyLoginPane(float delay) {
		yield return new WaitForSeconds(delay);
		loginPane.Destroy();
		loginPane = null;
	}
    
	public void ShowBackground() {
	}

	public void SetActive(bool isActive) {
		if (isActive) {
			BackgroundControl.Instance().Show();
			// The background and user info appear now, and the main pane follows 0.8s later.
			UICoroutineManager.Instance().StartCoroutine(DelayShowMainPane());
			UserInfoPane.Instance().Show();
		} else {
			BackgroundControl.Instance().Hide();
			MainPane.Instance().Hide();
			UserInfoPane.Instance().Hide();
		}
	}

	IEnumerator DelayShowMainPane() {
		yield return new WaitForSeconds(0.8f);
		MainPane.Instance().Show();
	}
	
	public void OnQuit(GameObject go) {
		SeltenorSdk.CallPluginMethod(PluginMethod.ExitSDK);
		Application.Quit();
	}
}
