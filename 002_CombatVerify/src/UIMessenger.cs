using UnityEngine;

// Forwards the clicks this object receives to the object to.
public class UIMessenger : MonoBehaviour
{
	public GameObject to;

	void OnClick()
	{
		if (to != null)
		{
			to.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
