/*
 * Puts bubble texts on screen using pooled bubble objects placed under the UI temp node. A list is
 * played by a coroutine, one text per second, and each bubble removes itself afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BubbleTextManager
{
    private static BubbleTextManager instance;
    Vector3 ShowPosition = new Vector3(0, 0, -200);

    public static BubbleTextManager Instance()
    {
        if (instance == null)
            instance = new BubbleTextManager();

        return instance;
    }

    // 按序播放文字，文字之间有延迟
    public void Show(List<string> texts)
    {
        Show(texts, true);
    }
    public void Show(List<string> texts, bool alterNumColor)
    {
        // This manager is not a MonoBehaviour, so it runs its coroutine on the UI coroutine
        // manager.
        UICoroutineManager.Instance().StartCoroutine(Play(texts, alterNumColor));
    }

    public void Show(string text, bool alterNumColor)
    {
        GameObject bubbleTextGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.BubbleText);
        bubbleTextGo.transform.parent = UIInfo.Instance().tempNode.transform;
        // Position and scale are set after reparenting, so the bubble sits at z -200 at unit scale
        // under the temp node.
        bubbleTextGo.transform.localPosition = ShowPosition;
        bubbleTextGo.transform.localScale = Vector3.one;

        BubbleTextControl btc = bubbleTextGo.GetComponent<BubbleTextControl>();
        btc.Show(text, alterNumColor);
    }

    public void Show(string text)
    {
        Show(text, true);
    }

    IEnumerator Play(IEnumerable<string> texts, bool alterNumColor)
    {
        foreach (var item in texts)
        {
            Show(item, alterNumColor);
            // Each bubble lives 1.5 seconds, so consecutive bubbles overlap for half a second.
            yield return new WaitForSeconds(1f);
        }
    }
}
