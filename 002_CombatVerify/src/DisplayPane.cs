/*
 * Shows drawn cards on an ellipse layout. SetSource turns the draw result entries into DropItem
 * objects. Show fills the layout with pooled card objects and plays its intro, and Hide or
 * HideAndClean hand those objects back to the pool. The layout object is created once in the
 * constructor under the shared 3D UI panel and stays inactive until Show. dropItemList is shared
 * state: the initial cards and the layout's content callback both read it by index, so SetSource
 * must run before Show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

internal class DisplayPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/ShoppingSystem/DisplayPane";

    private UIEllipseLayout mEllipseLayout;
    /// <summary>
    /// Holds only the entries whose id parsed, so it can be shorter than the array given to
    /// SetSource.
    /// </summary>
    private List<DropItem> dropItemList = new List<DropItem>();

    public DisplayPane()
        : base(path)
    {
        var go = Resources.Load("GUI2.0/Prefabs/ShoppingSystem/EllipseLayout") as GameObject;
        go = UnityEngine.Object.Instantiate(go) as GameObject;
        go.transform.parent = UIInfo.Instance().D3UIPanelTf;
        go.transform.localPosition = new Vector3(0f,0f,300);
        go.transform.localScale = Vector3.one;
        NGUITools.SetActive(go,false);

        mEllipseLayout = go.GetComponent<UIEllipseLayout>();

        // The layout calls this to refill a card object with the item at a content index; an index
        // past the end of dropItemList only logs.
        mEllipseLayout.updateContentAction = delegate(GameObject _go, int _index)
        {
            if (dropItemList.Count >= _index + 1)
            {
                _go.GetComponent<BigCardControl>().Init(dropItemList[_index]);
            }
            else
            {
                Debug.LogError("error");
            }
        };
    }

    public void SetSource(Mall_DrawCard.nest_data[] data)
    {
        dropItemList.Clear();
        for (int i = 0; i < data.Length; i++)
        {
            int baseId;
            int timeId;
            // ParseIDStr splits the id string into a base id and a time id. Only the base id and
            // the entry's level go into the DropItem.
            if (!PlayerController.ParseIDStr(data[i].id, out baseId, out timeId))
            {
                Debug.LogError("error");
            }
            else
            {
                dropItemList.Add(new DropItem(DropItem.GetCardDropType(baseId), baseId, data[i].level));
            }
        }
    }

    public override void Show()
    {
        // childNum is the full item count, but at most seven card objects are created here; with
        // 10 items, childNum is 10 and only indices 0 to 6 get objects.
        mEllipseLayout.childNum = dropItemList.Count;
        int needNum;
        if (dropItemList.Count > 7)
        {
            needNum = 7;
        }
        else
        {
            needNum = dropItemList.Count;
        }

        for (int i = 0; i < needNum; i++)
        {
            var go = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Item_EllipseLayout);
            go.transform.parent = mEllipseLayout.transform;
            go.transform.localScale = Vector3.one;
            go.GetComponent<UIPanel>().alpha = 0f;
            var con = go.GetComponent<UIEllipseLayoutDragContents>();
            con.relativePositionIndex = i;
            go.GetComponent<BigCardControl>().Init(dropItemList[i]);
        }
        NGUITools.SetActive(mEllipseLayout.gameObject, true);
        // Init runs after the cards are parented and the layout is active, so it sees every card
        // created above.
        mEllipseLayout.Init();
        mEllipseLayout.GetComponent<PositionControl>().Play(true);
        base.Show();
    }

    public override void Hide()
    {
        // Walks the children from the last index down, so the indices still to visit stay valid if
        // returning an object removes it from this parent.
        for (int i = mEllipseLayout.transform.childCount; i > 0; i--)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_EllipseLayout, mEllipseLayout.transform.GetChild(i - 1).gameObject);
        }
        NGUITools.SetActive(mEllipseLayout.gameObject,false);
        base.Hide();
    }

    public override void HideAndClean()
    {
        for (int i = mEllipseLayout.transform.childCount; i > 0; i--)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Item_EllipseLayout, mEllipseLayout.transform.GetChild(i-1).gameObject);
        }
        // Unlike Hide, this destroys the layout object itself, so the object created in the
        // constructor is gone after this call.
        UnityEngine.Object.Destroy(mEllipseLayout.gameObject);
        base.HideAndClean();
    }

}
