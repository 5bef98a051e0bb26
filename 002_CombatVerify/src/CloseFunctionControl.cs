/*
 * Halves the attached alpha control on wake and shows text as a warning when clicked.
 */
using UnityEngine;

class CloseFunctionControl : MonoBehaviour {
	
	public MultiAlphaControl multiAlphaControl;
	
	public string text;
	// Use this for initialization
	void Awake () 
	{
		multiAlphaControl.alpha = 0.5f;
	}
	
	void OnClick()
	{
		MessageBox.ShowWarningMessage(text);
	}
	
}
