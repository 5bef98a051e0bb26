// Stand-in for NGUI 2's input side (UICamera, UIEventListener, buttons, UICheckbox, UIInput, UISlider, UIScrollBar); the host's touches come in through UICamera.Simulate*.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public Vector2 totalDelta;
		public GameObject current;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static UICamera current;
	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static RaycastHit lastHit;
	public static GameObject fallThrough;

	void Awake()
	{
		if (current == null) current = this;
	}

	static void Touch(GameObject go)
	{
		// the camera that draws it: the 3D UI's own camera for its objects, else the 2D UI camera
		UICamera cam = NGUITools.FindInParents<UICamera>(go);
		if (cam == null) cam = current;
		if (cam != null) currentCamera = cam.GetComponent<Camera>();
		currentTouchID = -1;
		currentTouch = new MouseOrTouch();
		currentTouch.current = go;
		if (currentCamera != null) currentTouch.pos = currentCamera.WorldToScreenPoint(go.transform.position);
		EngineHost.MousePosition = currentTouch.pos;
		lastHit.point = go.transform.position;
	}

	static void Notify(GameObject go, string msg, object arg)
	{
		go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
	}

	// Release on the pressed object clicks it unless the handlers asked otherwise, as NGUI does.
	public static void SimulatePress(GameObject go, bool pressed)
	{
		if (pressed || currentTouch == null || currentTouch.current != go) Touch(go);
		if (pressed) currentTouch.pressed = go;
		Notify(go, "OnPress", pressed);
		if (pressed || currentTouch.pressed != go) return;
		currentTouch.pressed = null;
		ClickNotification n = currentTouch.clickNotification;
		if (n == ClickNotification.Always || (n == ClickNotification.BasedOnDelta && currentTouch.totalDelta.magnitude < 40f)) Notify(go, "OnClick", null);
	}

	public static void SimulateClick(GameObject go)
	{
		SimulatePress(go, true);
		SimulatePress(go, false);
	}

	public static void SimulateDrag(GameObject go, Vector2 delta)
	{
		if (currentTouch == null || currentTouch.current != go) Touch(go);
		currentTouch.delta = delta;
		currentTouch.totalDelta += delta;
		currentTouch.pos += delta;
		EngineHost.MousePosition = currentTouch.pos;
		Notify(go, "OnDrag", delta);
	}
}

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

/// <summary>
/// This stub is empty, so buttons keep their look when hovered or pressed, unlike NGUI's
/// UIButtonColor, which tints its target on hover and press.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
}

public class UIButton : UIButtonColor
{
}

public class UIButtonScale : MonoBehaviour
{
}

public class UIButtonOffset : MonoBehaviour
{
}

public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	bool mChecked = true;
	bool mStarted;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { if (!mStarted) startsChecked = value; else Set(value); }
	}

	void Start()
	{
		mStarted = true;
		mChecked = !startsChecked;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (mChecked == state) return;
		mChecked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;

	public string text
	{
		get { return label != null ? label.text : ""; }
		set { if (label != null) label.text = value; }
	}
}

public class UISlider : IgnoreTimeScale
{
	[SerializeField] float mValue = 1f;
	public Transform thumb;
	public Vector2 fullSize = new Vector2(100f, 20f);

	// Dragging the thumb moves the value by the drag's share of the full size, as NGUI's thumb drag does.
	void Start()
	{
		if (thumb != null) UIEventListener.Get(thumb.gameObject).onDrag += (go, delta) => sliderValue += delta.x / fullSize.x;
	}

	public float sliderValue
	{
		get { return mValue; }
		set
		{
			// In this stub, setting the value only clamps it to 0..1, unlike NGUI's slider, which
			// also moves its foreground and thumb to match and notifies its event receiver.
			mValue = Mathf.Clamp01(value);
		}
	}

	/// <summary>
	/// This stub has an empty body, unlike NGUI, where it redraws the slider's foreground and thumb
	/// for the current value.
	/// </summary>
	public void ForceUpdate() { }
}

public class UIScrollBar : MonoBehaviour
{
	public float scrollValue;
	public float barSize = 1f;
}
