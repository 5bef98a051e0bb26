/*
 * Pane that shows a card's skills as a table of name and description entries. Init clears old
 * entries, gets the unit's data view for the base id and level, and adds the default skill, the
 * morale skill and then each passive skill. Each name is prefixed with a localized label. Show
 * repositions the table after PreShow and recalculates the panel's restrict range, and
 * HideAndClean removes the entries before the base cleanup.
 */
using UnityEngine;
/// <summary>
/// 新卡牌界面
/// </summary>
class NewCardPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/NewCardPane";
    Transform panelTf;                  //界面节点
    Transform skillTableTf;             //技能表
    public NewCardPane()
        : base(path)
    {
        panelTf = centerTweenTf.FindChild("Panel1");
        skillTableTf = centerTweenTf.FindChild("Panel1/Table");
    }
    //根据卡牌信息初始化
    public void Init(int BaseId, int level)
    {
        // Clears first, so calling Init again replaces the list instead of appending to it.
        CleanSkillItem();
        UnitModel.UnitDataView unitView = UnitModel.getUnitDataView(BaseId, level);

        //默认技能
        if (unitView.defSkill != null)
        {
            // The default skill is listed only when its type is one of these four; other types add
            // nothing.
            switch (unitView.defSkill.type)
            {
                case (int)Skill.TYPE.ATK:
                    AddSkillItem(Localization.instance.Get("m_Default") + unitView.defSkill.name, unitView.defSkill.desc);
                    break;
                case (int)Skill.TYPE.DEF:
                    AddSkillItem(Localization.instance.Get("m_Default") + unitView.defSkill.name, unitView.defSkill.desc);
                    break;
                case (int)Skill.TYPE.DEBUFF:
                    AddSkillItem(Localization.instance.Get("m_Default") + unitView.defSkill.name, unitView.defSkill.desc);
                    break;
                case (int)Skill.TYPE.BUFF:
                    AddSkillItem(Localization.instance.Get("m_Default") + unitView.defSkill.name, unitView.defSkill.desc);
                    break;
            }
        }
        //气势技能
        if (unitView.actSkill != null)
        {
            AddSkillItem(Localization.instance.Get("m_Morale") + unitView.actSkill.name, unitView.actSkill.desc);
        }
        //被动技能
        if (unitView.pasSkill.Count != 0)
        {
            foreach (var skill in unitView.pasSkill)
            {
                AddSkillItem(Localization.instance.Get("m_Passive") + skill.name, skill.desc);
            }
        }
    }
    //技能物体
    void AddSkillItem(string name, string description)
    {
        // The entry prefab is loaded from Resources on every call, and the new entry takes the
        // table's layer.
        GameObject skillItem = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/ShoppingSystem/Item_SKillDesc")) as GameObject;
        skillItem.transform.parent = skillTableTf;
        skillItem.transform.localScale = Vector3.one;
        skillItem.layer = skillTableTf.gameObject.layer;
        UIUtil.SetLabel(skillItem.transform.FindChild("NameLabel"), name);
        UIUtil.SetLabel(skillItem.transform.FindChild("DescLabel"), description);
        NGUIToolsExt.AddWidgetCollider(skillItem);
    }
    //清理技能物体
    void CleanSkillItem()
    {
        for (int i = skillTableTf.childCount; i > 0; i--)
        {
            // Detaching first takes the child out of the table right away, since Destroy only
            // completes later.
            GameObject go = skillTableTf.GetChild(i - 1).gameObject;
            go.transform.parent = null;
            Object.Destroy(go);
        }
    }
    public override void Show()
    {
        PreShow();
        // The table is repositioned before the restrict range is recalculated, so the range
        // reflects the entries Init added.
        skillTableTf.GetComponent<UITable>().ForceReposition();//技能
        panelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }
    public override void HideAndClean()
    {
        CleanSkillItem();
        base.HideAndClean();
    }
}
