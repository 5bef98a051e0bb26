/*
 * Holds shared 2D UI state and builds the combat UI hierarchy once. The first Instance() call
 * measures the screen, finds UI Root (2D) and its camera, sizes the camera, starts GoKitLite and
 * CombatUIInfo, and adds the CombatUI, Temp, Atlas and Dynamic nodes under Panel/Center. Other
 * code then reads those nodes, limits and counters from the singleton. The class also creates and
 * tears down an optional 3D UI root on demand, keeps a read-once new-feature flag, and stores a
 * tutorial step in PlayerPrefs.
 */
using System;
using UnityEngine;
using Prime31.GoKitLite;

public class UIInfo
{
	#region const
	public static Vector3 closeToZero = new Vector3(0.001f, 0.001f, 1.0f);
	/// <summary>
	/// Read once when the type initializes, so later resolution or orientation changes are not
	/// reflected here.
	/// </summary>
	public static readonly int ScreenWidth = Screen.width;
	public static readonly int ScreenHeight = Screen.height;
	public static readonly int ViewWidth = 960;
	public static readonly int ViewHeight = 640;
	/// <summary>
	/// Design width in UI units: 960 on screens no wider than 3:2, otherwise the 640-unit height
	/// scaled to the screen aspect.
	/// </summary>
	public readonly int RelativeWidth;
	
	public const int MinRequestPeriod = 2;
	
	public static string LabelColorRed = "[FF1616]";
	public static string LabelColorGreen = "[06EF00]";
	public static string LabelColorWhite = "[FFFFFF]";
	public static string LabelColorYellow = "[FECB33]";
 #endregion
	
	private static UIInfo instance;
	public readonly Transform center;
	public readonly GameObject uiroot;
	public readonly GameObject combatUINode;
	public readonly GameObject hpGaugeNode;
	public readonly GameObject cardNode; 
	public readonly GameObject generalCardNode; 
	public readonly GameObject tempNode;
	public readonly GameObject atlasNode;
	public readonly Transform dynamicTf;
	public int upgradeLimit;
	public int combatSetNumLimit;
	public int lastSectionId;
	private Transform mD3UIPanelTf;

	public int newPropNum = 0;

    public int preUserLev = 1;
	
	

	public static bool isWideScreen = false;
	
	/// <summary>
	/// Needs the scene to contain UI Root (2D), with a camera as child 0 and a Panel/Center path
	/// under it. If any of these is missing, Find or FindChild returns null and construction
	/// throws.
	/// </summary>
	private UIInfo()
	{
		// Wide means an aspect ratio above 1.51. For 1136x640 the ratio is 1.775, so RelativeWidth
		// = 640 * 1136 / 640 = 1136. Integer division truncates, so 1280x720 gives 1137.
		if ((float)ScreenWidth / ScreenHeight - 1.5f > 0.01) {
			isWideScreen = true;
		}
		
		if (isWideScreen) {
			RelativeWidth = ViewHeight * ScreenWidth / ScreenHeight;
		} else {
			RelativeWidth = ViewWidth;
		}
		
		uiroot = GameObject.Find("UI Root (2D)");
		Camera D2UICameraTmp = uiroot.transform.GetChild(0).GetComponent<Camera>();
		UICamera.current = D2UICameraTmp.GetComponent<UICamera>();
		D2UICamera = D2UICameraTmp;

		// Keeps a 960-unit width on narrower screens: 960x640 gives a size of 320 and 1024x768
		// gives 360, and the int cast drops any fraction.
		if (!isWideScreen) {
			D2UICameraTmp.orthographicSize = (int)(480.0 * ScreenHeight / ScreenWidth);
		}
		GoKitLite.init();
		
		CombatUIInfo.Instance();
		
		Transform panelTf = uiroot.transform.FindChild("Panel");
		center = panelTf.FindChild("Center");
		combatUINode = NGUITools.AddChild(center.gameObject);
		combatUINode.name = "CombatUI";
		
		// The hp gauge panel sits at z 50 under CombatUI. The player and general card nodes each
		// get their own UIPanel under a shared parent.
		hpGaugeNode = NGUITools.AddChild(combatUINode);
		hpGaugeNode.name = "combat.hp_gauge_node";
		hpGaugeNode.transform.localPosition = new Vector3(0.0f, 0.0f, 50.0f);
		hpGaugeNode.AddComponent<UIPanel>();
		
		GameObject cardParentNode = NGUITools.AddChild(combatUINode);
		cardParentNode.name = "combat.card_node";
		
		cardNode = NGUITools.AddChild(cardParentNode);
		cardNode.name = "player_card_node";
		cardNode.AddComponent<UIPanel>();

		generalCardNode = NGUITools.AddChild(cardParentNode);
		generalCardNode.name = "general_card_node";
		generalCardNode.AddComponent<UIPanel>().depthPass = true;
		
		tempNode = NGUITools.AddChild(center.gameObject);
		tempNode.name = "Temp";
		
		atlasNode = NGUITools.AddChild(center.gameObject);
		atlasNode.name = "Atlas";
		
		dynamicTf = NGUITools.AddChild(center.gameObject).transform;
		dynamicTf.name = "Dynamic";
	}
	
	/// <summary>
	/// Eleven grades, indexed 0 ("E") to 10 ("AAA").
	/// </summary>
	public string[] rankStrings = new string[]{"E", "E+", "D", "D+", "C", "C+", "B", "B+", "A", "A+", "AAA"};
	
	/// <summary>
	/// Only combatSetNumLimit is refreshed here, from the chapter record's user_formation_limit.
	/// upgradeLimit and lastSectionId are not touched.
	/// </summary>
	public void SetLimits(int chapterId)
	{
		DB_ChapterInfo record;
		DBManager.Instance().FindChapterData(chapterId, out record);
		combatSetNumLimit = record.user_formation_limit;
	}
	
