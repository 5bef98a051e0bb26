/*
 * Shows help text. On the first Show it loads a JSON text asset and takes the array stored under
 * the name of this pane's Type. It builds one Item_Desc block per entry, with a title and one
 * label per content line. The entered flag makes this build run once. Later Shows only reposition
 * the centre table and recompute its scroll limits.
 */
using UnityEngine;
using LitJson;

public class DescPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/CardSystem/DescPane";
    private Transform mCenterPanelTf;
    private Type mType;
    private bool entered = false;
 
    public DescPane(Type type)
        : base(path)
    {
        mType = type;
        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
    }

    public enum Type
    {
        upgrade,
        compose,
        magicbox,
    }

    void InitData()
    {
        var obj = Resources.Load("GUI2.0/Json/text", typeof(TextAsset)) as TextAsset;
        var jd0 = JsonMapper.ToObject(obj.text);    
        //JsonData.Count是JsonData对象包含元素的个数
        var jd_compose = jd0[mType.ToString()];
        int contentCount = jd_compose.Count;

        for (int i = 0; i < contentCount; i++)  // 构建多少个Item_Desc来显示文字
        {
            string title = (string)jd_compose[i]["title"];
            JsonData content = jd_compose[i]["content"];

            GameObject o = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/CardSystem/Item_Desc")) as GameObject;
            o.transform.parent = mCenterPanelTf;
            o.transform.localPosition = Vector3.zero;

            o.transform.FindChild("TitleBar/Title").GetComponent<UILabel>().text = title;
            Transform tb = o.transform.FindChild("Content/Table").transform;
            // og starts as the template Item that already sits in the prefab.
            GameObject og = tb.FindChild("Item").gameObject;

            for (int j = 0; j < content.Count; j++)
            {
                // The first line fills the template. Each later line clones the previous item and
                // overwrites its label. Three lines give the template plus two clones.
                if (j == 0) {
                    og.transform.FindChild("Label1").GetComponent<UILabel>().text = (string)content[j];
                } else {
                    og = Object.Instantiate(og) as GameObject;
                    og.transform.parent = tb;
                    og.transform.localPosition = Vector3.zero;
                    og.transform.FindChild("Label1").GetComponent<UILabel>().text = (string)content[j];
                    NGUITools.SetActive(og, true);
                }
            }
        
            NGUITools.SetActive(o, true);
            // The table is repositioned before the collider is added, so the collider covers the
            // laid-out lines. Sprite1 is then scaled to that size as the block's background.
            tb.GetComponent<UITable>().ForceReposition();
            NGUITools.AddWidgetCollider(o);
            o.transform.FindChild("Content/Sprite1").localScale = o.GetComponent<BoxCollider>().size;
        }
    }

    public override void Show()
    {
        if (!entered) {
            InitData();
            entered = true;
        }
        PreShow();
        // Runs on every Show, so the centre table is laid out and its scroll limits recomputed
        // each time.
        mCenterPanelTf.GetComponent<UITable>().ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }
}
