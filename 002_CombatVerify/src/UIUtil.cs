/*
 * Static helpers that panes call for currency checks with a warning box, short number and time
 * texts, conversions between screen, world and UI positions, label sizing, and switching every
 * widget and collider under a transform.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

// Small UI helpers: currency checks, number and time texts, positions and widget visibility.
public static class UIUtil
{
	/// <summary>
	/// Matches NGUI colour tags such as [ff0000] and the closing [-].
	/// </summary>
	static Regex sColorCodes = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");

	public static bool AssetPayFunc(mc_pay_function func)
	{
		string key = null;
		// Only crystal, gold and reputation prices are checked; any other pay type passes.
		switch (func.pay_type)
		{
		case (int)PriceType.Crystal:
			if (PlayerController.Instance.Crystal < func.price) key = "m_CrystalNotEnough";
			break;
		case (int)PriceType.Gold:
			if (PlayerController.Instance.Gold < func.price) key = "m_GoldNotEnough";
			break;
		case (int)PriceType.Reputation:
			if (PlayerController.Instance.Reputation < func.price) key = "m_ReputationNotEnough";
			break;
		}
		if (key == null)
		{
			return true;
		}
		MessageBox.ShowWarningMessage(Localization.instance.Get(key));
		return false;
	}

	public static string ConvertNum(int num)
	{
		// Truncates to thousands: 12345 gives 12K, while 9999 stays 9999.
		return num >= 10000 ? (num / 1000) + "K" : num.ToString();
	}

	public static Vector3 ScreenPosConvert(Vector3 mousePos)
	{
		// Converts screen pixels to UI units about the screen centre: with a 1280-pixel-high
		// screen and a ViewHeight of 640 the ratio is 0.5, and a touch at the centre gives (0, 0).
		float ratio = (float)UIInfo.ViewHeight / Screen.height;
		return new Vector3((mousePos.x - Screen.width * 0.5f) * ratio, (mousePos.y - Screen.height * 0.5f) * ratio, 0f);
	}

	public static string SecsToHHMMSS(int secs)
	{
		// Hours do not wrap at a day: 3725 gives 01:02:05 and 90000 gives 25:00:00.
		return string.Format("{0:00}:{1:00}:{2:00}", secs / 3600, secs % 3600 / 60, secs % 60);
	}

	public static void UpdateWidgets(UIPanel panel)
	{
		panel.Refresh();
	}

	public static Vector3 GetRelativePositionInUICamera(Transform target, Transform parent)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(target.position);
		Vector3 pos = parent.InverseTransformPoint(UIInfo.Instance().D2UICamera.ScreenToWorldPoint(screenPos));
		pos.z = 0f;
		return pos;
	}

	public static string CalTimeDiff(DateTime time)
	{
		// Uses the absolute difference, so past and future times both give a positive count.
		return SecsToHHMMSS((int)Math.Abs((time - DateTime.Now).TotalSeconds));
	}

	public static string CalTimePast(int timestamp)
	{
		// Uses the largest whole unit, so 90 minutes gives 1h; a future timestamp gives 0m through
		// the Max below.
		TimeSpan span = DateTime.Now - CardGame.ToLocalDateTime(timestamp);
		if (span.TotalDays >= 1)
		{
			return (int)span.TotalDays + "d";
		}
		if (span.TotalHours >= 1)
		{
			return (int)span.TotalHours + "h";
		}
		return Math.Max(0, (int)span.TotalMinutes) + "m";
	}

	public static string RemoveColorInfo(string text)
	{
		return sColorCodes.Replace(text, string.Empty);
	}

	public static int SetLabel(Transform tf, string text)
	{
		UILabel label = tf.GetComponent<UILabel>();
		label.text = text;
		// Returns the label's height in its parent's units: its size relative to scale, times the
		// scale.
		return Mathf.RoundToInt(label.relativeSize.y * tf.localScale.y);
	}

	public static void HideWidgets(Transform tf)
	{
		SetWidgetsEnabled(tf, false);
	}

	public static void ShowWidgets(Transform tf)
	{
		SetWidgetsEnabled(tf, true);
	}

	static void SetWidgetsEnabled(Transform tf, bool state)
	{
		// Includes inactive children, and switches colliders too, so hidden widgets take no
		// touches.
		foreach (UIWidget widget in tf.GetComponentsInChildren<UIWidget>(true))
		{
			widget.enabled = state;
		}
		foreach (Collider co in tf.GetComponentsInChildren<Collider>(true))
		{
			co.enabled = state;
		}
	}
}
