/*
 * Steps a label through a list of texts on each click. Before advancing, it runs the action paired
 * with the text that is showing; OnEnable can reset it to the first entry when autoReset is set.
 */
using UnityEngine;

public class ButtonTextSwitcher : MonoBehaviour 
{
	public string[] texts;
	public UIEventListener.VoidDelegate[] actions;
	int mIndex = 0;
	
	public int index
	{
		set
		{
			mIndex = value;
			// Only an index equal to texts.Length wraps, so stepping past the last entry returns
			// to the first: with 3 texts, 2 + 1 = 3 becomes 0.
			if(mIndex == texts.Length)
			{
				mIndex = 0;
			}
			label.text = texts[mIndex];
		}
		get
		{
			return mIndex;
		}
	}

	public UILabel label;
	
	public bool autoReset;
	public bool enableSwitch = true;
	
	public void OnClick()
	{
		// The action is picked by the index before it advances, so each action belongs to the text
		// that was showing when clicked.
		if(actions!=null&&actions[index]!=null)
			actions[index](gameObject);
		
		if(enableSwitch)
		{
			index ++;
			label.text = texts[index];
		}
		
	}
	
	public void OnEnable()
	{
		if(autoReset)
		{
			index = 0;
		}
	}
}
