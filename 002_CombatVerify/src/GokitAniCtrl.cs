/*
 * Plays or stops, in one call, every enabled GokitCtrlBase component on each listed transform.
 * Play first activates this object; when `automatic` is set, each enable plays everything forward.
 */
using UnityEngine;
using Prime31.GoKitLite;

/// <summary>
/// 处理带有GokitCtrlBase的游戏物体动画
/// </summary>
public class GokitAniCtrl : MonoBehaviour
{
    public Transform[] transforms;

    public bool automatic = true;
    public bool forward = true;

    public void Play(bool forward)
    {
        // Activating the object fires OnEnable, so with `automatic` set the components are first
        // played forward and then played again with the requested direction.
        if (!gameObject.active)
        {
            NGUITools.SetActive(gameObject, true);
        }
        foreach (var trans in transforms)
        {
            var coms = trans.GetComponents<GokitCtrlBase>();
            foreach (var com in coms)
            {
                if (com.enabled)
                    com.Play(forward);
            }
        }
    }

    public void OnEnable()
    {
        if(automatic)
            Play(true);
    }

    public void Stop()
    {
        foreach (var trans in transforms)
        {
            var coms = trans.GetComponents<GokitCtrlBase>();
            foreach (var com in coms)
            {
                if (com.enabled)
                    com.Stop();
            }
        }
    }
}
