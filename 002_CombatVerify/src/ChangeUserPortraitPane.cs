/*
 * Lists the player's owned unit cards as selectable portraits, with the current portrait shown on
 * the left. The cards are pooled prototypes. InitCards returns any earlier children to the pool,
 * takes one object per unit card, and parents the current portrait before the others. Show then
 * repositions the grid and recalculates the scroll limits. The owner sets IconID and
 * CardClickCallBack before calling Show.
 */
using UnityEngine;
using System.Collections.Generic;

class ChangeUserPortraitPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/Config/ChangeUserPortraitPane";

    private Transform mCenterPanelTf;

    public ChangeUserPortraitPane()
        : base(path)
    {
        mCenterPanelTf = centerTweenTf.FindChild("Panel1");
    }

    public UIEventListener.VoidDelegate CardClickCallBack
    {
        get;
        set;
    }

    public int IconID
    {
        get;
        set;
    }

    public override void Show()
    {
        UIAtlasManager.Instance().SetIconSprite(leftTweenTf.FindChild("Panel1/Item1/IconSprite").GetComponent<UISprite>(), IconID);
        InitCards();
        PreShow();
        mCenterPanelTf.GetComponent<UIGrid>().ForceReposition();
        mCenterPanelTf.GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    void InitCards()
    {
        // Walks from the last child to the first, so the indices still to be visited stay valid
        // even if returning a child detaches it.
        for (int i = mCenterPanelTf.transform.childCount; i > 0; i--)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.HavedPortrait, mCenterPanelTf.GetChild(i - 1).gameObject);
        }
        GameObject noUseGameObject = null;
        List<GameObject> noUseGameObjects = new List<GameObject>();
        //HeadIcon
        foreach (int id in CardsInfo.HavedCard)
        {
            // Only UNIT cards become portraits; every other card type is skipped.
            CardType cardtype = IDUtil.GetCardType(id);
            if (cardtype == CardType.UNIT)
            {
                GameObject tempGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.HavedPortrait);
                CardIcon cardIconCom = tempGo.GetComponent<CardIcon>();
                // The card that matches the current icon is marked used and gets a click handler
                // that does nothing, so choosing it again has no effect.
                if (this.IconID == id)
                {
                    cardIconCom.Used = true;
                    noUseGameObject = tempGo;
                    UIEventListener.Get(tempGo).onClick = UIEventListenerExtension.NullVoidDelegate;
                }
                else
                {
                    cardIconCom.Used = false;
                    noUseGameObjects.Add(tempGo);
                    UIEventListener.Get(tempGo).onClick = CardClickCallBack;
                }
                cardIconCom.BaseId = id;
                cardIconCom.Level = 0;
            }
        }
        // The current portrait is attached as a child before any of the other cards.
        if (noUseGameObject != null)
        {
            noUseGameObject.transform.parent = mCenterPanelTf;
        }
        foreach (GameObject obj in noUseGameObjects)
        {
            obj.transform.parent = mCenterPanelTf;
        }
    }

    public override void Destroy()
    {
        // Returns the portraits to the pool in the same reverse order as InitCards, before
        // base.Destroy runs.
        Transform centerTf = centerTweenTf.FindChild("Panel1");
        for (int i = centerTf.transform.childCount; i > 0; i--)
        {
            UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.HavedPortrait, centerTf.GetChild(i - 1).gameObject);
        }
        base.Destroy();
    }
}
