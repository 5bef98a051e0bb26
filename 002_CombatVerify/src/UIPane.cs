/*
 * Loads a pane layout from Resources under UIInfo.dynamicTf, keeps its tween anchors and starts it
 * inactive. Show activates it and tells an active guide about the switch. Hide plays the hide
 * tweens backwards and deactivates the object AnimationTime seconds later on UICoroutineManager,
 * because a pane has no MonoBehaviour of its own to run coroutines. HideAndClean does the same and
 * then destroys the layout. visual follows the requested state at once, while IsActive reports the
 * object, which stays active during the hide delay.
 */
using System.Collections;
using UnityEngine;

// Base of every pane (not a MonoBehaviour): its layout, instantiated hidden under UIInfo.dynamicTf.
public class UIPane
{
	protected const float AnimationTime = 0.4f;

	protected enum E_NewPageIndex
	{
		PAGE0 = 0,
		PAGE1 = 1,
		PAGE2 = 2,
	}

	protected GameObject go_pane;
	/// <summary>
	/// An anchor is null when the layout has no such child; ActivateTab needs leftTweenTf, and the
	/// return callbacks need bottomLeftTweenTf.
	/// </summary>
	protected Transform centerTweenTf;
	protected Transform leftTweenTf;
	protected Transform bottomTweenTf;
	protected Transform bottomLeftTweenTf;
	protected Transform bottomRightTweenTf;
	protected PaneAnimationControl paneAnimationCom;
	protected UIEventListener.VoidDelegate returnFunction;
	protected bool visual;

	public UIPane(string path)
	{
		go_pane = NGUITools.AddChild(UIInfo.Instance().dynamicTf.gameObject, Resources.Load(path) as GameObject);
		// Guides look panes up by class name under dynamicTf.
		go_pane.name = GetType().Name;
		Transform tf = go_pane.transform;
		centerTweenTf = tf.FindChild("Center/TweenTransform");
		leftTweenTf = tf.FindChild("Left/TweenTransform");
		bottomTweenTf = tf.FindChild("Bottom/TweenTransform");
		bottomLeftTweenTf = tf.FindChild("BottomLeft/TweenTransform");
		bottomRightTweenTf = tf.FindChild("BottomRight/TweenTransform");
		paneAnimationCom = go_pane.GetComponent<PaneAnimationControl>();
		NGUITools.SetActive(go_pane, false);
	}

	public GameObject gameObject
	{
		get { return go_pane; }
	}

	public bool IsActive()
	{
		return go_pane.active;
	}

	public virtual void Show()
	{
		PreShow();
	}

	/// <summary>
	/// The clicked object is ignored, so this overload can serve directly as a click handler.
	/// </summary>
	public virtual void Show(GameObject go)
	{
		Show();
	}

	protected virtual void PreShow()
	{
		visual = true;
		NGUITools.SetActive(go_pane, true);
		if (GuideRouter.isActive)
		{
			GuideRouter.Instance().OnSwitchPane(go_pane);
		}
	}

	public virtual void Hide()
	{
		PreHide();
	}

	public void Hide(bool immediately)
	{
		// Skips the tween and the delay and starts no coroutine, so the pane is inactive as soon
		// as this returns.
		if (immediately)
		{
			visual = false;
			NGUITools.SetActive(go_pane, false);
		}
		else
		{
			Hide();
		}
	}

	protected virtual void PreHide()
	{
		visual = false;
		PlayHideTween();
		UICoroutineManager.Instance().StartCoroutine(PostHide());
	}

	protected virtual IEnumerator PostHide()
	{
		yield return new WaitForSeconds(AnimationTime);
		NGUITools.SetActive(go_pane, false);
	}

	public virtual void HideAndClean()
	{
		visual = false;
		PlayHideTween();
		UICoroutineManager.Instance().StartCoroutine(PostHideAndClean());
	}

	public virtual IEnumerator PostHideAndClean()
	{
		yield return new WaitForSeconds(AnimationTime);
		NGUITools.SetActive(go_pane, false);
		Destroy();
	}

	public virtual void Destroy()
	{
		GameObject.Destroy(go_pane);
	}

	void PlayHideTween()
	{
		if (paneAnimationCom != null)
		{
			foreach (TweenPosition tweener in paneAnimationCom.tweeners)
			{
				// Play(false) runs each pane tween in reverse, back to its start position.
				tweener.Play(false);
			}
		}
	}

	protected static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}

	protected static Object Instantiate(Object original)
	{
		return Object.Instantiate(original);
	}

	public void SetReturnCallback(UIEventListener.VoidDelegate function)
	{
		returnFunction = function;
		// The pane hides before the caller's function runs, so that function can show the next
		// pane.
		UIEventListener.Get(bottomLeftTweenTf.FindChild("Button1").gameObject).onClick = (go) => {
			Hide();
			function(go);
		};
	}

	public virtual void SetReturnAndCleanCallback(UIEventListener.VoidDelegate function)
	{
		returnFunction = function;
		UIEventListener.Get(bottomLeftTweenTf.FindChild("Button1").gameObject).onClick = (go) => {
			HideAndClean();
			function(go);
		};
	}

	protected void ActivateTab(int index)
	{
		// index counts from 1: index 1 selects the first child of Left/TweenTransform/Panel1, and
		// Set lights it and runs its onClick.
		leftTweenTf.FindChild("Panel1").GetChild(index - 1).GetComponent<TabControl>().Set();
	}
}
