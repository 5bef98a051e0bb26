/*
 * Holds the combat card layout constants and a singleton array of up to twelve card objects, and
 * slides those cards on or off the bottom of the screen with GoKitLite tweens. Creating the
 * instance runs Init. On a screen that is not wide, Init moves the static MinPosition row so the
 * cards sit near the bottom edge.
 */
using UnityEngine;
using Prime31.GoKitLite;

public class CombatUIInfo
{
    public const int CardWidth = 80;
    public const int CardHeight = 100;
    public const float CardXPosStep = 80;
    public const int CardNum = 12;
    public static Vector3 MinPosition = new Vector3(-440, -260, 0);
    public static Vector3 MidPosition = new Vector3(0, 70, 0);

    private static CombatUIInfo instance = null;
    public GameObject[] Cards = new GameObject[CardNum];
    public CombatUIInfo()
    {
        Init();
    }
    public static CombatUIInfo Instance()
    {
        if (instance == null)
        {
            instance = new CombatUIInfo();
        }
        return instance;
    }
    public void Init()
    {
        // 非宽屏时修改底部card的高度为屏幕下部
        if (!UIInfo.isWideScreen)
        {
            // Scales half the screen height into a layout 960 units wide and adds 50. For example,
            // a 960x640 screen gives -320 + 50 = -270, and a 1024x768 screen gives -360 + 50 =
            // -310.
            int y = (int)(-960d / UIInfo.ScreenWidth * UIInfo.ScreenHeight / 2d + 50d);
            MinPosition = new Vector3(-440, y, 0);
        }
    }

    public static bool CardReplenishAnimEnd
    {
        get;
        set;
    }

    /// <summary>
    /// 隐藏所有卡片
    /// </summary>
    public void HideCards()
    {
        Debug.Log("HideCards");
        for (int i = 0; i < CardNum; i++)
        {
            if (Cards[i] != null)
            {
                Vector3 tmp = Cards[i].transform.localPosition;
                // Parks each card one card height below the row over 0.5 s, e.g. -260 - 100 =
                // -360; ShowCards tweens it back to the row's y. Empty slots are skipped.
                tmp.y = MinPosition.y - CardHeight;
                GoKitLite.instance.localPositionTo(Cards[i].transform, 0.5f, tmp, 0f, GoKitLiteEasing.Cubic.EaseOut, true);
            }
        }
    }
    /// <summary>
    /// show card
    /// </summary>
    public void ShowCards()
    {
        Debug.Log("ShowCards");
        for (int i = 0; i < CardNum; i++)
        {
            if (Cards[i] != null)
            {
                Vector3 tmp = Cards[i].transform.localPosition;
                tmp.y = MinPosition.y;
                GoKitLite.instance.localPositionTo(Cards[i].transform, 0.5f, tmp, 0f, GoKitLiteEasing.Cubic.EaseOut, true);
            }
        }
    }

    public GameObject CreateCard()
    {
        // Cards come from the prototype pool and are parented under the card node.
        GameObject tmpCard = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Combat_Card);
        NGUITools.SetActive(tmpCard, true);
        tmpCard.transform.parent = UIInfo.Instance().cardNode.transform;
        return tmpCard;
    }
}
