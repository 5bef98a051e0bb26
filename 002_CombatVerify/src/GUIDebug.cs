/*
 * Collects log text in a static, capped list and draws an on-screen debug panel with Unity's
 * immediate-mode GUI. Any code can call FormatLog, Log, LogWarnning or LogError without an
 * instance, and all of them append to the same list. OnGUI lays out one horizontal row of buttons,
 * adds login and battle shortcuts when the static flags allow, and lists the stored lines in a
 * scroll view while the panel is open.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIDebug : MonoBehaviour
{
    /// <summary>
    /// Both flags are read on every OnGUI pass, so setting them from anywhere shows or hides those
    /// controls on the next repaint.
    /// </summary>
    public static bool ShowLoginUtil = false;
    public static bool ShowBatUtil = false;

    private const int MAX_LOG_NUM = 100;
    /// <summary>
    /// The list is static, so every GUIDebug component shares one history, and lines are kept even
    /// while no panel is open.
    /// </summary>
    private static LinkedList<string> mLogList = new LinkedList<string>();

    private bool mShow;
    private string mDetailStr = string.Empty;
    private Vector2 mScrollViewPos = Vector2.zero;

    private Rect mBonusRect = new Rect(150, Screen.height - 75 - 50, Screen.width - 300, 50);
    private Rect mCardBtnRect = new Rect(0, Screen.height - 75, Screen.width, 75);

    public static void FormatLog(string format, params object[] args)
    {
        // The text is formatted before it is stored, so the list holds finished strings. If the
        // placeholders don't match the args, string.Format throws here.
        Log(string.Format(format, args));
    }

    /// <summary>
    /// Every logging helper routes here; mLogList keeps the last MAX_LOG_NUM lines for the panel.
    /// </summary>
    public static void Log(string txt)
    {
        mLogList.AddLast(txt);
        // Once the count passes the cap, the oldest line is dropped. The 101st entry removes the
        // first, which keeps exactly 100.
        if (mLogList.Count > MAX_LOG_NUM)
            mLogList.RemoveFirst();
    }

    public static void LogWarnning(string txt)
    {
        // Warnings and errors are stored with no prefix, so in the panel they look the same as
        // ordinary lines.
        Log(txt);
    }

    public static void LogError(string txt)
    {
        Log(txt);
    }

    void OnGUI()
    {
        GUILayout.BeginHorizontal();

        if (ShowLoginUtil)
        {
            // The toolbar returns the index of the selected button, which is cast back to the
            // server enum. This relies on the enum values matching the order of ServerNames.
            NetDef.ServerIndex = (NetDef.Server)GUILayout.Toolbar((int)NetDef.ServerIndex, NetDef.ServerNames, GUILayout.Height(60), GUILayout.Width(200));
            NetDef.DummyUID = GUILayout.TextField(NetDef.DummyUID, GUILayout.Height(60), GUILayout.Width(100));
        }
        if (GUILayout.Button(mShow ? "Hide" : "Show", GUILayout.Height(60), GUILayout.Width(120)))
        {
            mShow = !mShow;
        }

        if (GUILayout.Button("Clear", GUILayout.Height(60), GUILayout.Width(120)))
        {
            mLogList.Clear();
        }

        if (ShowBatUtil)
        {
            if (GUILayout.Button("LoseBattle", GUILayout.Height(60), GUILayout.Width(120)))
            {
                UnitModel unitModel;
                // Kills every non-null slot of the player grid through its avatar. Then PickCard
                // is called for indices 0 to 4, followed by Handout(true).
                UnitModel[,] list = BattleController.Instance.PlayerUnits;
                int rowCount = list.GetLength(0);
                int colCount = list.GetLength(1);
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++)
                    {
                        unitModel = list[i, j];
                        if (unitModel != null)
                        {
                            unitModel.AvatarCrtl.Kill();
                        }
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    HandCardController.Instance.PickCard(true, i, true);
                }
                HandCardController.Instance.Handout(true);
            }

            if (GUILayout.Button("WinBattle", GUILayout.Height(60), GUILayout.Width(120)))
            {
                UnitModel unitModel;
                // Same sequence as LoseBattle, but over the enemy grid.
                UnitModel[,] list = BattleController.Instance.EnemyUnits;
                int rowCount = list.GetLength(0);
                int colCount = list.GetLength(1);
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++)
                    {
                        unitModel = list[i, j];
                        if (unitModel != null)
                        {
                            unitModel.AvatarCrtl.Kill();
                        }
                    }
                }

                for (int i = 0; i < 5; i++)
                {
                    HandCardController.Instance.PickCard(true, i, true);
                }
                HandCardController.Instance.Handout(true);
            }
        }

        GUILayout.EndHorizontal();

        if (mShow)
        {
            //detail
            mScrollViewPos = GUILayout.BeginScrollView(mScrollViewPos);
            // The scroll offset is kept in a field between frames so the view stays where it was
            // dragged. Lines are drawn oldest first.
            foreach (string txt in mLogList)
            {
                GUILayout.Label(txt);
            }

            GUILayout.EndScrollView();
        }
    }
}
