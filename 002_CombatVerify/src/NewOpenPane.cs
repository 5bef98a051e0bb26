/*
 * Shows the section just cleared and lists the features it unlocks, plus any rise in the formation
 * limit. InitUIInfo fills a grid from a template item and clones it for each extra entry, and
 * SetCallback supplies the close handler. Show starts ShowCom, which keeps the background collider
 * off for a while that grows with the entry count. A click on the background afterwards hides the
 * pane and calls the handler. InitUIInfo also starts tutorial guides for a fixed set of sections.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NewOpenPane : UIPane {
    
    const string path = "GUI2.0/Prefabs/CombatUI/NewOpenPane";
    
    UILabel mPassSecLabel;
    
    Transform mNewOpenTf;//表格，基本是参照NewOpenTable，用于放置开启的功能，一个开启功能占据一个item
    Transform mNewOpenBgTf;
    
    UIGrid newOpenGrid;
    GameObject mNewOpenItem;
    BoxCollider mCollider;
    
    /// <summary>
    /// A static field, so each name is localised once, when the class is first used.
    /// </summary>
    public static Dictionary<DBManager.StepOpenItem, string> openItemName = new Dictionary<DBManager.StepOpenItem,string>()
        {
            {DBManager.StepOpenItem.ConfCard,Localization.instance.Get("CombatConf")},
            {DBManager.StepOpenItem.ConfEquip,Localization.instance.Get("ConfigEquip")},
            {DBManager.StepOpenItem.DrawCard,Localization.instance.Get("DrawCard")},
            {DBManager.StepOpenItem.Upgrade,Localization.instance.Get("Upgrade")},
            {DBManager.StepOpenItem.AddFriend,Localization.instance.Get("AddFriend")},
            {DBManager.StepOpenItem.Spread,Localization.instance.Get("Spread")},
            {DBManager.StepOpenItem.Activity,Localization.instance.Get("Activity")},
            {DBManager.StepOpenItem.Arena,Localization.instance.Get("Arena")},
            {DBManager.StepOpenItem.MagicBox,Localization.instance.Get("ExpMagicBox")},
            {DBManager.StepOpenItem.Compose,Localization.instance.Get("CardCompose")}
        };

    /// <summary>
    /// Counts the grid entries added by InitUIInfo. It decides whether to reuse the template, how
    /// long each entry's delay is, and how far the background grows.
    /// </summary>
    int newOpenNum = 0;
    
    /// <summary>
    /// 当界面点击事件的回调
    /// </summary>
    UIEventListener.VoidDelegate screenClickCallback;

    public NewOpenPane()
        : base(path)
    {
        mPassSecLabel = leftTweenTf.FindChild("Tongguan/Name/ChapterName").GetComponent<UILabel>();//显示的通关的章节名
        mNewOpenTf = leftTweenTf.FindChild("NewOpen/Items").transform;
        mNewOpenBgTf = leftTweenTf.FindChild("NewOpen/Bg").transform;
        
        newOpenGrid = mNewOpenTf.GetComponent<UIGrid>();
        mNewOpenItem = mNewOpenTf.FindChild("Item").gameObject;
        mCollider = go_pane.transform.FindChild("Bg").GetComponent<BoxCollider>();
        // A click is forwarded only while a callback is set. SetCallback's wrapper clears it, so a
        // second click does nothing.
        UIEventListener.Get(go_pane.transform.FindChild("Bg").gameObject).onClick = delegate(GameObject go)
        {
            if (screenClickCallback != null)
                screenClickCallback(go);
        };
        
    }

    //初始化界面
    public void InitUIInfo(int sectionId)
    {
        int sectionNo = 0;//关卡编号
        DB_ChapterInfo chapterData = null;
        DB_SectionInfo sectionData =null;
        // The cleared section is the one before sectionId, and all lookups below use it.
        sectionNo = DBManager.Instance().GetPrevSectionId(sectionId);//获取前一个关卡的ID
        if (!DBManager.Instance().FindSectionData(sectionNo, out sectionData))
        {
            Debug.LogError(string.Format("wrong section ID:{0}", sectionNo));
        }
        // The chapter id is the section id divided by 100. For example, section 304 gives chapter
        // 3.
        if (!DBManager.Instance().FindChapterData(sectionNo/100, out chapterData))
        {
            Debug.LogError(string.Format("wrong chapter ID:{0}", sectionNo / 100));
        }
        mPassSecLabel.text = sectionData.section_name;
        float delay = 0.2f;
        //用开启功能表stepOpenTable来做循环，循环每一个功能项(ConfCard那些)
        foreach (KeyValuePair<DBManager.StepOpenItem, int> stepData in DBManager.StepOpenData)
        {
            //secId在开启表里面找到是准的
            //开启功能和关卡的ID相等
            if (stepData.Value == sectionNo)
            {
                // The first entry reuses the template item, and later entries are clones of it.
                if (newOpenNum == 0)//每次开启功能数量自己算，目前和3作比较来让背景top高度变大，用一个TabItem作为模版，后面依次实例化一个新的放进去
                {
                    mNewOpenItem.transform.FindChild("Label").GetComponent<UILabel>().text = openItemName[stepData.Key]+" "+Localization.instance.Get("Open");
                }
                else
                {
                    GameObject newOpenTab = Object.Instantiate(mNewOpenItem) as GameObject;
                    newOpenTab.transform.parent = mNewOpenTf;
                    newOpenTab.transform.localScale = Vector3.one;
                    newOpenTab.transform.FindChild("Label").GetComponent<UILabel>().text = openItemName[stepData.Key] + " " + Localization.instance.Get("Open");

                    // Each clone's PositionControl delay grows by 0.2 s per earlier entry, which
                    // staggers their entrance.
                    newOpenTab.GetComponent<PositionControl>().delay += delay*newOpenNum;
                    NGUITools.SetActive(newOpenTab, false);//隐藏item
                }
                newOpenNum++;
            }
        }

        // Only these sections start a guide.
        switch ((GuideRouter.KeyMap)sectionNo)
        {
            case GuideRouter.KeyMap.Act2_1:
            case GuideRouter.KeyMap.Act2_4:
            case GuideRouter.KeyMap.Act1_1:
            case GuideRouter.KeyMap.Act1_2:
            case GuideRouter.KeyMap.Act1_3:
            case GuideRouter.KeyMap.Act2_7:
            case GuideRouter.KeyMap.Act3_1:
            case GuideRouter.KeyMap.Act3_7:
            case GuideRouter.KeyMap.Act4_11:
                GuideRouter.Instance().Enter((GuideRouter.KeyMap)sectionNo);
                break;
        }
        
        DB_ChapterInfo chapterData2;
        // Compares the formation limit of the new section's chapter with that of the cleared
        // section's chapter.
        if (DBManager.Instance().FindChapterData(sectionId/100, out chapterData2))
        {
            if (chapterData2.user_formation_limit > chapterData.user_formation_limit)
            {
                if (newOpenNum == 0)
                {
                    // This shows the increase. For example, limits of 4 and then 5 show 1.
                    mNewOpenItem.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_OnBoardNum"), chapterData2.user_formation_limit-chapterData.user_formation_limit);
                }
                else
                {
                    GameObject newOpenTab = Object.Instantiate(mNewOpenItem) as GameObject;
                    newOpenTab.transform.parent = mNewOpenTf;
                    newOpenTab.transform.localScale = Vector3.one;
                    newOpenTab.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("_OnBoardNum"), chapterData2.user_formation_limit - chapterData.user_formation_limit);

                    newOpenTab.GetComponent<PositionControl>().delay += delay*newOpenNum;
                    NGUITools.SetActive(newOpenTab, false);
                }
                newOpenNum++;
            }
        }

        newOpenGrid.ForceReposition();
        // The background grows by one cell height for each entry beyond three. For example, five
        // entries add two cells.
        if (newOpenNum > 3)
        {
            Vector3 size = mNewOpenBgTf.localScale;
            size.y += newOpenGrid.cellHeight * (newOpenNum - 3);
            mNewOpenBgTf.localScale = size;
        }
    }

    //设置界面点击的回调
    public void SetCallback(UIEventListener.VoidDelegate returnFunc)
    {
        // The callback clears itself before hiding, so it runs at most once.
        screenClickCallback = delegate(GameObject go)
        {
            screenClickCallback = null;
            HideAndClean();
            returnFunc(go);
        };
    }
    public override void Show()
    {

        mPassSecLabel.transform.parent.localPosition = new Vector3(-330,195,0);
        UICoroutineManager.Instance().StartCoroutine(ShowCom());
        SoundManager.Instance().PlaySound("NewOpen");
    }

    IEnumerator ShowCom()
    {
        mCollider.enabled = false;//出现的时候点击碰撞关闭，等慢慢放完素材才开启
        base.Show();//调用父类show
        // The collider stays off for 0.3 s per entry plus 3.5 s. For example, two entries give 4.1
        // s.
        yield return new WaitForSeconds(newOpenNum * 0.3f + 3.5f);
        mCollider.enabled = true;
    }
}
