/*
 * Loads a table mapping error codes to messages for the current language once, when the singleton
 * is first requested, and shows warning dialogs with the localized text.
 */
using UnityEngine;
using System.Collections.Generic;

class ErrorCode
{
	private static ErrorCode instance;
	private Dictionary<string,string> mDictionary = new Dictionary<string, string>();

	private string path = "GUI2.0/Localization/ErrorCode";

	private ErrorCode()
	{
		Parse();
	}

	public static ErrorCode Instance()
	{
		if (instance == null)
		{
			instance = new ErrorCode();
		}
		return instance;
	}

	/// <summary>
	/// Prefers the localized message and falls back to errorMsg when the table has no entry for the
	/// code.
	/// </summary>
	public void ShowErrorDialog(int errorCode, string errorMsg)
	{
		if (mDictionary.ContainsKey(errorCode.ToString()))
		{
			ShowErrorDialog(errorCode);
		}
		else
		{
			MessageBox.ShowWarningDialog(errorMsg);
		}
		
	}
	
	public void ShowErrorDialog(int errorCode)
	{
		if (mDictionary.ContainsKey(errorCode.ToString()))
		{
			MessageBox.ShowWarningDialog(mDictionary[errorCode.ToString()]);
		}
		else
		{
			MessageBox.ShowWarningDialog(string.Format("Undefined ErrorCode: {0}", errorCode));
		}
	}

	private void Parse()
	{
		// Reads "GUI2.0/Localization/ErrorCode_" plus Localization.instance.currentLanguage from
		// Resources.
		TextAsset asset = Resources.Load(string.Format("{0}_{1}",path , Localization.instance.currentLanguage), typeof(TextAsset)) as TextAsset;
		ByteReader reader = new ByteReader(asset);
		mDictionary = reader.ReadDictionary();
	}

	public string GetErrorString(int errorCode)
	{
		// Keys are the code's decimal text, and an unknown code makes the Dictionary indexer throw
		// KeyNotFoundException.
		return string.Format("{0}:{1}", errorCode, mDictionary[errorCode.ToString()]);
	}
}
