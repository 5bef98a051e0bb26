using System.Collections;
using UnityEngine;

// Reveals a label's text one character at a time, in the order of mode, over life seconds.
public class TextAnim : MonoBehaviour
{
	public UILabel label;
	public TextAnimMode mode = TextAnimMode.FIRST_LAST;
	public float life = 1f;
	private string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value;
			Label().text = value;
		}
	}

	UILabel Label()
	{
		if (label == null)
		{
			label = GetComponent<UILabel>();
		}
		return label;
	}

	public void Begin()
	{
		StopAllCoroutines();
		StartCoroutine(Play());
	}

	IEnumerator Play()
	{
		int n = mText.Length;
		int[] order = new int[n];
		for (int i = 0; i < n; i++)
		{
			// Edges first: 0, n-1, 1, n-2, ...
			int edge = i % 2 == 0 ? i / 2 : n - 1 - i / 2;
			switch (mode)
			{
			case TextAnimMode.LAST_FIRST:
				order[i] = n - 1 - i;
				break;
			case TextAnimMode.EDGES_CENTER:
				order[i] = edge;
				break;
			case TextAnimMode.CENTER_EDGES:
				order[n - 1 - i] = edge;
				break;
			default:
				order[i] = i;
				break;
			}
		}
		if (mode == TextAnimMode.RANDOM)
		{
			System.Random random = new System.Random();
			for (int i = n - 1; i > 0; i--)
			{
				int j = random.Next(i + 1);
				int tmp = order[i];
				order[i] = order[j];
				order[j] = tmp;
			}
		}
		// Hidden characters are spaces, so the shown ones keep their places.
		char[] shown = new string(' ', n).ToCharArray();
		for (int i = 0; i < n; i++)
		{
			shown[order[i]] = mText[order[i]];
			Label().text = new string(shown);
			yield return new WaitForSeconds(life / n);
		}
	}
}
