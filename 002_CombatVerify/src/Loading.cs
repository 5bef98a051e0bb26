/*
 * A global loading spinner singleton is created on first use. Instance builds it inactive from a
 * prefab. Show activates it, clears the label and sets CardGame.activeEscKey to false; Hide does
 * the reverse, and each acts only on a real change of state. While the spinner is enabled, a
 * repeating invoke turns it by 30 degrees every 0.1 s, one full turn per 1.2 s. Disabling it
 * cancels the invoke and clears the label.
 */
using UnityEngine;

/// <summary>
/// 全局加载
/// </summary>

public class Loading : MonoBehaviour {

    static Loading instance;
    public UILabel label;
    public Transform rotateTransform;

    #region 构造
    public static Loading Instance()
    {
        if(instance == null)
        {
            instance = CreateInstance();
        }
        return instance;
    }

    static Loading CreateInstance()
    {
        GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Gadgets/loading")) as GameObject;
        go.name = "loading.short";
        go.transform.parent = UIInfo.Instance().center;
        go.transform.parent = UIInfo.Instance().tempNode.transform;
        go.transform.localPosition = new Vector3(0, 0, -100);
        NGUITools.SetActive(go, false);
        return go.GetComponent<Loading>();
    }
    #endregion

    void OnEnable()
    {
        InvokeRepeating("UpdateRotateAngle", 0f, 0.1f);
    }
    void OnDisable()
    {
        CancelInvoke("UpdateRotateAngle");
        label.text = string.Empty;
    }
    void UpdateRotateAngle()
    {
        rotateTransform.Rotate(0, 0, -30);
    }
    public void Show()
    {
        // The state check keeps repeated Show calls from touching the Esc flag again; Hide checks
        // the same way.
        if (!NGUITools.GetActive(gameObject))
        {
            CardGame.activeEscKey = false;
            NGUITools.SetActive(gameObject, true);
            label.text = string.Empty;
        }
    }
    public void Hide()
    {
        if (NGUITools.GetActive(gameObject))
        {
            CardGame.activeEscKey = true;
            NGUITools.SetActive(gameObject, false);
        }
    }
    public void Destroy()
    {
        // Once the object is destroyed, the static instance compares equal to null, so the next
        // Instance call builds a new spinner.
        UnityEngine.Object.Destroy(gameObject);
    }

    public string text
    {
        set
        {
            label.text = value;
        }
    }
}
