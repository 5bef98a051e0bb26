/*
 * Manages the main-screen background. The component is found lazily and cached as a singleton. At
 * start it widens the background on wide screens and starts the role animation. Other code shows
 * or hides it through Show and Hide.
 */
using UnityEngine;

public class BackgroundControl : MonoBehaviour
{
    private static BackgroundControl instance;

    public Transform bgTf;
    public Transform roleTf;
    public Animation animation;

    public static BackgroundControl Instance()
    {
        // The component is looked up once under the UI center node by the name MainBackground;
        // later calls return the cached reference.
        if (instance == null)
            instance = UIInfo.Instance().center.FindChild("MainBackground").GetComponent<BackgroundControl>();
        return instance;
    }

    private void Start()
    {
        // 主界面的背景的缩放计算方式特殊，只考虑宽度
        Vector3 ls = bgTf.localScale;
        if (UIInfo.isWideScreen)
        {
            // Both axes take the width ratio, so the image keeps its aspect; e.g. a relative width
            // of 1200 gives 1200 / 960 = 1.25 on x and y.
            var val = UIInfo.Instance().RelativeWidth / 960f;
            ls.x *= val;
            ls.y *= val;
            bgTf.localScale = ls;
        }

        AnimationState = true;
    }

    /// <summary>
    /// This property is set-only: true plays the Animation component and false stops it.
    /// </summary>
    public bool AnimationState
    {
        set
        {
            if (value)
            {
                animation.Play();
            }
            else
            {
                Debug.Log("stop role animation");
                animation.Stop();
            }
        }
    }

    public void Show()
    {
        if (!gameObject.active)
            NGUITools.SetActive(gameObject, true);

        // 目前角色的动画还没有制作完成，所以暂时不播放动画
        animation.Stop();
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
