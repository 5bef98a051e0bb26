/*
 * Lazily created loading overlay. NewPhase shows it with a start value and text, and each
 * ProcessPhase call moves the bar a fifth of the remaining way toward full. EndPhase fills the
 * bar, waits half a second, then hides and resets it. mIsLoading gates all three, so Process and
 * End calls outside a phase do nothing, and a second NewPhase during a phase is ignored.
 */
using UnityEngine;
using System.Collections;

public class LoadingPanel : MonoBehaviour
{
    private const float STEP_RATIO = 0.2f;

    /// <summary>
    /// Singleton built on the first Instance() call from the loading prefab, parented under the UI
    /// center node and kept hidden until a phase starts.
    /// </summary>
    private static LoadingPanel instance;

    public UISlider mBar;
    public UILabel mTxtLabel;
    public UISprite mBgMask;
    public Transform Tf;

    bool mIsLoading = false;

    public static LoadingPanel Instance()
    {
        if (instance == null)
        {
            GameObject obj = Instantiate(Resources.Load("GUI2.0/Prefabs/Prefab_Loading")) as GameObject;
            obj.name = "loading.long";
            obj.transform.parent = UIInfo.Instance().center;
            obj.transform.localPosition = Vector3.zero;
            instance = obj.GetComponent<LoadingPanel>();

            instance.SetEnable(false);
        }


        return instance;
    }

    public void NewPhase()
    {
        NewPhase(0f, "Loading...");
    }

    public void NewPhase(float startValue, string txt) 
    {
        if (mIsLoading) return;

        SetEnable(true);

        mBar.sliderValue = startValue;
        mTxtLabel.text = txt != null ? txt : string.Empty;
        mBar.ForceUpdate();

        mIsLoading = true;
    }

    public Coroutine EndPhase()
    {
        // Returns null when no phase is running; a caller yielding on it then just waits one
        // frame.
        if(mIsLoading)
            return StartCoroutine(End());

        return null;
    }

    public Coroutine ProcessPhase()
    {
        if (mIsLoading)
            return StartCoroutine(Process());

        return null;
    }

    public Coroutine ProcessPhase(string txt)
    {
        if(mIsLoading)
            return StartCoroutine(Process(txt));

        return null;
    }

    IEnumerator End()
    {
        mBar.sliderValue = 1;
        yield return new WaitForSeconds(0.5f);
        SetEnable(false);
        mBar.sliderValue = 0;

        // Cleared only after the half-second delay, so a NewPhase called during that wait is still
        // ignored.
        mIsLoading = false;
    }

    IEnumerator Process()
    {
        // Eases toward 1 without reaching it: from 0 the bar goes to 0.2, 0.36, 0.488; only End
        // sets it to exactly 1.
        mBar.sliderValue += (1 - mBar.sliderValue) * STEP_RATIO;
        mBar.ForceUpdate();
        yield return new WaitForEndOfFrame();
    }

    IEnumerator Process(string newTxt)
    {
        if (newTxt.CompareTo(mTxtLabel.text) != 0)
        {
            mTxtLabel.text = newTxt;
        }

        mBar.sliderValue += (1 - mBar.sliderValue) * STEP_RATIO;
        mBar.ForceUpdate();
        yield return new WaitForEndOfFrame();
    }

    public void SetEnable(bool value)
    {
        NGUITools.SetActive(mBar.gameObject, value);
        NGUITools.SetActive(mBgMask.gameObject, value);
        NGUITools.SetActive(mTxtLabel.gameObject, value);
        NGUITools.SetActive(Tf.gameObject, value);
    }

    public string LabelTxt
    {
        set { mTxtLabel.text = value; }
    }
}
