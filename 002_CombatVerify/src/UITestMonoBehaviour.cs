using UnityEngine;

// Base of UI components that can be exercised on their own through Test.
public class UITestMonoBehaviour : MonoBehaviour
{
	public virtual void Test()
	{
	}
}
