/*
 * Plain data holder of four integer fields from a server notice.
 */
using UnityEngine;

public class Ret_SrvUpdateMsg			// サーバ通知応答：メール、アイテム
{
	public int newMail;			// （情報）メール
	public int mallUpdate;
	public int drawCardUpdate;
	public int finishCulNum;
	
}
