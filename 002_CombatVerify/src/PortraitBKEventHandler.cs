/*
 * On click, reports this slot background's posID through the static callback; once deactivated, a
 * click shows the m_CombatSetLimit bubble text instead.
 */
using UnityEngine;

public class PortraitBKEventHandler : MonoBehaviour
{
	public delegate void Callback(int id);
	
	public int posID;
	
	public static Callback callback;
	
	private static UIEventListener.VoidDelegate oc;
	
	public void ActivateEventListener()
	{
		enabled = true;
		UIEventListener.Get(gameObject).onClick = ClickCallBack;
	}
	
	public void DeactivateEventListener()
	{	
		enabled = false;
		UIEventListener.Get(gameObject).onClick = (GameObject go) =>
		{
			BubbleTextManager.Instance().Show(Localization.instance.Get("m_CombatSetLimit"));
		};
	}
	
	public void ClickCallBack(GameObject go)
	{
		// callback is static and shared by all instances, so it must be set before any click
		// arrives.
		callback(posID);
	}
}
