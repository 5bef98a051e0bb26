/*
 * Shows detail for a single card, identified by BaseId and TimeId. The DetailShowMode given at
 * construction sets what the single bottom-right button does: lock or unlock in the card store,
 * equip in combat setup, use for props, a compose label, and, for compose materials, either hidden
 * or a go-to-stage button for fragments. Every Show destroys and re-instantiates the GeneralDetail
 * view. It fills the view from database records when TimeId is 0, or from the player's own cards
 * otherwise, then sets button visibility and lock state. Callers set BaseId, TimeId and the mode's
 * callback before Show.
 */
using UnityEngine;

/// <summary>
/// 详细型说明面板
/// </summary>
public class GeneralDetailPane : UIPane
{
    private const string path = "GUI2.0/Prefabs/CardSystem/GeneralDetailPane";
    /// <summary>
    /// 0 selects the database path in NewGeneralDetail. Any other value is looked up as a card the
    /// player owns.
    /// </summary>
    private int timeId;
    private int baseId;
    private DetailShowMode showMode;    
    private ButtonControl bottomRightButtonCom;
    private ButtonTextSwitcher mButtonTextSwitcher;
    private GeneralDetail mGeneralDetail;

	public int TimeId
	{
		get { 
			return timeId;
		}
		set {
			timeId = value;
		}
	}
	
	public int BaseId
	{
		get {
			return baseId;
		}
		set {
			baseId = value;
		}
	}

	/// <summary>
	/// Used only by the PROPHOME button action. It must be set before that button is pressed.
	/// </summary>
	public UIEventListener.VoidDelegate usePropCallback
	{
		private get;
		set;
	}

	/// <summary>
	/// Used only by the COMBATSET button action, which hides this pane before calling it.
	/// </summary>
	public UIEventListener.VoidDelegate selectCallback
	{
		private get;
		set;
	}

