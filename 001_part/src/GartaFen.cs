/*
 * Routes social-network actions for a numbered network type. Each public method checks the type
 * with checkWeiboType and returns silently if it is out of range. Otherwise it calls _KLSnsSetType
 * and then the private call for that operation. Binding a new user and sending plain content go to
 * the Android side through SeltenorSdk.CallPluginMethod, and the type value is not passed along in
 * those calls.
 */
using UnityEngine;

public class GartaFen {

	#region 微博使用类型
	public enum WeiboType
	{
		/// <summary>
		/// TOTAL marks the end of the range rather than a network. checkWeiboType accepts only 1
		/// through 7, so a new network must go before TOTAL, and TOTAL must be raised.
		/// </summary>
		FACEBOOK	= 1,
		TWITTER 	= 2,
		RENREN		= 3,
		SINA		= 4,
		PENGYOU		= 5,
		LINE        = 6,
		KAKAO       = 7,
		TOTAL		= 8
	};
    #endregion

    #region 本地方法

	private static void _KLSnsSetType (int type)
	{
	}
	
	private static void _KLSnsInitAppInfo (string kAppKey, string kAppSecret, string kAppRedirectURI)
	{
	}
	
	private static void _KLSnsBindNewUsr ()
	{
		// No extra arguments are given, so the Java BindKLUserAccount method receives an empty
		// argument array.
		SeltenorSdk.CallPluginMethod(PluginMethod.BindKLUserAccount);
	}
	
	private static void _KLSnsBindOldUsr (string token, string secret)
	{
	}
	
	private static void _KLSnsUnBind ()
	{
	}
	
	private static void _KLSnsSendContent (string content)
	{
		// content becomes the single Java argument, because KLUserSnsShare is among the cases that
		// pass the params array through unchanged.
		SeltenorSdk.CallPluginMethod(PluginMethod.KLUserSnsShare, content);
	}
	
	private static void _KLSnsSendMsgWithPic (string content, string picPath)
	{
	}
	
	private static void _KLSnsRelease ()
	{
	}
	#endregion

    /// <summary>
    /// 检查微博类型
    /// </summary>
    static bool checkWeiboType(int weiboType)
    {
		// For example, 0 and 8 (TOTAL) return false, 4 (SINA) returns true, and any negative value
		// fails the first test.
		if (weiboType <= 0 || 
			weiboType >= (int) WeiboType.TOTAL)
		{
			return false;
		}
		return true;
    }
    
    public static void setWeiboType(int type)
    {
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
    }
    
    public static void initAppInfo(int type, string kAppKey, string kAppSecret, string kAppRedirectURI)
	{
		if (!checkWeiboType(type))
		{
			return;
		}
		// Every public method below uses this same order: set the type first, then run the
		// operation.
		_KLSnsSetType (type);
		_KLSnsInitAppInfo (kAppKey, kAppSecret, kAppRedirectURI);
	}

	public static void bindNewUsr(int type)
	{
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
		_KLSnsBindNewUsr ();
	}

	public static void bindOldUsr(int type, string token, string secret)
	{
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
		_KLSnsBindOldUsr (token, secret);
	}

	public static void unbind(int type)
	{
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
		_KLSnsUnBind ();
	}

	public static void sendMsg(int type, string content )
	{
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
		_KLSnsSendContent (content);
    }

	public static void sendMsgWithPic(int type, string content, string picPath )
	{
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
        Application.CaptureScreenshot("Screenshot.png");
        _KLSnsSendMsgWithPic (content, picPath);
	}

	public static void release(int type)
    {
		if (!checkWeiboType(type))
		{
			return;
		}
		_KLSnsSetType (type);
		_KLSnsRelease ();
	}
}
