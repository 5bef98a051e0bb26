/*
 * Controls a corner badge. It refreshes its label through a caller-set action on enable and then
 * every updateInterval seconds. When given other badges to watch, it shows itself while any of
 * them is active and shrinks to near zero otherwise.
 */
using UnityEngine;

/// <summary>
/// 常用的模块，对角标的提示进行控制
/// </summary>
class CornerMarkControl : MonoBehaviour
{
    /// <summary>
    /// Badges that watch this one read this flag; it is recomputed each frame only when this badge
    /// has watched badges of its own.
    /// </summary>
    public bool active;
    public CornerMarkControl[] watchedCornerMarks;

    // 更新LABEL显示内容
    public System.Action<Transform> updateLabelValueAction;
    // 更新间隔，
    public float updateInterval; 

    public System.Action clickAction;

    private float mTimePassed;

    private void OnEnable()
    {
        Init();
    }

    public void Init()
    {
        if (updateLabelValueAction != null)
            updateLabelValueAction(transform); // 更新LABEL
    }

    private void LateUpdate()
    {
        // MonoBehaviour 通过监视多个对象来决定显示状态
        if (watchedCornerMarks != null && watchedCornerMarks.Length > 0)
        {
            // MonoBehaviour 的显示状态由其监视对象决定，任一监视对象显示时即显示
            active = false;
            foreach (var item in watchedCornerMarks)
            {
                if (item.active)
                    active = true;
            }

            if (active)
                transform.localScale = Vector3.one;
            else
                transform.localScale = UIInfo.closeToZero;
        }

        // LATEUPDATE存在间隔体系
        // 间隔体系的内容依靠[updateInterval]控制
        // 当间隔时间到达之时，执行操作
        if (updateInterval < mTimePassed)
        {
            if (updateLabelValueAction != null)
                updateLabelValueAction(transform);
            mTimePassed = 0;
        }
        else
            mTimePassed += Time.deltaTime;
    }

    private void OnClick()
    {
        if (clickAction != null)
            clickAction();
    }
}
