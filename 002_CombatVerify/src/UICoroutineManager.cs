using System;
using System.Collections;
using UnityEngine;

// Runs the coroutines of panes and other non-MonoBehaviour UI code on its own persistent object, apart from CardGame's, so StopAllCoroutines here leaves combat coroutines running.
public class UICoroutineManager : MonoBehaviour
{
	private static UICoroutineManager instance;

	public static UICoroutineManager Instance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("UICoroutineManager");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<UICoroutineManager>();
		}
		return instance;
	}

	public void DelayRun(Action action, float delay)
	{
		StartCoroutine(CoDelayRun(action, delay));
	}

	IEnumerator CoDelayRun(Action action, float delay)
	{
		yield return new WaitForSeconds(delay);
		action();
	}
}
