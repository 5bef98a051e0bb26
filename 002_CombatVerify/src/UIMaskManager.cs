using UnityEngine;

// A full-screen collider in front of the UI; while active is true it takes every touch.
public class UIMaskManager : MonoBehaviour
{
	private static UIMaskManager instance;

	public static UIMaskManager Instance()
	{
		if (instance == null)
		{
			GameObject go = NGUITools.AddChild(UIInfo.Instance().center.gameObject);
			go.name = "UIMask";
			go.transform.localPosition = new Vector3(0f, 0f, -500f);
			go.AddComponent<BoxCollider>().size = new Vector3(UIInfo.Instance().RelativeWidth, UIInfo.ViewHeight, 0f);
			instance = go.AddComponent<UIMaskManager>();
			NGUITools.SetActive(go, false);
		}
		return instance;
	}

	public bool active
	{
		get { return gameObject.active; }
		set { NGUITools.SetActive(gameObject, value); }
	}
}
