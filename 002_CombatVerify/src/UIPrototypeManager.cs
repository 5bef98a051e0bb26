/*
 * Keeps one ResourceCache per E_PrototypeType, each loading the prefab named like the enum value
 * from the Prototypes folder, so every enum name must match its prefab. GetGameObject hands out an
 * active object for the caller to parent. ReturnGameObject deactivates it, moves it under cacheTf
 * and gives it back to its pool.
 */
using UnityEngine;

// Pools of list-item layouts, one ResourceCache per E_PrototypeType; free objects wait inactive under cacheTf.
public class UIPrototypeManager
{
	private const string path = "GUI2.0/Prefabs/Prototypes/";
	private static UIPrototypeManager instance;
	public static Transform cacheTf;
	private ResourceCache[] mCaches = new ResourceCache[(int)E_PrototypeType.Total];

	private UIPrototypeManager()
	{
		cacheTf = NGUITools.AddChild(UIInfo.Instance().center.gameObject).transform;
		cacheTf.name = "PrototypeCache";
		for (int i = 0; i < mCaches.Length; i++)
		{
			mCaches[i] = new ResourceCache(path + ((E_PrototypeType)i).ToString(), 0);
		}
	}

	public static UIPrototypeManager Instance()
	{
		if (instance == null)
		{
			instance = new UIPrototypeManager();
		}
		return instance;
	}

	public GameObject GetGameObject(E_PrototypeType type)
	{
		GameObject go = mCaches[(int)type].Get();
		NGUITools.SetActive(go, true);
		return go;
	}

	public void ReturnGameObject(E_PrototypeType type, GameObject go)
	{
		NGUITools.SetActive(go, false);
		go.transform.parent = cacheTf;
		mCaches[(int)type].Return(go);
	}

	public void ReturnMessageBoxGameObject(GameObject go)
	{
		Transform tf = go.transform.FindChild("Go1");
		// Buttons go back to their own pool first. The loop counts down because each return moves
		// a button out of Go1.
		for (int i = tf.childCount; i > 0; i--)
		{
			Transform btnTf = tf.GetChild(i - 1);
			if (btnTf.GetComponent<ButtonControl>() != null)
			{
				ReturnGameObject(E_PrototypeType.MessageBoxBtn, btnTf.gameObject);
			}
		}
		ReturnGameObject(E_PrototypeType.MessageBox, go);
	}

	public void ClearCache(E_PrototypeType type)
	{
		mCaches[(int)type].Clear();
	}
}
