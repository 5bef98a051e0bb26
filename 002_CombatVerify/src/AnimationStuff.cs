/*
 * Lazily builds and caches two card back-light effect objects from Resources, parked inactive
 * under the UI temp node at double scale. Clear destroys both cached objects and clears the UI
 * effect manager.
 */
using UnityEngine;


public class AnimationStuff 
{
	/// <summary>
	/// Cached instance for CardBackLight. Once Unity has actually destroyed it (Destroy takes
	/// effect at the end of the frame), the overloaded null check is true again and the getter
	/// builds a fresh copy.
	/// </summary>
	static GameObject mCardBackLight = null;
	static GameObject mCardBackLight3 = null;
	public AnimationStuff()
	{

	}

	/// <summary>
	/// Lets the next access to either property rebuild its effect from the prefab.
	/// </summary>
	public static void Clear()
	{
		if(mCardBackLight)GameObject.Destroy(mCardBackLight);  
		if(mCardBackLight3)GameObject.Destroy(mCardBackLight3);  
		UIEffectManager.Instance.Clear();
	}

	public static GameObject CardBackLight
	{
		get {
			if(mCardBackLight == null)
			{
				 mCardBackLight  = GameObject.Instantiate(Resources.Load("GUI2.0/Prefabs/Effect/CardBackLight")) as GameObject;
				 NGUITools.SetActive(mCardBackLight.gameObject, false);
				 mCardBackLight.transform.parent = UIInfo.Instance().tempNode.transform;
				 mCardBackLight.transform.localPosition = Vector3.zero;
				 mCardBackLight.transform.localScale = new Vector3(2,2,2);
			}
			return mCardBackLight;
		}
	}

	public static GameObject CardBackLight3
	{
		get {
			if(mCardBackLight3 == null)
			{
				mCardBackLight3  = GameObject.Instantiate(Resources.Load("GUI2.0/Prefabs/Effect/CardBackLight3")) as GameObject;
				NGUITools.SetActive(mCardBackLight3.gameObject, false);
				mCardBackLight3.transform.parent = UIInfo.Instance().tempNode.transform;
				mCardBackLight3.transform.localPosition = Vector3.zero;
				mCardBackLight3.transform.localScale = new Vector3(2,2,2);
			}
			return mCardBackLight3;
		}
	}
}
