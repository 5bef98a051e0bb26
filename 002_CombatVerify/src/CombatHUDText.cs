/*
 * Shows floating combat text from three pooled prefabs chosen by animation type. Init reuses the
 * current TextAnim when the type repeats. Otherwise it destroys the current one and fetches a
 * pooled instance placed under tempNode, then sets its text to a number's magnitude or a fixed
 * word. Play activates and starts it. Recycle returns it to its pool after its life plus 0.2 s,
 * unless Init has swapped in another instance meanwhile.
 */
using UnityEngine;
using System.Collections;

//飘字动画
public class CombatHUDText  {

	private float duration = 1f;
	public UITextAnimationType type;
	UITextAnimationType mPreTextType = UITextAnimationType.Total;
	public TextAnim textAnim;
	private Vector3 screenPos;
	public bool debugMode = false;

	/// <summary>
	/// These static arrays are shared by every instance. Index 0 is the miss style, 1 the attack
	/// style and 2 the white attack style, and each cache is built with an argument of 1.
	/// </summary>
	static string[] mPath;
	static ResourceCache[] mCache;

	static CombatHUDText() {
		mPath = new string[3];
		mCache = new ResourceCache[3];
		mPath[0] = "GUI2.0/Prefabs/TextAnim/TextAnim_Miss";
		mPath[1] = "GUI2.0/Prefabs/TextAnim/TextAnim_Attack";
		mPath[2] = "GUI2.0/Prefabs/TextAnim/TextAnim_WhiteAttack";
		mCache[0] = new ResourceCache(mPath[0], 1);
		mCache[1] = new ResourceCache(mPath[1], 1);
		mCache[2] = new ResourceCache(mPath[2], 1);	
	}

	/// <summary>
	/// A type not listed here, such as Total, returns null. Init needs one of the listed types.
	/// </summary>
	public GameObject GetInstance(UITextAnimationType type) {
		switch(type) {
		case UITextAnimationType.DECREASE_BLOOD:
		case UITextAnimationType.CRITICALHIT_CAST:
		case UITextAnimationType.CRITICALHIT_TARGET:
			return mCache[1].Get();
		case UITextAnimationType.INCREANSE_BLOOD:
		case UITextAnimationType.MISS:
		case UITextAnimationType.FAIL:
		case UITextAnimationType.RESIST:
		case UITextAnimationType.ADD_SHIELD:
			return mCache[0].Get();

		case UITextAnimationType.DECREASE_SHIELD:
			return mCache[2].Get();
		}
		return null;
	}

	/// <summary>
	/// The type passed here must match the one used to fetch the object so it returns to the same
	/// cache. Unlisted types are ignored.
	/// </summary>
	public void ReturnInstance(UITextAnimationType type,GameObject go) {
		switch(type) {
		case UITextAnimationType.DECREASE_BLOOD:
		case UITextAnimationType.CRITICALHIT_CAST:
		case UITextAnimationType.CRITICALHIT_TARGET:
			mCache[1].Return(go);
			return;
		case UITextAnimationType.INCREANSE_BLOOD:
		case UITextAnimationType.MISS:
		case UITextAnimationType.FAIL:
		case UITextAnimationType.RESIST:
		case UITextAnimationType.ADD_SHIELD:
			mCache[0].Return(go);
			return;
		case UITextAnimationType.DECREASE_SHIELD:
			mCache[2].Return(go);
			return;
		}	
	}

	
	public void Init(UITextAnimationType textType,int value, Vector3 screenPos) {
		// A repeated type keeps the existing object at its earlier position. screenPos is applied
		// only when a new instance is fetched.
		if(textType != mPreTextType) {
			if(textAnim != null) {
				NGUITools.SetActive(textAnim.gameObject, false);
				GameObject.Destroy(textAnim.gameObject);
				textAnim = null;
			}
			GameObject gameObject = GetInstance(textType);
			gameObject.transform.parent = UIInfo.Instance().tempNode.transform;
			gameObject.transform.localPosition = screenPos;
			textAnim = gameObject.GetComponent<TextAnim>();
		}
		mPreTextType = textType;

		switch(textType)
		{
		case UITextAnimationType.INCREANSE_BLOOD:
		case UITextAnimationType.DECREASE_BLOOD:
		case UITextAnimationType.DECREASE_SHIELD:
		case UITextAnimationType.CRITICALHIT_TARGET:
		case UITextAnimationType.ADD_SHIELD:
		{
			// Abs makes -120 and 120 both show as 120. The prefab picked by type provides the
			// visual difference.
			textAnim.text = System.Math.Abs(value).ToString();
			break;
		}
		case UITextAnimationType.CRITICALHIT_CAST:
		{
			textAnim.text = "Critical";
			break;
		}
		case UITextAnimationType.FAIL:
		{
			textAnim.text = "Fail";
			break;
		}
		case UITextAnimationType.MISS:
		{
			textAnim.text = "miss";
			break;
		}
		case UITextAnimationType.RESIST:
		{
			textAnim.text = "Resist";
			break;
		}
		}
	}

	public void Play() {
		if(textAnim != null) {
			NGUITools.SetActive(textAnim.gameObject, true);
			textAnim.Begin();
			UICoroutineManager.Instance().StartCoroutine(Recycle(textAnim.life + 0.2f));
		}
	}

	IEnumerator Recycle(float delay) {
		// The instance and its type are captured now. If Init has replaced textAnim by the time
		// the delay ends, this run stops and leaves the newer instance alone.
		TextAnim anim = textAnim;
		UITextAnimationType animType = mPreTextType;
		yield return new WaitForSeconds(delay);
		if(anim != textAnim) yield break;
		NGUITools.SetActive(anim.gameObject, false);
		// Returns to the pool of the type it was played with, and textAnim is released so the
		// next Init fetches a new instance.
		ReturnInstance(animType, anim.gameObject);
		textAnim = null;
		mPreTextType = UITextAnimationType.Total;
	}
	
	void OnGUI() {
		if(debugMode) {
			if(GUI.Button(new Rect(Screen.width-50, Screen.height-50, 50, 50), "Test")) {
				Init(type,23652345, Vector3.zero);
				textAnim.Begin();
			}
		}
	}

}
