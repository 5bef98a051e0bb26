/*
 * The combat guide drives a prefab of chained guide controls instead of matching steps to panes.
 * The constructor creates the prefab under the temp node. Each chain control whose name matches a
 * step gets that step's text and end flag, and this guider. Its JSON parsing keeps only the
 * content and control name, with an empty pane and phase 0. UpdateGuideStep ignores the pane it is
 * given and shows the child named Guide1.
 */
using UnityEngine;
using LitJson;

class Guider_Combat : GuiderBase
{
    GameObject go;

    public Guider_Combat(LitJson.JsonData data)
        : base(data)
    {
        keyStep = GuideRouter.KeyStep.Act_Combat;

        go = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Guide/CombatGuide")) as GameObject;
        go.transform.parent = UIInfo.Instance().tempNode.transform;
        go.transform.localPosition = Vector3.zero;

        // guideStepList is already filled here, because the base constructor ran the ParseJsonData
        // override.
        GuideChainControl[] coms = go.GetComponentsInChildren<GuideChainControl>();

        foreach (GuideChainControl com in coms)
        {
            string cName = com.name;
            // Find returns the first step with that name, and controls with no matching step keep
            // their prefab text and guider.
            GuideStepBase step = guideStepList.Find(item => item.guideControlName == cName);
            if (step != null)
            {
                com.text = step.content;
                com.isEnd = step.isEnd;
                com.guider = this;
            }
        }
    }

    public override void ParseJsonData(JsonData data)
    {
        int count = data.Count;
        guideStepList = new System.Collections.Generic.List<GuideStepBase>();
        for (int i = 0; i < count; i++)
        {
            GuideStepBase guideStep = null;

            string content = (string)data[i]["content"];
            string guideControlName = (string)data[i]["guideControlName"];

            guideStep = new GuideStepBase(string.Empty, content, 0, guideControlName, i == count - 1);

            guideStepList.Add(guideStep);
        }
    }

    public override void UpdateGuideStep(GameObject paneGo)
    {
        Debug.Log("Guider_Combat UpdateGuideStep");
        GuideChainControl com = go.transform.FindChild("Guide1").GetComponent<GuideChainControl>();
        com.Show();
    }
}
