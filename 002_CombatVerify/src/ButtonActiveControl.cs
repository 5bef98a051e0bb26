/*
 * Turns this object's collider on or off so it can be switched in and out of hit tests, falling
 * back to its own Collider in Awake when none is assigned.
 */
using UnityEngine;

class ButtonActiveControl : MonoBehaviour 
{
	public Collider collider;

	void Awake()
	{
		if(collider == null)
		{
			collider = GetComponent<Collider>();
		}
	}
	
	public void Activate()
	{
		if(collider != null)
			collider.enabled = true;
	}
	
	public void Deactivate()
	{
		if(collider != null)
			collider.enabled = false;
	}
}
