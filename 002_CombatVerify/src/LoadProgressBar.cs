/*
 * A progress dialog singleton is created on first use. Instance builds it from a prefab, parents
 * it under the temp node and leaves it inactive. Show turns on the UI mask, activates the bar,
 * resets progress to 0 and sets the label. Process updates the text and value, and Hide undoes
 * Show and clears the button handler. The cancel overload wires the button to call onCancel and
 * then Hide.
 */
using UnityEngine;

public class LoadProgressBar : MonoBehaviour
{
    #region 构造
    static LoadProgressBar instance;
    public UILabel label;
    public UISlider slider;
    public ButtonControl buttonControl;

    public static LoadProgressBar Instance()
    {
        if (instance == null)
        {
            instance = CreateInstance();
        }
        return instance;
    }

    static LoadProgressBar CreateInstance()
    {
        GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Gadgets/LoadProgressBar")) as GameObject;
        go.name = typeof(LoadProgressBar).Name;
        go.transform.parent = UIInfo.Instance().center;
        go.transform.parent = UIInfo.Instance().tempNode.transform;
        go.transform.localPosition = new Vector3(0, 0, -50);
        NGUITools.SetActive(go, false);
        return go.GetComponent<LoadProgressBar>();
    }
    #endregion

    /// <summary>
    /// 显示进度条
    /// </summary>
    public void Show(string str, System.Action onCancel)
    {
        // Each call replaces the handler, so only the latest onCancel runs.
        UIEventListener.Get(buttonControl.gameObject).onClick = (go) =>
            {
                onCancel();
                Hide();
            };
        Show(str);
    }
    public void Show(string str)
    {
        UIMaskManager.Instance().active = true;
        NGUITools.SetActive(gameObject, true);
        progress = 0;
        label.text = str;
    }

    /// <summary>
    /// 更新进度条
    /// </summary>
    public void Process(string msg, float p)
    {
        if (msg != null) text = msg;
        // A null message keeps the current text and a negative value keeps the current progress,
        // so Process(null, -1) changes nothing.
        if (p >= 0f) progress = p;
    }

    public void Hide()
    {
        UIMaskManager.Instance().active = false;
        NGUITools.SetActive(gameObject, false);
        // Resetting the handler keeps a later plain Show(str) from running the previous cancel
        // action.
        UIEventListener.Get(buttonControl.gameObject).onClick = UIEventListenerExtension.NullVoidDelegate;
    }

    #region 功能接口
    string text
    {
        set { label.text = value; }
    }

    float progress
    {
        set
        {
            slider.sliderValue = value;
        }
    }
    #endregion
}
