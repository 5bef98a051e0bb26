using UnityEngine;

// Any object attached to a GameObject, e.g. the friend record of a help-list icon.
public class UserData : MonoBehaviour
{
	public object userData;
}
