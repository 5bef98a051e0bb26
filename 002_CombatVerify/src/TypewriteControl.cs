/*
 * Types text into a label one character at a time. Setting text removes the colour tags ([RRGGBB]
 * opens one, [-] closes it) and records which of the remaining characters were green or red. It
 * also sizes duration to the text's length. Each frame of the tween shows the first part of the
 * plain text, in proportion to progress, wrapping each recorded character in its own colour tag.
 */
using UnityEngine;
using System.Collections.Generic;

public class TypewriteControl : GokitCtrlBase 
{
	public UILabel label;

	string mText = string.Empty;

	private const string GreenPattern = "00FF00";
	private const string RedPattern = "FF0000";

	/// <summary>
	/// Indices point into the plain text with its tags removed, not into the tagged input.
	/// </summary>
	private List<int> mGreenHighLightedIndex = new List<int>();
	private List<int> mRedHighLightedIndex = new List<int>();
	
	void Start () 
	{
		if(label == null)
		{
			label = gameObject.GetComponent<UILabel>();
		}
	}
	
	private void Extract(string input)
	{
		mGreenHighLightedIndex.Clear();
		mRedHighLightedIndex.Clear();
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		
		bool isGreen = false;
		bool isRed = false;
		for(int i = 0; i < input.Length; i++)
		{
			if(input[i] == '[')
			{
				// [-] closes colour, clearing both the green and the red flag.
				if(i+2 < input.Length && input[i+1] == '-' && input[i+2] == ']')
				{
					i += 2;
					isGreen = false;
					isRed = false;
					continue;
				}
				// An eight-character tag starting with '0' turns on green, and one starting with
				// 'F' turns on red; any other tag is dropped without colour. If both flags are on,
				// green wins.
				if(i + 7 < input.Length && input[i+7] == ']')
				{
					if(input[i+1] == '0')
					{
						isGreen = true;
					}
					else if(input[i+1] == 'F')
					{
						isRed = true;
					}
					i += 7;
				}
				else
				{
					// A '[' that does not start a tag is kept as an ordinary character and
					// coloured like its neighbours.
					builder.Append(input[i]);
					if(isGreen)
					{
						mGreenHighLightedIndex.Add(builder.Length - 1);
					}
					else if(isRed)
					{
						mRedHighLightedIndex.Add(builder.Length - 1);
					}
				}
			}
			else
			{
				builder.Append(input[i]);
				if(isGreen)
				{
					mGreenHighLightedIndex.Add(builder.Length - 1);
				}
				else if(isRed)
				{
					mRedHighLightedIndex.Add(builder.Length - 1);
				}
			}
		}
		
		mText = builder.ToString();
	}

	public string text
	{
		get
		{
			return mText;
		}
		
		set
		{
			Extract(value);
			label.text = mText;
			// Each character takes 0.15 s, capped at 1 s: 4 characters give 0.6 s and 10 give 1 s.
			// An empty string gives 0.
			duration = mText.Length * 0.15f;
			if(duration>1)
			{
				duration = 1f;
			}
		}
	}
	
	/// <summary>
	/// Shifts the object left by half the label's drawn width. A relativeSize of 10 at scale 20
	/// gives a width of 200 and x = -100; integer division turns 201 into -100 as well.
	/// </summary>
	public void SetCenter()
	{
		int width = Mathf.RoundToInt(label.relativeSize.x * label.gameObject.transform.localScale.x);
		Vector3 pos = transform.localPosition;
		pos.x = -width/2;
		transform.localPosition = pos;
	}
		

	protected override void Begin()
	{
		System.Action<Transform, float> update = (trans, dt) =>
		{
			if(!forward)
				dt = 1 - dt;
			// Shows floor(progress × length) characters: 10 characters at 0.55 show 5, and the
			// full text appears only at 1.
			int length = (int)(dt*text.Length);
			string strTrim = text.Substring (0, length);
			System.Text.StringBuilder builder = new System.Text.StringBuilder();

			for(int i = 0; i < strTrim.Length; i++)
			{
				// Each highlighted character gets its own tag pair, so colour is restored even
				// when the cut falls inside a coloured run.
				if(mGreenHighLightedIndex.Contains(i))
				{
					builder.AppendFormat("[{0}]{1}[-]", GreenPattern, text[i]);
				}
				else if(mRedHighLightedIndex.Contains(i))
				{
					builder.AppendFormat("[{0}]{1}[-]", RedPattern, text[i]);
				}
				else
				{
					builder.Append(text[i]);
				}
			}

			label.text = builder.ToString();
		};

		mTween = Prime31.GoKitLite.GoKitLite.instance.customAction(transform, duration, update, delay, mEasingFunc).setLoopType(loopType, loopNum);
	}
}
