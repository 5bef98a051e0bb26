using UnityEngine;

/// <summary>
/// Result passed back from a platform SDK callback. The method field names the callback.
/// </summary>
public class Ret_SDKMessage			// エラーコードの応答SDK
{
	public int retCode;				// エラーコードの
	public string retMsg;			// エラーメッセージ
	public string method;			// CBの名前を渡す
	
	public string[] data;		// データ応答
}
