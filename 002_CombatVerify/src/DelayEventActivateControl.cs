/*
 * Each time the object is enabled, its collider is turned off, and a coroutine on a shared manager
 * turns it back on after delay seconds.
 */
using UnityEngine;
using System.Collections;

class DelayEventActivateControl : MonoBehaviour {
	
	
	public float delay = 1f;
	
	void OnEnable()
	{
		GetComponent<Collider>().enabled = false;
		UICoroutineManager.Instance().StartCoroutine(DelayActivateCollider());
	}
	
	IEnumerator DelayActivateCollider()
	{
		yield return new WaitForSeconds(delay);
		GetComponent<Collider>().enabled = true;
	}
}
