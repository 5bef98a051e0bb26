/*
 * Shows animated subtitles from one lazily created, shared prefab instance. The text is split into
 * pages on '|' and each page into a main and a second line on '-'. A single page shows, holds for
 * 0.5 s and hides. Several pages switch between each other with a shorter animation and hold each
 * one for 1 s. An optional action runs once, either when the subtitle is clicked or when it
 * finishes hiding, whichever comes first.
 */
using System.Collections;
using UnityEngine;
using System;

public class SubtitleControl : MonoBehaviour
{
    private static SubtitleControl instance;

    public Transform textTf;
    public Transform text1Tf;
    public UILabel textLab1;
    public UILabel text2;

    public MultiAlphaControl goAlphaCom;
    public ScaleControl goScaleCom;

    public TextAnim text1AniCom;
    public ScaleControl midLineScaleCom;
    public ScaleControl text2ScaleCom;
    public AlphaControl text2AlphaCom;


    public ScaleControl textTfScaleCom;

    public Action clickAction;


    public static SubtitleControl Instance()
    {
        if (instance == null)
        {
            // The instance is created on first use and starts inactive; Show activates it.
            instance = CreateInstance();
        }
        return instance;
    }

    private static SubtitleControl CreateInstance()
    {
        GameObject go = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/Gadgets/Subtitle")) as GameObject;
        go.name = "subtitle";
        go.transform.parent = UIInfo.Instance().center;
        go.transform.parent = UIInfo.Instance().dynamicTf;
        go.transform.localPosition = new Vector3(0, 0, -195);
        NGUITools.SetActive(go, false);
        return go.GetComponent<SubtitleControl>();
    }

    void Recover()
    {
        // Resets the scales and alpha that the show and hide animations change, so each Show
        // starts from the same hidden state.
        Vector3 scaleVec = UIInfo.closeToZero;
        text2.transform.localScale = text1Tf.localScale = scaleVec;
        transform.localScale = Vector3.one;
        goAlphaCom.alpha = 1f;
    }

    IEnumerator Play(string text)
    {
        // For example, "Title-Sub|Next" gives two pages: "Title" with second line "Sub", then
        // "Next" with an empty second line. Text after a second '-' on one page is ignored.
        string[] subTitles = text.Split('|');
        if (subTitles.Length == 1)
        {
            string[] strs = subTitles[0].Split('-');
            text1AniCom.text = strs[0];
            if (strs.Length > 1)
            {
                text2.text = strs[1];
            }
            else
            {
                text2.text = string.Empty;
            }
            // A single page takes 3.3 s to show (0.5 + 1.3 + 1.5), then holds for 0.5 s, then
            // takes 0.5 s to hide.
            yield return StartCoroutine(ShowAni());
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(HideAni());
        }
        else
        {
            for (int i = 0; i < subTitles.Length; i++)
            {
                string[] strs = subTitles[i].Split('-');
                textLab1.text = text1AniCom.text = strs[0];
                if (strs.Length > 1)
                {
                    text2.text = strs[1];
                }
                else
                {
                    text2.text = string.Empty;
                }
                // Only the first page runs the full entrance and only the last runs the full exit;
                // the page changes in between use the short 0.5 s animations.
                if (i == 0)
                {
                    yield return StartCoroutine(ShowAni());
                }
                else
                {
                    yield return StartCoroutine(ShowAni2());
                }
                
                yield return new WaitForSeconds(1f);
                if (i == subTitles.Length - 1)
                {
                    yield return StartCoroutine(HideAni());
                }
                else
                {
                    yield return StartCoroutine(HideAni2());
                }
            }
        }
    }

    
    public void Show(string text)
    {
        NGUITools.SetActive(gameObject, true);
        Recover();
        StartCoroutine(Play(text));
    }

    public void Show(string text, Action action)
    {
        Show(text);
        // Play runs synchronously only up to its first wait, so the action is in place before Hide
        // could run it.
        clickAction = action;
    }


    void OnClick()
    {
        // Clearing the action after the call keeps it to one run, since Hide also tries to call
        // it.
        if (clickAction != null)
        {
            clickAction();
            clickAction = null;
        }
    }

    private IEnumerator ShowAni()
    {
        // The mid line plays first, then the main text animates in after 0.5 s, and the second
        // line after a further 1.3 s.
        midLineScaleCom.Play();
        yield return new WaitForSeconds(0.5f);
        text1Tf.localScale = Vector3.one;
        textLab1.transform.localScale= UIInfo.closeToZero;
        text1AniCom.Begin();
        yield return new WaitForSeconds(1.3f);
        text2.transform.localScale = new Vector3(70, 70, 1);
        text2ScaleCom.Play();
        text2AlphaCom.Play();
        yield return new WaitForSeconds(1.5f);
    }

    private IEnumerator ShowAni2()
    {
        // Later pages hide the animated text object and show textLab1, which Play has already
        // filled with the page text. textTfScaleCom is then replayed with false, the opposite
        // argument to HideAni2's call.
        text1Tf.localScale = UIInfo.closeToZero;
        textLab1.transform.localScale = new Vector3(70, 70, 1);
        textTfScaleCom.Play(false);
        yield return new WaitForSeconds(0.5f);
    }

    private IEnumerator HideAni()
    {
        goScaleCom.Play();
        goAlphaCom.Play();
        yield return new WaitForSeconds(0.5f);
        // Hide also fires any pending click action and restores the start state before
        // deactivating.
        Hide();
    }

    private IEnumerator HideAni2()
    {
        textTfScaleCom.Play(true);
        yield return new WaitForSeconds(0.5f);
    }
  

    public void Hide()
    {
        if (clickAction != null)
        {
            clickAction();
            clickAction = null;
        }
        
        Recover();
        NGUITools.SetActive(gameObject, false);
    }
}
