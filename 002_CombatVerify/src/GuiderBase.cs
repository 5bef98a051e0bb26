/*
 * A guide scenario keeps its key step, current phase and the step list parsed from JSON, and hands
 * those steps to guide controls in a pane. UpdateGuideStep looks at each step whose pane name and
 * phase match. It searches the pane for a control that passes Check and has the step's control
 * name, and sets that control up, along with a whole chain or both twins. It then turns off the
 * pane's colliders that lack immunity and shows the chosen control. Subclasses set keyStep in
 * their constructors, after the base constructor has already run ParseJsonData.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class GuiderBase{

	/// <summary>
	/// 引导关卡
	/// </summary>
	public GuideRouter.KeyStep keyStep;

	/// <summary>
	/// 步骤列表
	/// </summary>
	public List<GuideStepBase> guideStepList;

	/// <summary>
	/// 寄生的面板
	/// </summary>
	public string currentParasiticPane;

	/// <summary>
	/// 引导的阶段
	/// </summary>
	public int phase;

    public GuiderBase(JsonData data)
	{
        // ParseJsonData is virtual and runs before the subclass constructor body, so an override
        // cannot rely on fields the subclass sets, such as keyStep.
        ParseJsonData(data);
	}

	public virtual void BeginGuide()
	{
	}

    public void EndGuide()
    {
        Debug.Log("EndGuide");
        // With the list empty, later UpdateGuideStep and InitGuideControl calls find no step.
        guideStepList.Clear();
        GuideRouter.Instance().Leave();
    }

	public virtual void UpdateGuideStep(GameObject paneGo)
	{
		Debug.Log("UpdateGuideStep " + paneGo.name);
		GuideControlBase gc = null;
		// The outer loop does not stop at a match, so if several steps match, the control from the
		// last one is shown.
		foreach(GuideStepBase step in guideStepList)
		{
			if(step.paneName == paneGo.name && step.phase == phase)
			{
				GuideControlBase[] coms = paneGo.GetComponentsInChildren<GuideControlBase>();
				foreach(GuideControlBase com in coms)
				{
					if(Check(com))
					{
						// The name is compared only after Check passes, so a control with the
						// right name but the wrong key step or phase is skipped.
						if(com.name != step.guideControlName)
						{
							continue;
						}
					    if (com is GuideTwinControl)
					    {
                            GuideTwinControl twinControl = com as GuideTwinControl;
                            gc = twinControl.GetActiveGuideControl();
						    // With neither twin on screen, the found one takes the step and hands it over
						    // once its partner comes on screen.
						    if (gc == null)
						    {
						        gc = twinControl;
						    }
						    gc.Init(this, step.content, step.isEnd);
						    // Whichever twin is not gc is set up from the step list instead.
						    // Example: the first twin is found and the second is on screen, so gc
						    // is the second twin and InitGuideControl fills in the first.
						    if (twinControl.isFirst)
						    {
						        // The back link has to exist before the second twin's
						        // GetActiveGuideControl reads preGuideControl.
						        twinControl.nextGuideControl.preGuideControl = twinControl;
						        InitGuideControl(gc == twinControl ? twinControl.nextGuideControl : (GuideControlBase)twinControl, paneGo.name);
						    }
						    else
						    {
						        InitGuideControl(gc == twinControl ? twinControl.preGuideControl : (GuideControlBase)twinControl, paneGo.name);
						    }
						    break;
						}
                        else if (com is GuideChainControl)
                        {
                            GuideChainControl chainControl= com as GuideChainControl;
                            // Only the head of a chain is acted on; later members are skipped here
                            // and are reached by walking nextGuideControl from the head.
                            if (chainControl.isFirst)
                            {
                                gc = com;
                                while (chainControl != null)
                                {
                                    InitGuideControl(chainControl, paneGo.name);
                                    chainControl = chainControl.nextGuideControl;
                                }
						        break;
						    }
						}
						else
						{
                            com.Init(this, step.content, step.isEnd);
                            gc = com;
						    break;
						}
					}
				}
			}
		}
		// GetComponentsInChildren without true skips inactive objects, unlike the restore in
		// OnClick. The chosen control's own collider is turned back on by GuideControlBase.Show
		// unless blockEvent is set.
		if(gc != null)
		{
			Collider[] colliders = paneGo.GetComponentsInChildren<Collider>();
			foreach(Collider co in colliders)
			{
				if(co.GetComponent<GuideImmunityControl>() == null)
				{
					co.enabled = false;
				}
			}

            Debug.Log(gc.name + " Show phase:" + phase);
            gc.Show();
		}
	}

	public bool Check(GuideControlBase com)
	{
	    // GuideControl checks its single pair. MultiGuideControl checks its parallel arrays, so
	    // keySteps [Act1_1, Act2_4] with phases [0, 1] matches Act2_4 at phase 1 but not at phase
	    // 0.
	    if (com is GuideControl)
	    {
			GuideControl com1 = com as GuideControl;
			if(com1.keyStep == keyStep && com1.phase == phase)
			{
				return true;
			}
		}
        else if (com is MultiGuideControl)
        {
            MultiGuideControl com1 = com as MultiGuideControl;
            for (int i = 0; i < com1.keySteps.Length; i++)
            {
			    if (com1.keySteps[i] == keyStep && com1.phases[i] == phase)
			    {
				    return true;
			    }
            }
		}
		return false;
	}

    public virtual void ParseJsonData(JsonData data)
	{
		int count = data.Count;

		guideStepList = new List<GuideStepBase>();

		for (int i = 0; i < count; i++)
		{
			GuideStepBase guideStep = null;

			int phase = (int)data[i]["phase"];
			string paneName = (string)data[i]["paneName"];
			string content = (string)data[i]["content"];
			string guideControlName = (string)data[i]["guideControlName"];

			// Only the last JSON entry is marked as the final step; with three entries, that is
			// index 2.
			guideStep = new GuideStepBase(paneName, content, phase, guideControlName, i == count - 1);

			guideStepList.Add(guideStep);
		}
	}

    /// <summary>
    /// 初始化GuideControl
    /// </summary>
    protected void InitGuideControl(GuideControlBase com, string paneName)
    {
        // For multi controls, the step's phase must equal the guide's phase, and the control's own
        // pairs must hold it.
        if (com is MultiGuideControl)
        {
            MultiGuideControl com1 = com as MultiGuideControl;
            foreach (GuideStepBase step in guideStepList)
            {
                if (step.paneName == paneName && step.phase == phase && step.guideControlName == com1.name)
                {
                    for (int i = 0; i < com1.keySteps.Length; i++)
                    {
                        if (com1.keySteps[i] == keyStep && com1.phases[i] == phase)
                        {
                            com1.text = step.content;
                            com1.Init(this, step.content, step.isEnd);
                            return;
                        }
                    }
                }
            }
        }
        else if (com is GuideControl)
        {
            // A single control is matched on its own phase, not the guider's current phase.
            GuideControl com1 = com as GuideControl;
            foreach (GuideStepBase step in guideStepList)
            {
                if (step.paneName == paneName && step.phase == com1.phase && step.guideControlName == com1.name)
                {
                    com1.text = step.content;
                    com1.Init(this, step.content, step.isEnd);
                    return;
                }
            }
        }
        // This is reached when no step matches, and the control keeps whatever text it had before.
        Debug.LogError("not found guide content");
    }
}
