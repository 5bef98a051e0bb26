/*
 * Supplies unit cards to the looping page list. FilterCards collects every unit's id from
 * PlayerController and sorts them with UnitSortComparer. Card objects come from a shared prototype
 * pool, with this pane's click callback attached. A card created without an id is shrunk to
 * near-zero scale and left inactive until InitCard fills it and restores full scale.
 * RecycleCardGameobject also restores full scale before returning a card to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 英雄列表 由于英雄类型只有一种 复用CardLoopPagePane类而不需新建一个类
/// </summary>
class UnitCardLoopPagePane : CardLoopPagePane
{
    public UnitCardLoopPagePane()
    {
 
    }

    protected override void FilterCards()
    {
        // The list is cleared first so that repeated filtering does not add duplicates.
        mCardIds.Clear();
        //查找所有英雄 获取其id 加入卡牌列表
        // 默认按星级和卡牌等级排序
        SortedDictionary<int, UnitModel>.Enumerator enumerator = PlayerController.Instance.UnitEnumerator;
        while(enumerator.MoveNext())
        {
            mCardIds.Add(enumerator.Current.Value.UnitId);
        }

        UnitSortComparer comparer = new UnitSortComparer();
        mCardIds.Sort(comparer);
    }

    protected override GameObject CreateCard(int timeId)
    {
        GameObject obj = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);
        // If the pool has no object, null is returned and nothing is set up.
        if(obj != null)
        {
            UnitModel p = PlayerController.Instance.GetUnitCard(timeId);
            BigCardControl bc = obj.GetComponent<BigCardControl>();
            bc.Init(p);
            NGUITools.SetActive(obj, false);
            UIEventListener.Get(obj).onClick = cardClickCallback;
        }

        return obj;
    }

    protected override GameObject CreateCard()
    {
        GameObject obj = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);
        if (obj != null)
        {
            // A placeholder card stays shrunk and inactive until InitCard gives it a unit.
            obj.transform.localScale = UIInfo.closeToZero;   
            NGUITools.SetActive(obj, false);
            UIEventListener.Get(obj).onClick = cardClickCallback;
        }
        return obj;
    }

    protected override void RecycleCardGameobject(GameObject go)
    {
        // Scale is reset before pooling, so the next user of the object does not receive a shrunk
        // card.
        go.transform.localScale = Vector3.one;
        UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Card_Unit, go);
    }

    protected override void InitCard(GameObject go, int timeId)
    {
        go.transform.localScale = Vector3.one;

        UnitModel p = PlayerController.Instance.GetUnitCard(timeId);
        BigCardControl bc = go.GetComponent<BigCardControl>();
        bc.Init(p);
        UIEventListener.Get(go).onClick = cardClickCallback;
    }
}
