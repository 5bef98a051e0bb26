/*
 * A single router object, kept across scene loads, that decides which guide script runs and hands
 * out the popup controls those scripts use. Awake parses the guide JSON once. Each Enter or Route
 * builds a fresh guider from one named section of that JSON and records the matching KeyStep in
 * mKeyStep. After each entry through Enter, the guider's phase is stored through
 * UIInfo.SetGuidePhase under that step. The popup getters create each prefab under UIInfo's center
 * on first use and cache it, and ClearResource destroys them. Leave restores colliders, saves step
 * None, then either chains the combat guide into PreAct1_1 or destroys the router.
 */
using UnityEngine;
using LitJson;
public class GuideRouter : MonoBehaviour
{
    /// <summary>
    /// Route maps each value to the KeyStep of the same name; the numbers differ from KeyStep's.
    /// </summary>
    public enum KeyMap
    {
        Act1_1 = 101,
        Act1_2 = 102,
        Act1_3 = 103,
        Act2_1 = 201,
        Act2_4 = 204,
        Act2_7 = 207,
        Act3_1 = 301,
        Act3_7 = 307,
        Act4_11 = 411,

    }
    /// <summary>
    /// The step saved along with the phase. Act_Combat and PreAct1_1 are reached only through
    /// Enter(KeyStep), and None has no case in either switch.
    /// </summary>
    public enum KeyStep
    {
        Act_Combat = -2,
        PreAct1_1 = -1,
        Act1_1 = 0,
        Act1_2 = 1,
        Act1_3 = 2,
        Act2_1 = 3,
        Act2_4 = 4,
        Act2_7 = 5,
        Act3_1 = 6,
        Act3_7 = 7,
        Act4_11 = 8,
        None=9,
    }
    public enum GuideStep
    {
        Start = -1,
        GuideCombat = 0,
        FinishGuideCombat = 1,
    }

    static GuideRouter mInstance = null;

    GuideWaitControl mGuideWaitControl;
    GuideTextControl mGuideTextControl;
    GuideRectControl mGuideRectControl;
    GuideRectControl_Fixed mGuideRectControl_Fixed;
    GuideCircleControl mGuideCirclrControl;

    public GuiderBase guider;
    /// <summary>
    /// Parsed once in Awake; guiders receive sections of it by key, such as "act1_1".
    /// </summary>
    JsonData mJsonData;

    KeyStep mKeyStep;

    public GuideRouter() { }

