// Stand-in for UniSysFont's system-font label and input: plain holders (the label keeps its text as a UILabel, so the host's screen shows it).
using UnityEngine;

public class UISysFontLabel : UILabel
{
	public string Text { get { return text; } set { text = value; } }
}

public class UISysInput : MonoBehaviour
{
}
