/*
 * A combat guide step frames a chosen set of cards with the shared fixed rectangle highlight. Show
 * first turns off the colliders of every direct child in the two table paths. It then turns
 * colliders back on only for the cards under uiPath whose index is listed in indexs, and frames
 * their joint bounds. In Mask mode the rectangle takes the click and runs the inherited chain
 * OnClick. In Wait mode clicks pass through, and a coroutine checks the collected cards each frame
 * until all are selected, then hides the rectangle and shows nextGuideControl.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

class CombatRectGuideControl : GuideChainControl
{
    /// <summary>
    /// The direct children under both tables lose their colliders at the start of Show, so only the
    /// cards re-enabled later can take clicks.
    /// </summary>
    private string path1 = "CombatPane/BottomRight/TweenTransform/Table";
    private string path2 = "CombatPane/BottomLeft/TweenTransform/Table";

    public Type type;

    public enum Type
    {
        Mask,
        Wait
    }

    public Transform controledTransform;

    public string uiPath;

    /// <summary>
    /// A card is picked when its index equals any entry here; the break stops a duplicate entry
    /// from adding the same card twice.
    /// </summary>
    public int[] indexs;

    public List<CombatCardControl> combatCardControls;

    /// <summary>
    /// Only the Wait coroutine sets this, and it never resets it to false, so once it is true a
    /// later run skips the polling loop and shows the next step at once.
    /// </summary>
    public bool satisfied;

    IEnumerator WaitControledTransform()
    {
        Debug.Log("WaitControledTransform 1");
        while (satisfied == false)
        {
            // Each pass rebuilds the flag as the AND of every card's selected state; with no cards
            // it stays true, so the step ends after a single frame.
            satisfied = true;
            foreach (CombatCardControl com in combatCardControls)
            {
                satisfied &= com.selected;
            }
            yield return new WaitForEndOfFrame();
        }

        Debug.Log("WaitControledTransform 2");
        GuideRouter.Instance().GetGuideRectControl_Fixed().Hide();
        if (nextGuideControl != null)
        {
            nextGuideControl.Show();
        }
    }

    static Action na;

    public override void Show()
    {
        Transform tf1 = UIInfo.Instance().dynamicTf.FindChild(path1);
        for (int i = 0; i < tf1.childCount; i++)
        {
            tf1.GetChild(i).collider.enabled = false;
        }

        Transform tf2 = UIInfo.Instance().dynamicTf.FindChild(path2);
        for (int i = 0; i < tf2.childCount; i++)
        {
            tf2.GetChild(i).collider.enabled = false;
        }

        Debug.Log("CombatRectGuideControl");
        controledTransform = UIInfo.Instance().dynamicTf.FindChild(uiPath);
        // Clearing first keeps a repeated Show from piling up cards from an earlier run.
        combatCardControls.Clear();
        for (int i = 0; i < controledTransform.childCount; i++)
        {
            CombatCardControl com = controledTransform.GetChild(i).GetComponent<CombatCardControl>();
            int index = com.index;
            for (int j = 0; j < indexs.Length; j++)
            {
                if (indexs[j] == index)
                {
                    com.collider.enabled = true;
                    combatCardControls.Add(com);
                    break;
                }
            }
        }
        List<Transform> tfs = new List<Transform>();
        foreach (CombatCardControl com in combatCardControls)
        {
            tfs.Add(com.transform);
        }
        // The bounds are taken relative to dynamicTf, so the fixed rectangle lines up with the
        // picked cards in that space.
        Bounds bounds = NGUIMathExt.CalculateRelativeWidgetBounds(UIInfo.Instance().dynamicTf, tfs);

        GuideRectControl_Fixed rectControl = GuideRouter.Instance().GetGuideRectControl_Fixed();
        rectControl.Init(bounds, direction, text);
        rectControl.Show();
        switch (type)
        {
            case Type.Mask:
                // The rectangle's collider catches the click, and GuideChainControl.OnClick then
                // checks the router and moves the chain on.
                rectControl.collider.enabled = true;
                rectControl.clickAction = OnClick;
                break;
            case Type.Wait:
                // With its collider off the rectangle lets clicks reach the cards below, and the
                // empty action makes sure a stray click does nothing.
                rectControl.collider.enabled = false;
                rectControl.clickAction = () => { };
                UICoroutineManager.Instance().StartCoroutine(WaitControledTransform());
                break;
        }
    }
}
