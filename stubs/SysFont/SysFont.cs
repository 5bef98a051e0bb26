// Stand-in for UniSysFont's system-font label and input: plain holders.
using UnityEngine;

public class UISysFontLabel : UIWidget
{
	string mText = "";

	public string Text { get { return mText; } set { mText = value; } }
}

public class UISysInput : MonoBehaviour
{
}
