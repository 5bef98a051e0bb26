// Stand-in for NGUI 2's Localization and ByteReader: `key = value` text tables, a missing key reads as the key itself.
using System.Collections.Generic;
using UnityEngine;

public class ByteReader
{
	string mText;

	public ByteReader(TextAsset asset)
	{
		mText = asset.text;
	}

	// One `key = value` per line, both trimmed; blank lines and lines starting with // are skipped, \n in a value is a line break.
	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		foreach (string raw in mText.Split('\n'))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			dict[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return dict;
	}
}

public class Localization : MonoBehaviour
{
	static Localization mInstance;

	public string startingLanguage = "English";
	string mLanguage;
	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	// The scene's Localization object, or a new one when the scene has none.
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = Object.FindObjectOfType(typeof(Localization)) as Localization;
				if (mInstance == null) mInstance = new GameObject("_Localization").AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	public string currentLanguage { get { Load(); return mLanguage; } }

	// On first use loads the table Resources/<startingLanguage>.
	void Load()
	{
		if (!string.IsNullOrEmpty(mLanguage)) return;
		mLanguage = startingLanguage;
		TextAsset asset = Resources.Load(mLanguage, typeof(TextAsset)) as TextAsset;
		mDictionary = asset != null ? new ByteReader(asset).ReadDictionary() : new Dictionary<string, string>();
	}

	void Awake()
	{
		if (mInstance == null) mInstance = this;
	}

	public string Get(string key)
	{
		Load();
		string val;
		return mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
