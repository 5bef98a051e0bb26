using UnityEngine;

// Handlers that do nothing, assigned where a listener must not react but must not be null.
public static class UIEventListenerExtension
{
	public static void NullVoidDelegate(GameObject go)
	{
	}

	public static void NullBoolDelegate(GameObject go, bool state)
	{
	}

	public static void NullVectorDelegate(GameObject go, Vector2 delta)
	{
	}
}
