/*
 * onClick fires only on the first click after the object is enabled; state blocks repeat clicks
 * until OnDisable clears it.
 */
using UnityEngine;

public class EventControl : UIButtonColor
{
	public UIEventListener.VoidDelegate onClick;
	
	//一些情况下获取不到pressed状态，做备用解决方案
	public bool state;
	
	public void OnClick()
	{
		if(onClick != null && state == false){
			onClick(gameObject);
		}
		
		state = true;
	}
		
	public void OnDisable()
	{
		//clear
		state = false;
	}
}
