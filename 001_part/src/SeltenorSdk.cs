/*
 * Bridges C# calls to methods on the current Android activity through Unity's Java interop. Both
 * CallPluginMethod overloads funnel into DoMethodCall. DoMethodCall fetches the activity afresh on
 * each call and picks the argument shape from the PluginMethod value. It then invokes the Java
 * method whose name equals that enum member's name. Only GetNetworkInfo hands a Java result back.
 * Every other path returns default(RetType).
 */
using UnityEngine;

public enum PluginMethod
{
	InitKLSDK = 0,
	Login,
	GetServerList,
	InitServer,
	InitAD,
	Purchase,
	SetUnityMsgHandler,
	WriteGameMail,
	WriteEmail,
	SendSmsMessage,
	Ret_Bind_SNS,
	Ret_Send_SNS,
	GetNetworkInfo,
	SetScreenBrightness,
	EnterCenter,
	ShowFloatButton,
	ExitSDK,
	Init,
	Logout,
	GetRegionList,
	GetUserInfo,
	UpdateRoleInfo,
	DoKLContactUs,
	GameMail,
	Pay,
	PaySuccessCallBack,
	BindKLUserAccount,
	KLUserSnsShare,
	TOTAL
}

public class SeltenorSdk
{
	//地域标识
	public static string location = "cn";

	//产品id
	public static string productId = "<PRODUCT_ID>";
	
	//联合Id
	public static string unionId = string.Empty;
	
	//游戏联合Id
	public static string unionSid = string.Empty;
	
	//游戏Id
	public static string gameCode = "mobcard_cn_ggplay";
	
	//是否打印Log
	public static string enbleLog = "true";

	//调用平台方法(无返回)
	public static void CallPluginMethod(PluginMethod m, params string[] p)
	{
		// int is only a placeholder type argument, and its default result is discarded.
		DoMethodCall<int>(m, p);
	}
	
	//调用平台方法(有返回)
	public static RetType CallPluginMethod<RetType>(PluginMethod m, params string[] p)
	{
		return DoMethodCall<RetType>(m, p);  
	}

	//调用平台方法体
	private static RetType DoMethodCall<RetType>(PluginMethod m, params string[] p)
	{
		// Both Java references are disposed by the using blocks when the call ends, so nothing is
		// kept between calls.
		using (AndroidJavaClass jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = jo.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The Java method name is m.ToString(), so renaming an enum member changes which
				// Java method is called.
				switch (m)
				{
					case PluginMethod.InitKLSDK:
						// Needs at least five strings. Fewer throws IndexOutOfRangeException, and
						// a sixth argument, true, is always appended.
						activity.Call(m.ToString(), new object[] { p[0], p[1], p[2], p[3], p[4], true });
						break;
					case PluginMethod.Login:
						// Any strings passed in p are ignored here, and two empty strings are sent
						// instead.
						activity.Call(m.ToString(), new object[] { string.Empty, string.Empty });
						break;
					case PluginMethod.InitAD:
						activity.Call(m.ToString(), new object[] { p[0], p[1] });
						break;
					case PluginMethod.Purchase:
					case PluginMethod.InitServer:
						activity.Call(m.ToString(), new object[] { p[0] });
						break;
				    case PluginMethod.GetServerList:
						activity.Call(m.ToString(), new object[0]);
						break;
					case PluginMethod.SetUnityMsgHandler:
						activity.Call(m.ToString(), new object[] { p[0], p[1] });
						break;
					case PluginMethod.WriteGameMail:
					case PluginMethod.SendSmsMessage:
					case PluginMethod.WriteEmail:
					case PluginMethod.BindKLUserAccount:
					case PluginMethod.KLUserSnsShare:
						// The whole params array is forwarded as the Java argument list, so its
						// length must match what the Java method expects.
						activity.Call(m.ToString(), p);
						break;
					// These members reach no Java call at all.
					case PluginMethod.Ret_Bind_SNS:
					case PluginMethod.Ret_Send_SNS:
						break;
					case PluginMethod.GetNetworkInfo:
						// This is the only case that returns a value from Java, typed as the
						// caller's RetType.
						return activity.Call<RetType>(m.ToString(), new object[0]);
					case PluginMethod.SetScreenBrightness:
						// float.Parse uses the current culture and throws FormatException on text
						// it cannot read. bool.Parse below likewise accepts only "true" or
						// "false", ignoring case.
						activity.Call(m.ToString(), new object[] { float.Parse(p[0]) });
						break;
					case PluginMethod.ShowFloatButton:
						activity.Call(m.ToString(), new object[] { bool.Parse(p[0]) });
						break;
					case PluginMethod.Logout:
					case PluginMethod.EnterCenter:
						activity.Call(m.ToString(), new object[0]);
						break;
					case PluginMethod.ExitSDK:
						activity.Call(m.ToString(), new object[0]);
						break;
				}
			}
		}
		// This is also reached by members with no case, such as Init, Pay or GetUserInfo, which
		// make no Java call.
		return default(RetType);
	}
}