    public static GuideRouter Instance()
    {
        // Unity's overloaded bool treats a destroyed router as missing, so a new one is created
        // after Destroy.
        if (!mInstance)
        {
            GameObject obj = new GameObject("GuideRouter");

            mInstance = obj.AddComponent<GuideRouter>();

            GameObject.DontDestroyOnLoad(obj);
        }

        return mInstance;
    }
    public static bool isActive
    {
        get
        {
            if (mInstance == null)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Unity destroys the object later in the frame, but mInstance is cleared now, so the next
    /// Instance() call builds a new router.
    /// </summary>
    public void Destroy()
    {
        Destroy(this.gameObject);
        mInstance = null;
    }
    void Awake()
    {
        TextAsset file = Resources.Load("GUI2.0/Json/guide-1", typeof(TextAsset)) as TextAsset;
        mJsonData = LitJson.JsonMapper.ToObject(file.text);
    }
    #region controller resource
    /// <summary>
    /// Added to the router's own GameObject rather than instantiated from a prefab, so
    /// ClearResource leaves it alone and it goes when the router is destroyed.
    /// </summary>
    public GuideWaitControl guideWaitControl
    {
        get
        {
            if (mGuideWaitControl == null)
            {
                mGuideWaitControl = this.gameObject.AddComponent<GuideWaitControl>();
            }
            return mGuideWaitControl;
        }
    }
    /// <summary>
    /// The fields keep pointing at destroyed objects, but Unity's == null reports those as null, so
    /// the getters instantiate new prefabs next time.
    /// </summary>
    public void ClearResource()
    {
        if (mGuideTextControl != null)
        {
            Destroy(mGuideTextControl.gameObject);
        }
        if (mGuideRectControl != null)
        {
            Destroy(mGuideRectControl.gameObject);
        }
        if (mGuideRectControl_Fixed != null)
        {
            Destroy(mGuideRectControl_Fixed.gameObject);
        }
        if (mGuideCirclrControl != null)
        {
            Destroy(mGuideCirclrControl.gameObject);
        }
    }
    public GuideTextControl GetGuideTextControl()
    {
        if (mGuideTextControl == null)
        {
            // Created once, parented under UIInfo's center at its origin, then reused until
            // ClearResource.
            GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Guide/GuideText")) as GameObject;
            go.transform.parent = UIInfo.Instance().center;
            go.transform.localPosition = Vector3.zero;
            mGuideTextControl = go.GetComponent<GuideTextControl>();
        }

        return mGuideTextControl;
    }
    public GuideRectControl GetGuideRectControl()
    {
        if (mGuideRectControl == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Guide/GuideRect")) as GameObject;
            go.transform.parent = UIInfo.Instance().center;
            go.transform.localPosition = Vector3.zero;
            mGuideRectControl = go.GetComponent<GuideRectControl>();
        }
        return mGuideRectControl;
    }
    public GuideRectControl_Fixed GetGuideRectControl_Fixed()
    {
        if (mGuideRectControl_Fixed == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Guide/GuideRect_Fixed")) as GameObject;
            go.transform.parent = UIInfo.Instance().center;
            go.transform.localPosition = Vector3.zero;
            mGuideRectControl_Fixed = go.GetComponent<GuideRectControl_Fixed>();
        }
        return mGuideRectControl_Fixed;
    }
    public GuideCircleControl GetGuideCircleControl()
    {
        if (mGuideCirclrControl == null)
        {
            GameObject go = Instantiate(Resources.Load("GUI2.0/Prefabs/Guide/GuideCircle")) as GameObject;
            go.transform.parent = UIInfo.Instance().center;
            go.transform.localPosition = Vector3.zero;
            mGuideCirclrControl = go.GetComponent<GuideCircleControl>();
        }
        return mGuideCirclrControl;
    }
    #endregion
    /// <summary>
    /// Does nothing without a guider; the step saved is whatever mKeyStep holds at that moment.
    /// </summary>
    public void SaveGuidePhase()
    {
        if (guider != null)
        {
            Debug.Log(mKeyStep.ToString()+" guider.phase:" + guider.phase);
            UIInfo.SetGuidePhase(mKeyStep, guider.phase);
        }
    }

    #region outter help function
    //退出引导
    public void Leave()
    {
        Debug.Log("Leave Guide");
        // Passing true also collects colliders on inactive children, so every collider under
        // center is switched back on.
        Collider[] cs = UIInfo.Instance().center.GetComponentsInChildren<Collider>(true);
        foreach (Collider c in cs)
        {
            c.enabled = true;
        }
        // None is saved with the leaving guider's phase before any new guide starts.
        mKeyStep = KeyStep.None;
        SaveGuidePhase();

        // The combat guide hands over to PreAct1_1, which saves its phase again under that step.
        // Any other guide clears the popups and destroys the router.
        if (guider is Guider_Combat)
        {
            Instance().Enter(KeyStep.PreAct1_1);
        }
        else
        {
            Instance().guider = null;
            ClearResource();
            Instance().Destroy();
        }
        
    }
    //检测是否可以进入下一个引导步骤
    public bool Check(GuideControlBase com)
    {
        // Without a guider, nothing may advance.
        if (guider != null)
        {
            return guider.Check(com);
        }
        else
        {
            return false;
        }
    }
    //发生上面切换时进行检测更新
    public void OnSwitchPane(GameObject go)
    {
        if (guider != null)
        {
            guider.UpdateGuideStep(go);
        }

    }
    public void Enter(KeyMap key)
    {
        // An unknown key only logs an error, so the previous guider and step are saved again.
        Route(key);
        Instance().SaveGuidePhase();
    }
    #endregion

    #region 内部路由处理函数
    /// <summary>
    /// Mirrors Enter(KeyStep) for the KeyMap codes but does not save; Enter(KeyMap) saves after it.
    /// </summary>
    void Route(KeyMap key)
    {
        switch (key)
        {
            case KeyMap.Act1_1:
                guider = new Guider_Act1_1(mJsonData["act1_1"]);
                mKeyStep = KeyStep.Act1_1;
                break;
            case KeyMap.Act1_2:
                guider = new Guider_Act1_2(mJsonData["act1_2"]);
                mKeyStep = KeyStep.Act1_2;
                break;
            case KeyMap.Act1_3:
                guider = new Guider_Act1_3(mJsonData["act1_3"]);
                mKeyStep = KeyStep.Act1_3;
                break;
            case KeyMap.Act2_1:
                guider = new Guider_Act2_1(mJsonData["act2_1"]);
                mKeyStep = KeyStep.Act2_1;
                break;
            case KeyMap.Act2_4:
                guider = new Guider_Act2_4(mJsonData["act2_4"]);
                mKeyStep = KeyStep.Act2_4;
                break;
            case KeyMap.Act2_7:
                guider = new Guider_Act2_7(mJsonData["act2_7"]);
                mKeyStep = KeyStep.Act2_7;
                break;
            case KeyMap.Act3_1:
                guider = new Guider_Act3_1(mJsonData["act3_1"]);
                mKeyStep = KeyStep.Act3_1;
                break;
            case KeyMap.Act3_7:
                guider = new Guider_Act3_7(mJsonData["act3_7"]);
                mKeyStep = KeyStep.Act3_7;
                break;
            case KeyMap.Act4_11:
                guider = new Guider_Act4_11(mJsonData["act4_11"]);
                mKeyStep = KeyStep.Act4_11;
                break;
            default:
                Debug.LogError("error");
                break;
        }
    }
    /// <summary>
    /// Saves twice: once with the new guider's starting phase inside Enter(step), then again after
    /// the phase is overwritten.
    /// </summary>
    public void Enter(KeyStep step,int phase)
    {
        Enter(step);
        if (guider != null)
        {
            guider.phase = phase;
            Instance().SaveGuidePhase();
        }
    }
    //进入某步引导
    public void Enter(KeyStep step)
    {
        Debug.Log("enter guide:"+step.ToString());
        // Any step without a case, None included, logs an error and keeps the current guider and
        // mKeyStep.
        switch (step)
        {
            case KeyStep.Act_Combat:
                mKeyStep = KeyStep.Act_Combat;
                this.guider = new Guider_Combat(mJsonData["combat"]);
                break;
            case KeyStep.PreAct1_1:
                mKeyStep = KeyStep.PreAct1_1;
                guider=new Guider_PreAct1_1(mJsonData["preAct1_1"]);
                break;
            case KeyStep.Act1_1:
                mKeyStep = KeyStep.Act1_1;
                guider = new Guider_Act1_1(mJsonData["act1_1"]);
                break;
            case KeyStep.Act1_2:
                mKeyStep = KeyStep.Act1_2;
                guider = new Guider_Act1_2(mJsonData["act1_2"]);
                break;
            case KeyStep.Act1_3:
                mKeyStep = KeyStep.Act1_3;
                guider = new Guider_Act1_3(mJsonData["act1_3"]);
                break;
            case KeyStep.Act2_1:
                mKeyStep = KeyStep.Act2_1;
                guider = new Guider_Act2_1(mJsonData["act2_1"]);
                break;
            case KeyStep.Act2_4:
                mKeyStep = KeyStep.Act2_4;
                guider = new Guider_Act2_4(mJsonData["act2_4"]);
                break;
            case KeyStep.Act2_7:
                mKeyStep = KeyStep.Act2_7;
                guider = new Guider_Act2_7(mJsonData["act2_7"]);
                break;
            case KeyStep.Act3_1:
                mKeyStep = KeyStep.Act3_1;
                guider = new Guider_Act3_1(mJsonData["act3_1"]);
                break;
            case KeyStep.Act3_7:
                mKeyStep = KeyStep.Act3_7;
                guider = new Guider_Act3_7(mJsonData["act3_7"]);
                break;
            case KeyStep.Act4_11:
                mKeyStep = KeyStep.Act4_11;
                guider = new Guider_Act4_11(mJsonData["act4_11"]);
                break;
            default:
                Debug.LogError("error");
                break;
        }

        Instance().SaveGuidePhase();
    }
    #endregion
}
