/*
 * Drives the Android KLWebView singleton from Unity. Each private helper obtains the instance
 * through getInstance and calls one Java method by name. The three CallMethod overloads differ
 * only in argument shape: none, one string, or four floats. The last rectangle passed to
 * initWebView or setPosition is cached in static fields, which lets Hide collapse the view to zero
 * size and Show restore it.
 */
using UnityEngine;

public class WebView
{
	/// <summary>
	/// These hold the last rectangle given to initWebView or setPosition. Show reads them back.
	/// Hide leaves them unchanged.
	/// </summary>
	private static float mX;
	private static float mY;
	private static float mWidth;
	private static float mHeight;

	private static void CallMethod(string methodName)
	{
		// The Java class and singleton are looked up on every call, and the using blocks release
		// both references afterwards.
		using (AndroidJavaClass jo = new AndroidJavaClass("com.ixnorex.mwyzchs.KLWebView"))
		{
			using (AndroidJavaObject webview = jo.CallStatic<AndroidJavaObject>("getInstance", 
			                                                                    new object[0]))
			{
				webview.Call(methodName, new object[0]);
			}
		}
	}
	
	private static void CallMethod(string methodName, string data)
	{
		using (AndroidJavaClass jo = new AndroidJavaClass("com.ixnorex.mwyzchs.KLWebView"))
		{
			using (AndroidJavaObject webview = jo.CallStatic<AndroidJavaObject>("getInstance", 
			                                                                    new object[0]))
			{
				webview.Call(methodName, new object[] { data });
			}
		}
	}
	
	private static void CallMethod(string methodName, float x, float y, float w, float h)
	{
		using (AndroidJavaClass jo = new AndroidJavaClass("com.ixnorex.mwyzchs.KLWebView"))
		{
			using (AndroidJavaObject webview = jo.CallStatic<AndroidJavaObject>("getInstance", 
			                                                                    new object[0]))
			{
				// The four floats are boxed and passed in x, y, width, height order.
				webview.Call(methodName, new object[] { x, y, w, h });
			}
		}
	}

	private static void _initWebView(float x, float y, float width, float height)
	{
		CallMethod("createWebView", x, y, width, height);
	}
	
	private static void _loadUrl(string url)
	{
		CallMethod("webLoadUrl", url);
	}
	
	private static void _loadData(string data)
	{
		CallMethod("webLoadData", data);
	}
	
	private static void _setPosition (float x, float y, float width, float height)
	{
		CallMethod("webSetPosition", x, y, width, height);
	}
	
	private static void _releaseWebView()
	{
		CallMethod("destroyWebView");
	}
	
	public static void initWebView(Rect size)
	{
		// The rectangle is cached before the Java call, so Show can restore it later.
		mX = size.x;
		mY = size.y; 
		mWidth = size.width;
		mHeight = size.height;
		
		_initWebView(mX, mY, mWidth, mHeight);
	}
	
	public static void loadUrl(string url)
	{
		_loadUrl(url);
	}
	
	public static void loadData(string data)
	{
		_loadData(data);
	}
	
	//设置绝对位置
	public static void setPosition(Rect size)
	{
		mX = size.x;
		mY = size.y; 
		mWidth = size.width;
		mHeight = size.height;
		
		_setPosition(mX, mY, mWidth, mHeight);
	}
	
	public static void updatePosition(float x, float y)
	{
	}
	
	//隐藏
	public static void Hide()
	{
		// Hiding is done by setting a zero-size rectangle at the origin rather than by a separate
		// Java method, and the cached rectangle is not touched.
		_setPosition(0, 0, 0, 0);
	}

	//显示
	public static void Show()
	{
		// If neither initWebView nor setPosition has run yet, all four cached values are 0, so
		// this also sends a zero-size rectangle.
		_setPosition(mX, mY, mWidth, mHeight);
	}
	
	public static void releaseWebView()
	{
		_releaseWebView();
	}
}
