/*
 * Keeps the saved click callback separate from the active one, so clicks can be silenced and later
 * restored; setting callback fills both, and OnClick passes this object to the active one.
 */
using UnityEngine;

public class DisableCallbackControl : MonoBehaviour
{
    private UIEventListener.VoidDelegate mSavedCallback;
    public UIEventListener.VoidDelegate callback
    {
        set
        {
			mSavedCallback = value;
            mClickCallback = value;
        }

        get
        {
            return mSavedCallback;
        }
    }

    private UIEventListener.VoidDelegate mClickCallback;

    void Awake()
    {
    }

    void OnClick()
    {
        if (mClickCallback != null)
        {
            mClickCallback(gameObject);
        }
        //执行回调函数
        //回调void空参数的函数
    }

    /// <summary>
    /// Silences clicks but keeps the saved callback, so ResetClickCallback can restore it.
    /// </summary>
    void SetNullClickCallback()
    {
        mClickCallback = null;
    }

    void ResetClickCallback()
    {
        mClickCallback = callback;
    }
}
