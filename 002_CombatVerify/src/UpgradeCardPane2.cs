/*
 * Runs a card upgrade screen: the player picks material cards from groups in a table, and the pane
 * totals their experience, gold cost and promotion and enchant gains. It previews the resulting
 * level, stats and level cap on the big card, the sliders and the labels, then sends an upgrade
 * request. Init must run before Show. It sets the base id, which picks the card type and swaps in
 * a matching big-card object, then the time id, then reads the card's current values. Show builds
 * the groups, whose updateAction calls UpdateUIValues on every selection change. The reply arrives
 * in Ret_UserCardUpgrade, which plays the upgrade animation; AfterUpgrade then refreshes the card
 * and prunes groups left empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UpgradeCardPane2 : UIPane
{
    /// <summary>
    /// Prefab path handed to the UIPane base constructor, which builds go_pane and the tween
    /// transforms used below.
    /// </summary>
    const string path = "GUI2.0/Prefabs/CardSystem/UpgradeCardPane2";

    //data
    private int mInitHp;
    private int mInitPower;
    private int mInitMagic;
    private int mExp;
    private int mLevel;
    private int mStarLevel;
    private int mPromtionLv;
    private int mEnchantLv;
    /// <summary>
    /// Experience already earned inside the current level, measured from that level's threshold.
    /// </summary>
    private int mCurLevExp;
    /// <summary>
    /// Experience span between the current level's threshold and the next one; the divisor for both
    /// slider ratios.
    /// </summary>
    private int mCurLevExpSlot;

    /// <summary>
    /// Identifies the specific owned card; used to look it up in PlayerController by type.
    /// </summary>
    private int mUpgradedCardTimeId;
    private CardType mCardType;
    /// <summary>
    /// Set through upgradeCardBaseId, whose setter also derives mCardType from it.
    /// </summary>
    private int mUpgradedCardBaseId;


    //view
    private Transform mUpgradeMatTableTf;
    private UnityEngine.Object mGroupPrefab;
    private Transform expSlider;
    private Transform expHintSlider;
    private GameObject mCardGo;
    private BigCardControl mCardCom;

    private Transform mBottomRightTweenTf2;

    private UILabel mExpRateLabel;

    /// <summary>
    /// Totals summed over every material group, recomputed from scratch by both UpdateUIValues and
    /// Upgrade.
    /// </summary>
    private int mAddedExp;
    private float mCostGold;
    private int mAddedPropLevel;
	private int mAddedEnchantLv;

    //calcu for ui
    private int mAddedLev;
    /// <summary>
    /// Difference between the level cap after the selected promotions and the current cap; stays 0
    /// when no promotion is added.
    /// </summary>
    private int mAddedMaxLev;
    private int mChoosedCardNum;


    private UILabel maxLevLabel;
    /// <summary>
    /// Backing value of maxLevel; writing maxLevel also refreshes maxLevLabel.
    /// </summary>
    private int mMaxLevel;
    private TextSwitchControl maxLvSwitchCom;

    public UpgradeCardPane2() :base(path)
    {
        // Registers the reply handler before any request can be sent from the button wired below.
        InitEvent();

        mUpgradeMatTableTf = centerTweenTf.FindChild("Panel1/Table");
        mGroupPrefab = Resources.Load("GUI2.0/Prefabs/CardSystem/UpgradeCardGroup");

        expSlider = leftTweenTf.FindChild("ExpSlider");
        expHintSlider = leftTweenTf.FindChild("ExpHintSlider");

        maxLevLabel = leftTweenTf.FindChild("MaxLevel").GetComponent<UILabel>();
        maxLvSwitchCom = maxLevLabel.transform.GetComponent<TextSwitchControl>();

        mExpRateLabel = leftTweenTf.FindChild("ExpRate").GetComponent<UILabel>();

        mBottomRightTweenTf2 = go_pane.transform.FindChild("BottomRight2/TweenTransform");
        // The upgrade button lives in the bottom-right panel that UpdateUI slides in only while
        // cards are selected.
        UIEventListener.Get(mBottomRightTweenTf2.FindChild("Button1").gameObject).onClick = Upgrade;
    }

    private void InitEvent()
    {
        UIEventManager.Instance().Ret_UserCardUpgrade = Ret_UserCardUpgrade;
    }
    
    /// <summary>
    /// Error code is user data 0. Loading is hidden on both paths. On success every selected icon
    /// is returned to the CardIcon pool, each group's list being walked from its end, before the
    /// animation starts.
    /// </summary>
    public void Ret_UserCardUpgrade(CSEvent evt)
    {
        int errCode = evt.GetUserData<int>(0);
        Loading.Instance().Hide();
        if (errCode == 0)
        {
            for (int index = 0; index < mUpgradeMatTableTf.childCount; index ++ )
            {
                UpgradeCardGroup group = mUpgradeMatTableTf.GetChild(index).GetComponent<UpgradeCardGroup>();
                for (int tindex = group.selectedCards.Count; tindex > 0; tindex --)
                {
                    UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.CardIcon, group.selectedCards[tindex-1]);
                }
            }

            // User data 1 carries the server result, whose magic hp and power bonuses are added to
            // the shown gains.
            UICoroutineManager.Instance().StartCoroutine(UpgradeCardAni(evt.GetUserData<Ret_CardUpgrade>(1)));
        }
        else
        {
            ErrorCode.Instance().ShowErrorDialog(errCode);
        }
    }

    /// <summary>
    /// Order matters: UpdateUIValues(true) runs while mExp still holds the pre-upgrade value and
    /// the groups still report their totals, so the slider animation starts from the old level.
    /// InitCard comes later and re-reads the updated card; running it first would add the material
    /// experience on top of experience already counted.
    /// </summary>
    private void AfterUpgrade()
    {
        UpdateUIValues(true);

        for(int index = 0; index < mUpgradeMatTableTf.childCount; index ++)
        {
            UpgradeCardGroup group = mUpgradeMatTableTf.GetChild(index).GetComponent<UpgradeCardGroup>();
            group.ClearSelection();
        }

        //update attrs
        InitCard();

        UpdateUpgradeMat();

    }

    /// <summary>
    /// Re-reads level, star, promotion and experience from the player's stored card of the current
    /// type. Only units read an enchant level, and treasures fill mInitMagic rather than hp and
    /// power. An unknown type logs an error and keeps the previous values.
    /// </summary>
    private void InitCard()
    {
        // Finds the object the base-id setter created and named "Card"; the replaced one was moved
        // off this parent, so it cannot be found here.
        BigCardControl bigCard = leftTweenTf.FindChild("Card").GetComponent<BigCardControl>();
        switch (mCardType)
        {
            case CardType.UNIT:
                UnitModel unitmodel = PlayerController.Instance.GetUnitCard(upgradedCardTimeId);
                bigCard.Init(unitmodel);

                mExp = unitmodel.CurExp;
                mStarLevel = unitmodel.StarLevel;
                mLevel = unitmodel.Level;
                mEnchantLv = unitmodel.EnchantLevel;
                mPromtionLv = unitmodel.PromotionLev;
                // Goes through the maxLevel setter so the cap label text updates too.
                maxLevel = UsrCardBase.GetMaxLevel(mStarLevel, mPromtionLv);

                mInitHp = unitmodel.Hp;
                mInitPower = unitmodel.Power;
                break;
            case CardType.EQUIP:
                EquipCard eqCard = PlayerController.Instance.GetEquipCard(upgradedCardTimeId);
                bigCard.Init(eqCard);

                mExp = eqCard.CurExp;
                mStarLevel = eqCard.StarLevel;
                mLevel = eqCard.Level;
                mPromtionLv = eqCard.PromotionLev;
                maxLevel = UsrCardBase.GetMaxLevel(mStarLevel, mPromtionLv);

                mInitHp = eqCard.Hp;
                mInitPower = eqCard.Power;
                break;
            case CardType.TREASURE:
                TreasureCard treCard = PlayerController.Instance.GetTreasureCard(upgradedCardTimeId);
                bigCard.Init(treCard);

                mExp = treCard.CurExp;
                mStarLevel = treCard.StarLevel;
                mLevel = treCard.Level;
                mPromtionLv = treCard.PromotionLev;
                maxLevel = UsrCardBase.GetMaxLevel(mStarLevel, mPromtionLv);

                mInitMagic = treCard.Power;
                break;
            default:
                Debug.LogError("error");
                break;
        }


        // Example: if the level-5 threshold is 1000 and the level-6 threshold is 1500, a card with
        // 1200 exp gets mCurLevExp 200 and mCurLevExpSlot 500.
        mCurLevExp = mExp - UsrCardBase.getExpByLevel(mStarLevel, mLevel);
        mCurLevExpSlot = UsrCardBase.getExpByLevel(mStarLevel, mLevel + 1) - UsrCardBase.getExpByLevel(mStarLevel, mLevel);
    }

    /// <summary>
    /// The base id must be set first. Its setter sets mCardType and builds the big card, and
    /// InitCard switches on that type and fills that card.
    /// </summary>
    public void Init(int timeId, int baseId)
    {
        upgradeCardBaseId = baseId;
        upgradedCardTimeId = timeId;

        InitCard();
    }

    public int upgradedCardTimeId
    {
        get { return mUpgradedCardTimeId; }
        private set
        {
            mUpgradedCardTimeId = value;
        }
    }

    public int upgradeCardBaseId
    {
        get { return mUpgradedCardBaseId; }
        // Besides storing the id, replaces the big card with a pooled prototype that matches the
        // card type.
        private set
        {
            mUpgradedCardBaseId = value;
            mCardType = IDUtil.GetCardType(mUpgradedCardBaseId);

            mCardGo = leftTweenTf.FindChild("Card").gameObject;

            Vector3 localPos = mCardGo.transform.localPosition;
            // Unity destroys objects at the end of the frame, so the old card is first moved under
            // tempNode. Otherwise FindChild("Card") could still return it instead of the new one.
            mCardGo.transform.parent = UIInfo.Instance().tempNode.transform;
            MonoBehaviour.Destroy(mCardGo); 

            //instantiate
            switch (mCardType)
            {
                // Equipment and treasure cards share the equip prototype; units use the unit
                // prototype. The new card keeps the old local position and name and has its
                // collider disabled.
                case CardType.EQUIP:
                case CardType.TREASURE:
                    mCardGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Equip);
                    mCardGo.transform.parent = leftTweenTf;
                    mCardGo.transform.localPosition = localPos;
                    mCardGo.name = "Card";
                    mCardGo.collider.enabled = false;
                    NGUITools.SetActive(mCardGo, true);

                    mCardCom = mCardGo.GetComponent<BigCardControl>();
                    break;
                case CardType.UNIT:
                    mCardGo = UIPrototypeManager.Instance().GetGameObject(E_PrototypeType.Card_Unit);
                    mCardGo.transform.parent = leftTweenTf;
                    mCardGo.transform.localPosition = localPos;
                    mCardGo.name = "Card";
                    mCardGo.collider.enabled = false;
                    NGUITools.SetActive(mCardGo, true);

                    mCardCom = mCardGo.GetComponent<BigCardControl>();
                    break;
                default:
                    Debug.LogError("error");
                    break;
            }


        }
    }


    /// <summary>
    /// Button handler. It re-sums the groups and collects the time and base ids of every selected
    /// card. It computes the target level, promotion level and experience actually granted, then
    /// checks gold and the level cap before sending ReqCardUpgrade.
    /// </summary>
    private void Upgrade(GameObject go)
    {
        mAddedExp = 0;
        mCostGold = 0.0f;
        mAddedPropLevel = 0;

        List<int> usedCardIds = new List<int>();
        List<int> usedCardBaseIds = new List<int>();
        mAddedPropLevel = 0;
        for (int index = 0; index < mUpgradeMatTableTf.childCount; index++)
        {
            UpgradeCardGroup group = mUpgradeMatTableTf.GetChild(index).GetComponent<UpgradeCardGroup>();
            mAddedExp += group.addedExp;
            mCostGold += group.costGold;
            mAddedPropLevel += group.addedProLevel;

            foreach (GameObject cardGo in group.selectedCards)
            {
                Vector3 vp = UIInfo.Instance().D2UICamera.WorldToViewportPoint(cardGo.transform.position);
                // Only cards whose viewport position lies strictly inside 0..1 on both axes get
                // the vanish and fly-to-card effects. Off-screen selections are still included in
                // the request.
                if (vp.x > 0 && vp.x < 1 && vp.y > 0 && vp.y < 1)
                {
                    UICoroutineManager.Instance().StartCoroutine(UIEffectManager.Instance.CardDispear(cardGo.transform, Vector3.zero));
                    UICoroutineManager.Instance().StartCoroutine(UIEffectManager.Instance.CardFly(cardGo.transform, mCardGo.transform, Vector3.zero));
                }
                

                CardIcon icon = cardGo.transform.GetComponent<CardIcon>();
                usedCardIds.Add(icon.timeId);
                usedCardBaseIds.Add(icon.BaseId);
            }
        }


        //judge 
        int levelUpTo = 0;
        int proLevel = 0;
        switch (mCardType)
        {
            case CardType.UNIT:
                UnitModel unit = PlayerController.Instance.GetUnitCard(mUpgradedCardTimeId);
                // Promotion is capped at 5. Example: current promotion 4 plus 3 selected gives 5,
                // and that capped value drives both the target level and the new cap.
                proLevel = unit.PromotionLev + mAddedPropLevel > 5 ? 5 : unit.PromotionLev + mAddedPropLevel;
                levelUpTo = UsrCardBase.getLevelByExp(unit.StarLevel, unit.CurExp + mAddedExp, proLevel);
                break;
            case CardType.EQUIP:
                EquipCard equip = PlayerController.Instance.GetEquipCard(mUpgradedCardTimeId);
                proLevel = equip.PromotionLev + mAddedPropLevel > 5 ? 5 : equip.PromotionLev + mAddedPropLevel;
                levelUpTo = UsrCardBase.getLevelByExp(equip.StarLevel, equip.CurExp + mAddedExp, proLevel);
                break;
            case CardType.TREASURE:
                TreasureCard treasure = PlayerController.Instance.GetTreasureCard(mUpgradedCardTimeId);
                proLevel = treasure.PromotionLev + mAddedPropLevel > 5 ? 5 : treasure.PromotionLev + mAddedPropLevel;
                levelUpTo = UsrCardBase.getLevelByExp(treasure.StarLevel, treasure.CurExp + mAddedExp, proLevel);
                break;
            default:
                Debug.LogError("error");
                break;
        }

        // Without added promotion the cached cap is used; otherwise the cap is recomputed for the
        // capped promotion level.
        int currentMaxLev = mMaxLevel;
        if (mAddedPropLevel > 0)
        {
            currentMaxLev = UsrCardBase.GetMaxLevel(mStarLevel, proLevel);
        }

        // When the experience would reach the cap, the granted experience is cut to exactly what
        // reaches it. Example: cap threshold 5000 and mExp 4200 give 800, whatever the materials
        // supply.
        if (levelUpTo >= currentMaxLev)
        {
            
            mAddedExp = UsrCardBase.getExpByLevel(mStarLevel, currentMaxLev) - mExp;
            
        }

        // Nothing is sent when no card is selected.
        if (usedCardIds.Count > 0)
        {
            //金额不足提示
            if (mCostGold > PlayerController.Instance.Gold)
            {
                MessageBox.ShowMessage(string.Format(Localization.instance.Get("_NeedGold"), (int)Math.Ceiling(mCostGold)));
            }
            else if (mLevel >= currentMaxLev)
            {
                MessageBox box = new MessageBox(MessageBox.DialogResult.OKCancel);
                box.SetTitle(string.Empty);
                box.SetMessage(Localization.instance.Get("m_UpgradeMaxLev"));
                box.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal,
                    (GameObject go2) =>
                    {
                        Loading.Instance().Show();
                        PlayerController.Instance.ReqCardUpgrade(upgradedCardTimeId, upgradeCardBaseId,
                            usedCardIds, usedCardBaseIds, levelUpTo, mAddedExp, proLevel, (int)Math.Ceiling(mCostGold));
                        // Plays the panel tween backwards, the same call UpdateUI uses to hide the
                        // button when nothing is chosen.
                        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
                    });

                box.Show();
            }
            else
            {
                Loading.Instance().Show();
                // Gold is sent rounded up, matching the amount shown in the labels.
                PlayerController.Instance.ReqCardUpgrade(upgradedCardTimeId, upgradeCardBaseId,
                            usedCardIds, usedCardBaseIds, levelUpTo, mAddedExp, proLevel, (int)Math.Ceiling(mCostGold));
                mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
            }
        }
    }

    /// <summary>
    /// Builds up to eight material groups, indices 0 to 7, after clearing old ones. Each index is
    /// loaded into a group object. Only a group that received cards is parented under the table and
    /// a fresh object made. An empty one is reused for the next index, and the last leftover empty
    /// object is destroyed.
    /// </summary>
    private void InitUpgradeMat(CardType cardType)
    {

        ClearCardGroup();

        GameObject go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        UpgradeCardGroup group = go.GetComponent<UpgradeCardGroup>();
		// Wires selection changes back to UpdateUIValues(bool); the group decides when to call it.
		group.updateAction = UpdateUIValues;
        // All three type branches make the same call; only an unknown type differs, by logging an
        // error and leaving group 0 unloaded.
        switch (cardType)
        {
            case CardType.UNIT:
                group.InitCards(0, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
                break;
            case CardType.EQUIP:
                group.InitCards(0, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
                break;
            case CardType.TREASURE:
                group.InitCards(0, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
                break;
            default:
                Debug.LogError("error");
                break;
        }

        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(1, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(2, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(3, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(4, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(5, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(6, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
            go = (GameObject)MonoBehaviour.Instantiate(mGroupPrefab);
        }

        group = go.GetComponent<UpgradeCardGroup>();
		group.updateAction = UpdateUIValues;
        group.InitCards(7, cardType, mUpgradedCardTimeId, mUpgradedCardBaseId);
        if (group.cardCount > 0)
        {
            go.transform.parent = mUpgradeMatTableTf;
        }
        else
        {
            MonoBehaviour.Destroy(go);
        }
    }

    /// <summary>
    /// Walks children from last to first so removing one does not shift the indices still to visit.
    /// Empty groups are detached before the deferred Destroy so the table stops counting them at
    /// once; the rest re-lay themselves out.
    /// </summary>
    private void UpdateUpgradeMat()
    {

        for (int index = mUpgradeMatTableTf.childCount; index > 0; index--)
        {
            UpgradeCardGroup group = mUpgradeMatTableTf.GetChild(index-1).GetComponent<UpgradeCardGroup>();
            if (group.cardCount <= 0)
            {
                group.transform.parent = null;
                MonoBehaviour.Destroy(group.gameObject);
            }
            else
            {
                group.ForceReposition();
            }
        }

        mUpgradeMatTableTf.GetComponent<UITable>().ForceReposition();
        // After layout changes, the scroll restriction on the table's parent is recalculated to
        // fit the new content size.
        mUpgradeMatTableTf.parent.GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    public override void Show()
    {
        // The groups must exist before UpdateUIValues sums them; at this point none has a
        // selection, so the preview starts empty.
        InitUpgradeMat(mCardType);

        UpdateUIValues(false);
        PreShow();
        ReCalColliderRange();

        centerTweenTf.FindChild("Panel1").GetComponent<RestrictControl>().ReCalRestrictRange();
    }

    /// <summary>
    /// Repositions every group, then the table, then fits a collider to the table object, so the
    /// collider reflects the finished layout.
    /// </summary>
    private void ReCalColliderRange()
    {
        for (int i = 0; i < mUpgradeMatTableTf.childCount; ++i)
        {
            mUpgradeMatTableTf.GetChild(i).GetComponent<UpgradeCardGroup>().ForceReposition();
        }
        mUpgradeMatTableTf.GetComponent<UITable>().ForceReposition();
        NGUIToolsExt.AddWidgetCollider(mUpgradeMatTableTf.gameObject, 0);
    }

    /// <summary>
    /// Clears and removes every group, last child first. Each is moved under tempNode before its
    /// deferred Destroy, so the table's childCount drops at once and a following InitUpgradeMat
    /// does not see dying groups.
    /// </summary>
    private void ClearCardGroup()
    {
        for (int i = mUpgradeMatTableTf.childCount; i > 0 ; --i)
        {
            Transform child = mUpgradeMatTableTf.GetChild(i-1);
            child.GetComponent<UpgradeCardGroup>().Clear();
            child.parent = UIInfo.Instance().tempNode.transform;
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Recomputes all selection totals and derived level gains, then redraws. isUpgrade is true
    /// only from AfterUpgrade, which switches UpdateUI from preview mode to the post-upgrade
    /// animation.
    /// </summary>
    public void UpdateUIValues(bool isUpgrade)
    {
        mAddedExp = 0;
        mCostGold = 0.0f;
        mAddedPropLevel = 0;
		mAddedEnchantLv = 0;
        mAddedLev = 0;
        mChoosedCardNum = 0;
        mAddedMaxLev = 0;
        for (int index = 0; index < mUpgradeMatTableTf.childCount; index++)
        {
            UpgradeCardGroup group = mUpgradeMatTableTf.GetChild(index).GetComponent<UpgradeCardGroup>();
            mAddedExp += group.addedExp;
            mCostGold += group.costGold;
            mAddedPropLevel += group.addedProLevel;
            mAddedEnchantLv += group.addedEnchantLv;
            mChoosedCardNum += group.selectedCards.Count;
        }

        
        // Level reached with current plus added experience, using the raised promotion level,
        // minus the current level.
        mAddedLev = UsrCardBase.getLevelByExp(mStarLevel, mExp + mAddedExp, mPromtionLv + mAddedPropLevel) - mLevel;

        if (mAddedPropLevel > 0)
        {
            mAddedMaxLev = UsrCardBase.GetMaxLevel(mStarLevel, mPromtionLv + mAddedPropLevel) - maxLevel;
        }

        // Example: level 10, cap 40, no promotion, and enough material for level 45. The condition
        // holds, so mAddedExp becomes the level-40 threshold minus mExp, and the labels show only
        // usable experience.
        if (mLevel + mAddedLev >= maxLevel + mAddedMaxLev)
        {
            mAddedExp = UsrCardBase.getExpByLevel(mStarLevel, maxLevel + mAddedMaxLev) - mExp;
        }

        UpdateUI(isUpgrade);
    }

    /// <summary>
    /// The panel slides in only when cards are chosen and this is not the post-upgrade refresh. The
    /// hp and power preview comes from the big card's own level and promotion values.
    /// </summary>
    private void UpdateUI(bool isUpgrade)
    {
        if (mChoosedCardNum > 0 && isUpgrade == false)
        {
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(true);
        }
        else
        {
            mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        }

        
        int hpAdd;
        int powAdd;
        UsrCardBase.getUpgradeHpPowAdd(mCardCom.baseId, mCardCom.level,
            UsrCardBase.getLevelByExp(mCardCom.starLevel, mExp + mAddedExp, mCardCom.promotionLevel + mAddedPropLevel) - mCardCom.level,
            mCardCom.promotionLevel, mAddedPropLevel,
            out hpAdd, out powAdd);
        mCardCom.addValue1 = hpAdd;
        mCardCom.addValue2 = powAdd;

        //update text
        UILabel textLabel = bottomLeftTweenTf.FindChild("Label1").GetComponent<UILabel>();
        // The info text gets the selected count, gold rounded up and the usable experience; with
        // no selection an intro text is shown instead.
        if (mChoosedCardNum > 0)
        {
            textLabel.text = string.Format(Localization.instance.Get("_CardUpgradeInfo"), mChoosedCardNum, (int)Math.Ceiling(mCostGold), mAddedExp);
        }
        else
        {
            textLabel.text = string.Format(Localization.instance.Get("_CardUpgradeIntro"));
        }
        
       

        //the exper slider
        
        expSlider.GetComponent<UISlider>().sliderValue = (float)mCurLevExp / (float)mCurLevExpSlot;
        // After an upgrade, progress is recomputed inside the new level and animated by ExpAddAni;
        // the switching labels are stopped so they show plain values.
        if (isUpgrade)
        {
            // Example: thresholds 1000, 1500 and 2100 for levels 5 to 7, with mExp 1200 and 600
            // added, give level 6. mCurLevExp is then 300 and the span 600, so the slider target
            // is 0.5.
            mCurLevExp = mExp + mAddedExp - UsrCardBase.getExpByLevel(mStarLevel, mLevel + mAddedLev);
            mCurLevExpSlot = UsrCardBase.getExpByLevel(mStarLevel, mLevel + mAddedLev + 1) - UsrCardBase.getExpByLevel(mStarLevel, mLevel + mAddedLev);
            float expSliderVal = (float)mCurLevExp / (float)mCurLevExpSlot;
            UICoroutineManager.Instance().StartCoroutine(ExpAddAni(mAddedLev, expSliderVal));

            StopSwitchMaxLv();
            mCardCom.StopSwitchLevel();
            if (mCardType == CardType.UNIT)
            {
                mCardCom.StopSwitchEnchantLv();
            }
            mExpRateLabel.text = string.Format("{0}/{1}", mCurLevExp, mCurLevExpSlot);
        }
        else
        {
            Debug.Log("levelAdd:" + mAddedLev);
            if (mAddedLev != 0)
            {
                mCardCom.SwitchLevel(new string[]{"Lv."+mLevel
                    , "Lv."+(mLevel + mAddedLev)});
            }
            else
            {
                mCardCom.StopSwitchLevel();
            }

            if (mCardType == CardType.UNIT)
            {
                if (mAddedEnchantLv != 0)
                {
                    // Shows the raised enchant level capped at 999 alternating with the current
                    // one, which is blank when the current level is 0.
                    mCardCom.SwitchEnchantLv(new string[]{"+"+(mEnchantLv + mAddedEnchantLv > 999 ? 999 : mEnchantLv + mAddedEnchantLv)
                    , mEnchantLv > 0 ? "+"+mEnchantLv : ""});
                }
                else
                {
                    mCardCom.StopSwitchEnchantLv();
                }
            }

            if (mAddedMaxLev != 0)
            {
                SwitchMaxLv(new string[]{string.Format(Localization.instance.Get("_MaxLev"), maxLevel)
                    , string.Format(Localization.instance.Get("_MaxLev"), maxLevel + mAddedMaxLev)});
            }
            else
            {
                StopSwitchMaxLv();
            }

            // The hint slider and rate label measure added experience against the current level's
            // span, so the ratio passes 1 once the selection crosses into the next level.
            SliderControl.Begin(expHintSlider.gameObject, 0.5f, 
                (float)(mCurLevExp + mAddedExp)
                / (float)mCurLevExpSlot);

            mExpRateLabel.text = string.Format("{0}/{1}", (mCurLevExp + mAddedExp), mCurLevExpSlot);
        }
        
    }

    /// <summary>
    /// Fills the bar once per gained level: 0.2 s to full, a 0.2 s wait, then a reset to 0, and
    /// finally 0.3 s to the target value. The hint slider is zeroed first and then copied from the
    /// main slider. UpgradeCardAni waits levels × 0.2 + 1.0 s to cover this.
    /// </summary>
    private IEnumerator ExpAddAni(int levelAdd, float expSliderVal)
    {
        expHintSlider.GetComponent<UISlider>().sliderValue = 0.0f;
        Debug.Log(string.Format("level add:{0}", levelAdd));
        if (levelAdd == 0)
        {
            SliderControl.Begin(expSlider.gameObject, 0.3f, expSliderVal);
        }
        else
        {
            for (int i = 0; i < levelAdd; ++i)
            {
                SliderControl.Begin(expSlider.gameObject, 0.2f, 1.0f);
                yield return new WaitForSeconds(0.2f);
                expSlider.GetComponent<UISlider>().sliderValue = 0.0f;
            }
            SliderControl.Begin(expSlider.gameObject, 0.3f, expSliderVal);
        }

        expHintSlider.GetComponent<UISlider>().sliderValue = expSlider.GetComponent<UISlider>().sliderValue;
    }

    /// <summary>
    /// Returns total experience over the next level's threshold. Example: exp 1200 and next
    /// threshold 1500 give 0.8.
    /// </summary>
    private float CalExpSliderVal(int exp, int level)
    {
        Debug.Log(string.Format("exp:{0}, level:{1}, starlevel:{2}", exp, level, mStarLevel));
        int curLevExp = exp - UsrCardBase.getExpByLevel(mStarLevel, level);
        int nextLevExp = UsrCardBase.getExpByLevel(mStarLevel, level + 1);
        return (float)exp/(float)nextLevExp;
    }

    private int maxLevel
    {
        get { return mMaxLevel; }
        // The label is only touched once it exists. Its alpha is reset to full, and its text is
        // rewritten only for a positive cap; the value is stored in every case.
        set
        {
            if ( maxLevLabel != null)
            {
                maxLevLabel.alpha = 1.0f;
                if (value > 0)
                {
                    maxLevLabel.text = string.Format(Localization.instance.Get("_MaxLev"), value);
                }
            }
            mMaxLevel = value;
        }
    }
    private void SwitchMaxLv(string[] strs)
    {
        // Stops the running switch before replacing its strings so playback restarts with the new
        // pair.
        maxLvSwitchCom.Stop();
        maxLvSwitchCom.strings = strs;
        maxLvSwitchCom.Play(true);
    }
    private void StopSwitchMaxLv()
    {
        maxLvSwitchCom.Stop();
        // Assigning the property to itself rewrites the label with the current cap, restoring the
        // text the switch was alternating.
        maxLevel = maxLevel;
    }


    /// <summary>
    /// Blocks UI input and the escape key for the whole sequence. It waits for the card burst
    /// effect, then computes gains before AfterUpgrade re-reads the card, so they still describe
    /// the pre-upgrade card. Only positive gains are added to the bubble texts.
    /// </summary>
    private IEnumerator UpgradeCardAni(Ret_CardUpgrade enchant)
    {
        UIMaskManager.Instance().active = true;
        CardGame.activeEscKey = false;

        yield return UICoroutineManager.Instance().StartCoroutine(MaincardBaokai());

        int hpAdd;
        int powAdd;
        UsrCardBase.getUpgradeHpPowAdd(mCardCom.baseId, mCardCom.level,
            UsrCardBase.getLevelByExp(mCardCom.starLevel, mExp + mAddedExp, mCardCom.promotionLevel + mAddedPropLevel) - mCardCom.level,
            mCardCom.promotionLevel, mAddedPropLevel,
            out hpAdd, out powAdd);
        hpAdd += enchant.magicAddHp;
        powAdd += enchant.magicAddPower;

        List<string> texts = new List<string>();
        if (mAddedExp > 0)
        {
            texts.Add(string.Format(Localization.instance.Get("_GotExpNum"), mAddedExp));
        }
        if (mAddedLev > 0)
        {
            texts.Add(string.Format(Localization.instance.Get("_LevTo"), mLevel + mAddedLev));
        }
        if (hpAdd > 0)
        {
            texts.Add(string.Format(Localization.instance.Get("_HPAdd"), hpAdd));
        }
        if (powAdd > 0)
        {
            texts.Add(string.Format(Localization.instance.Get("_POWAdd"), powAdd));
        }
        if (mAddedMaxLev > 0)
        {
            texts.Add(string.Format(Localization.instance.Get("_LevLimitTo"), mMaxLevel + mAddedMaxLev));
        }

        BubbleTextManager.Instance().Show(texts);

        AfterUpgrade();
        // Example: 3 gained levels wait 1.6 s, long enough for ExpAddAni's 0.9 s of slider steps
        // before input is restored.
        yield return new WaitForSeconds(mAddedLev * 0.2f + 1.0f);
        CardGame.activeEscKey = true;
        UIMaskManager.Instance().active = false;
    }

    /// <summary>
    /// Starts the effect on the main card without waiting on it, then yields a fixed 1 s.
    /// </summary>
    private IEnumerator MaincardBaokai()
    {
        UICoroutineManager.Instance().StartCoroutine(UIEffectManager.Instance.BaoKai(mCardGo.transform));
        yield return new WaitForSeconds(1.0f);
    }
    
    /// <summary>
    /// Groups are destroyed on hide, so the next Show rebuilds them from the player's current
    /// cards.
    /// </summary>
    public override void Hide()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        ClearCardGroup();
        PreHide();
    }

    /// <summary>
    /// Same teardown as Hide, but ends with the base class's clean-up instead of PreHide.
    /// </summary>
    public override void HideAndClean()
    {
        mBottomRightTweenTf2.GetComponent<TweenPosition>().Play(false);
        ClearCardGroup();
        base.HideAndClean();
    }

}
