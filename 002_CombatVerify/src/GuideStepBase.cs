/*
 * Holds one guide step parsed from JSON: its pane, text, phase, target control name and whether it
 * is the final step.
 */
using UnityEngine;

public class GuideStepBase {

	public string paneName;

	public string content;

	public int phase;

	public string guideControlName;

	public bool isEnd;

	public GuideStepBase(string paneName, string content, int phase, string guideControlName, bool isEnd)
	{
		this.paneName = paneName;
		this.content = content;
		this.phase = phase;
		this.guideControlName = guideControlName;
		this.isEnd = isEnd;
	}

	public void Show()
	{
	}

}
