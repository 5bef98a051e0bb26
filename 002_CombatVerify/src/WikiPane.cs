/*
 * FAQ tab filled from the JSON resource "GUI2.0/Json/FAQ", whose "FAQ" array holds objects with
 * "question" and "answer" strings. The first Show builds one item per entry. Later calls to Show
 * only reshow the items and lay out the table again.
 */
using UnityEngine;
using LitJson;

class WikiPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/Config/WikiPane";

    Transform mCenterPanelTf;

    public WikiPane()
        : base(path)
    {
        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
    }

    void InitData()
    {
        #region read from Json
        TextAsset unitDescAsset = Resources.Load("GUI2.0/Json/FAQ", typeof(TextAsset)) as TextAsset;
        JsonData dataJson = JsonMapper.ToObject(unitDescAsset.text);
        JsonData drawJson = dataJson["FAQ"];
        int count = drawJson.Count;
        Transform panelTf = centerTweenTf.FindChild("Panel1");
        for (int i = 0; i < count; i++)
        {
            string question = (string)drawJson[i]["question"];
            string answer = (string)drawJson[i]["answer"];

            GameObject newBtn = (GameObject)GameObject.Instantiate(Resources.Load("GUI2.0/Prefabs/CardSystem/Item_Desc2"));
            newBtn.transform.parent = panelTf;

            UILabel label1 = newBtn.transform.FindChild("Label1").GetComponent<UILabel>();
            label1.text = question + "\n" + answer;

            GameObject sprite1 = newBtn.transform.FindChild("Sprite1").gameObject;
            // The background's y scale follows the label's rendered height plus 25 units of
            // padding; e.g. a label 40 units tall at scale 1 gives 65.
            int height = Mathf.RoundToInt(label1.relativeSize.y * label1.gameObject.transform.localScale.y);
            Vector3 scale = sprite1.transform.localScale;
            scale.y = height + 25;
            sprite1.transform.localScale = scale;

            // The collider is added after the background is resized, so it is sized from the
            // resized widgets.
            NGUITools.AddWidgetCollider(newBtn);
        }
        #endregion
    }

    /// <summary>
    /// Keeps the FAQ items from being added twice.
    /// </summary>
    bool entered = false;

    public override void Show()
    {
        if (!entered)
        {
            InitData();
            entered = true;
        }

        PreShow();

        // Table layout and scroll limits are recalculated on every Show, after PreShow.
        mCenterPanelTf.GetComponent<UITable>().ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }
}