    public GeneralDetailPane(DetailShowMode mode)
        : base(path)
    {
        bottomRightButtonCom = bottomRightTweenTf.FindChild("Button1").gameObject.GetComponent<ButtonControl>();
        showMode = mode;
        Transform tf = bottomRightTweenTf.FindChild("Button1");
        mButtonTextSwitcher = tf.GetComponent<ButtonTextSwitcher>();
        switch (mode)
        {
            case DetailShowMode.CARDSTORE:
                // texts and actions line up by index. Show sets index 1 (Unlock) when the card is
                // already locked and 0 (Lock) otherwise. The lambdas read timeId and BaseId when
                // clicked, so one pane can serve many cards. mGeneralDetail is checked because it
                // is null until the first Show.
                mButtonTextSwitcher.texts = new string[] { Localization.instance.Get("Lock"), Localization.instance.Get("Unlock") };
                mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] 
                {
                    (go)=>{CardsInfo.AddLockedCard(timeId); CardsInfo.LockCard(true,timeId,BaseId);if(mGeneralDetail!=null){mGeneralDetail.locked=true;}},
                    (go)=>{CardsInfo.RemoveLockedCard(timeId);CardsInfo.LockCard(false,timeId,BaseId);if(mGeneralDetail!=null){mGeneralDetail.locked=false;}},    
                };
                break;
            case DetailShowMode.COMBATSET:
                mButtonTextSwitcher.texts = new string[] { Localization.instance.Get("Equip") };
                // Scaling to closeToZero hides the Info node in every mode except the card store.
                bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
                mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] 
                { 
                    (go)=>{Hide();selectCallback(go);}
                };
                break;
            case DetailShowMode.PROPHOME:
                mButtonTextSwitcher.texts = new string[] { Localization.instance.Get("Use") };
                bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
                mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] 
                { 
                    (go)=>{usePropCallback(go);}
                };
                break;
            case DetailShowMode.COMPOSE:
                mButtonTextSwitcher.texts = new string[] { Localization.instance.Get("Compose") };
                bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
                break;
            case DetailShowMode.COMPOSE_MAT:
                // The button starts hidden with an empty label and a no-op action. Show replaces
                // these for fragment cards.
                bottomRightButtonCom.transform.localScale = UIInfo.closeToZero;
                bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
                mButtonTextSwitcher.texts = new string[] { string.Empty };
                mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] {UIEventListenerExtension.NullVoidDelegate};
                break;
        }
    }	

	public override void Show()
	{
		// Built first so mGeneralDetail exists for the locked assignments below.
		NewGeneralDetail();
        //部分中已经解锁的材料卡一般不显示锁按钮
        if (showMode == DetailShowMode.CARDSTORE)
        {
			// Materials in the card store get no lock button. Other types set the scale back to
			// one, because the same instance may have hidden it for an earlier material card.
			if(IDUtil.GetCardType(BaseId) == CardType.MATERIAL)
			{
				bottomRightButtonCom.transform.localScale = UIInfo.closeToZero;	
                bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
			}
			else
			{
				bottomRightButtonCom.transform.localScale = Vector3.one;
                bottomLeftTweenTf.FindChild("Info").localScale = Vector3.one;
                mButtonTextSwitcher.enableSwitch = true;
				if (CardsInfo.lockedCardIds.Contains(timeId))
				{
					// Index 1 shows the Unlock text, which matches a card already in the locked
					// list.
					mButtonTextSwitcher.index = 1;
					mGeneralDetail.locked = true;
				}
				else
				{
					mButtonTextSwitcher.index = 0;
					mGeneralDetail.locked = false;
				}
			}
        }
        else if (showMode == DetailShowMode.COMPOSE_MAT)
        {
            mGeneralDetail.locked = false;
            mButtonTextSwitcher.enableSwitch = false;
            // Only fragments get a go-to-stage button. Its background is switched to a sliced
            // sprite at a fixed size so the longer label fits.
            if(IDUtil.GetCardType(BaseId) == CardType.FRAGMENT) 
            {
                mButtonTextSwitcher.texts = new string[] { Localization.instance.Get("GoToGet") };
                //只有伙伴碎片卡牌才有关卡按钮
                UISprite bs = bottomRightTweenTf.FindChild("Button1/Background").GetComponent<UISprite>();
                bs.type = UISprite.Type.Sliced;
                bs.transform.localScale = new Vector3(190f, 53f, 1f);
                bottomRightButtonCom.transform.localScale = Vector3.one;
                mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] {
                    (go)=>{
                        int sectionId;
                        // If no drop section is found, the click does nothing. For example, with
                        // sectionId 12 and lastSectionId 10, the player gets a warning. With
                        // lastSectionId 12 or higher, this pane closes and the section pane opens.
                        if (DBManager.Instance().FindFragmentDropSectionId(BaseId, out sectionId)) {
                            if (UIInfo.Instance().lastSectionId < sectionId) {
                                MessageBox.ShowWarningMessage(Localization.instance.Get("m_SectionNotOpen"));
                            } else {
                                Hide();
                                MainPane.Instance().ShowSectionPaneFromCompose(sectionId);
                            }
                        }
                }};
                mButtonTextSwitcher.index = 0;
            }
            else
            {
                // Non-fragment materials hide the button again, since a fragment shown earlier may
                // have made it visible.
                mButtonTextSwitcher.texts = new string[] { string.Empty };
                bottomRightButtonCom.transform.localScale = UIInfo.closeToZero;
            }
        }
        else
        {
            // Other modes always start at the first text and reflect the card's locked state only
            // in the detail view.
            mButtonTextSwitcher.enableSwitch = true;
            mButtonTextSwitcher.index = 0;
			if (CardsInfo.lockedCardIds.Contains(timeId))
			{
				mGeneralDetail.locked = true;
			}
			else
			{
				mGeneralDetail.locked = false;
			}
        }
        PreShow();
    }

    void NewGeneralDetail()
    {
        // Walks backward over the children. Destroy is deferred, so the old view stays until the
        // end of the frame alongside the new one.
        for (int i = centerTweenTf.childCount; i > 0; i--)
        {
            Object.Destroy(centerTweenTf.GetChild(i - 1).gameObject);
        }

        GameObject go = Object.Instantiate(Resources.Load("GUI2.0/Prefabs/CardSystem/GeneralDetail/GeneralDetail")) as GameObject;
        go.transform.parent = centerTweenTf;
        go.transform.localPosition = Vector3.zero;
        mGeneralDetail = go.GetComponent<GeneralDetail>();

        // Database path. Each type is read through its own lookup, and fragments are initialised
        // by base id alone. An unknown type, or a lookup that fails, leaves the new view
        // uninitialised.
        if (TimeId == 0) {  //是材料卡或表（系统卡）
            switch(IDUtil.GetCardType(BaseId)) {
            case CardType.EQUIP:
                DB_BaseEquip data1;
                if (DBManager.Instance().FindBaseEquipData(BaseId, out data1)) {
                    mGeneralDetail.Init(data1);
                }
                break;
            case CardType.TREASURE:
                DB_BaseTreasure data2;
                if (DBManager.Instance().FindBaseTreasureData(BaseId, out data2)) {
                    mGeneralDetail.Init(data2);
                }
                break;
            case CardType.MATERIAL:
                DB_BaseMaterial data3;
                if (DBManager.Instance().FindBaseMaterialData(BaseId, out data3)) {
                    mGeneralDetail.Init(data3);
                }
                break;
            case CardType.PROPERTY:
                DB_BasePropItem data4;
                if (DBManager.Instance().FindBasePropItemData(BaseId, out data4)) {
                    mGeneralDetail.Init(data4);
                }
                break;
            case CardType.FRAGMENT:
                mGeneralDetail.InitFragment(BaseId);
                break;
            default:
                Debug.LogError("error");
                break;
            }
        }
        else {  //玩家卡
            // Player-card path. The card is looked up by timeId. Only equipment, treasure and
            // material are handled, and a missing card leaves the view uninitialised.
            switch (IDUtil.GetCardType(BaseId))
            {
                case CardType.EQUIP:
                    EquipCard data1 = PlayerController.Instance.GetEquipCard(timeId);
                    if (data1 != null) { 
                        mGeneralDetail.Init(data1);
                    }
                    break;
                case CardType.TREASURE:
                    TreasureCard data2 = PlayerController.Instance.GetTreasureCard(timeId);
                    if (data2 != null) {
                        mGeneralDetail.Init(data2);
                    }
                    break;
                case CardType.MATERIAL:
                    MaterialCard data3 = PlayerController.Instance.GetMaterialCard(timeId);
                    if (data3 != null) {
                        mGeneralDetail.Init(data3);
                    }
                    break;
                default:
                    Debug.LogError("error");
                    break;
            }            
        }
    }
}