	public static UIInfo Instance()
	{
		if(instance == null) {
			instance = new UIInfo();
		}
		
		return instance;
	}
	
	public Camera D2UICamera
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Null until D3UIPanelTf has created the 3D root. After that it is the Camera on the panel's
	/// grandparent.
	/// </summary>
	public Camera D3UICamerea
	{
		get {
			if (mD3UIPanelTf == null) {
				return null;
			}
			
			// 3DUICamera, 2DUICanvas, 2DContentCanvas, is2DPanel
			return mD3UIPanelTf.parent.parent.GetComponent<Camera>();
		}
	}
	
	public Transform D3UIPanelTf
	{
		get { 
			// The first read instantiates the UI Root (3D) prefab, renames it UI.3D, and caches
			// the transform three levels down, taking child 0 at each level.
			if (mD3UIPanelTf == null) {
				// [UI Root(3D)], 3DUICanvas, 3DContentCanvas, is3DPanel
				GameObject ret = UnityEngine.Object.Instantiate(Resources.Load("GUI2.0/Prefabs/UI Root (3D)")) as GameObject;
				ret.name = "UI.3D";
				mD3UIPanelTf = ret.transform.GetChild(0).GetChild(0).GetChild(0);
			}
			return mD3UIPanelTf;
		}
		set {
			// Only null is accepted. It destroys the instantiated root, which is the panel's
			// great-grandparent, and clears the cache so the next read builds a fresh one. Any
			// other value logs an error and changes nothing.
			if (value == null) {
				if (mD3UIPanelTf != null) {
					GameObject.Destroy(mD3UIPanelTf.parent.parent.parent.gameObject);
				}
				mD3UIPanelTf = null;  // destroy的残影，不保险
			} else {
				Debug.LogError("illegal");
			}
		}
	}
	
	public void OnExit()
	{
        //PRO新增本地数据存储的触发时机
        CardsInfo.SaveHavedCard();
        CardsInfo.SaveLockedCard();
	}
    #region 检测新功能模块

    private bool mOpenNewFeature = false;
    /// <summary>
    /// Read-once: returns true at most once after CheckOpenNewFeature has set the flag, clearing it
    /// as it is read.
    /// </summary>
    public bool openNewFeature
    {
        get
        {
            if (mOpenNewFeature)
            {
                mOpenNewFeature = false;
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// True only for the nine listed section transitions; for example, 103 to 201 is true and 102
    /// to 104 is false. Every call overwrites the pending flag, so a non-matching call clears a
    /// true that has not been read yet.
    /// </summary>
    public bool CheckOpenNewFeature(int preLastSectionId, int newLastSectionId)
    {
        bool ret = false;
        if (preLastSectionId == 101 && newLastSectionId == 102)
            ret = true;
        else if (preLastSectionId == 102 && newLastSectionId == 103)
            ret = true;
        else if (preLastSectionId == 103 && newLastSectionId == 201)
            ret = true;
        else if (preLastSectionId == 201 && newLastSectionId == 202)
            ret = true;
        else if (preLastSectionId == 204 && newLastSectionId == 205)
            ret = true;
        else if (preLastSectionId == 207 && newLastSectionId == 301)
            ret = true;
		else if (preLastSectionId == 301 && newLastSectionId == 302)
			ret = true;
        else if (preLastSectionId == 307 && newLastSectionId == 401)
            ret = true;
        else if (preLastSectionId == 411 && newLastSectionId == 501)
            ret = true;

        mOpenNewFeature = ret;
        return ret;
    }

	// 因为在new battle了之后,之前用player pref做的临时数据会消失
	// 	如果需要特别讲述一些东西,需要通过点击,后暂时记录到PlayerPref中。如果出现第一次进入BattleScene的时候,就表示进行到了对应的教学次数
	public static void SetGuidePhase(GuideRouter.KeyStep keyStep, int phase)
	{
		// Stores the step by its enum name. GetGuidePhase can map back only the nine names in its
		// switch.
		PlayerPrefs.SetString("KeyStep", keyStep.ToString());
		PlayerPrefs.SetInt("phase", phase);
	}

	/// <summary>
	/// Any other stored name yields KeyStep.None and false, but phase is still read and returned (0
	/// if it was never set). After SetGuidePhase(Act2_4, 3), this returns true with Act2_4 and 3.
	/// </summary>
	public bool GetGuidePhase(out GuideRouter.KeyStep keyStep, out int phase)
	{
		bool ret = true;
		string keyStepStr = PlayerPrefs.GetString("KeyStep");
		switch(keyStepStr)
		{
			case "Act1_1":
				keyStep = GuideRouter.KeyStep.Act1_1;
				break;
			case "Act1_2":
				keyStep = GuideRouter.KeyStep.Act1_2;
				break;
			case "Act1_3":
				keyStep = GuideRouter.KeyStep.Act1_3;
				break;
			
			case "Act2_1":
				keyStep = GuideRouter.KeyStep.Act2_1;
				break;
			case "Act2_4":
				keyStep = GuideRouter.KeyStep.Act2_4;
				break;
			case "Act2_7":
				keyStep = GuideRouter.KeyStep.Act2_7;
				break;

			case "Act3_1":
				keyStep = GuideRouter.KeyStep.Act3_1;
				break;
			case "Act3_7":
				keyStep = GuideRouter.KeyStep.Act3_7;
				break;
			case "Act4_11":
				keyStep = GuideRouter.KeyStep.Act4_11;
				break;

			default:
				keyStep = GuideRouter.KeyStep.None;
				ret = false;
				break;

		}

		phase = PlayerPrefs.GetInt("phase");
		
		
		return ret;
	}
    #endregion
}
