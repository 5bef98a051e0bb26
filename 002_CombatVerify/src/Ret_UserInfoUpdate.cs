using UnityEngine;

/// <summary>
/// Profile fields sent or returned when the user changes their info.
/// </summary>
public class Ret_UserInfoUpdate			// ユーザー情報を変更
{
	public string name;
	public int icon;			// アバター変更
	public int gender;			// 変更性別
	
}
