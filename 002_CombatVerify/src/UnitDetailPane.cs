/*
 * Shows one card's details (stars, type icon, exp bar, name, subtype, attributes, level and skill
 * list) together with a 3D avatar preview. The constructor takes a DetailShowMode, sets up the
 * two-state bottom-right button for that mode and caches the child widgets. Callers set timeId,
 * baseId, entryTimeId and the callbacks before Show. Show then picks the button state and the lock
 * or used badge, fills the widgets through InitValues, and after half a second either loads the
 * avatar or offers to download it. Hide releases the preview camera's render texture, and Destroy
 * returns the skill items to the prototype pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitDetailPane : UIPane {
	private const string path = "GUI2.0/Prefabs/CardSystem/UnitDetailPane";
	/// <summary>
	/// Owned card to display. 0 means there is no owned card, so InitValues shows the base data for
	/// baseId at level 1.
	/// </summary>
	public int timeId;
	/// <summary>
	/// In COMBATSET mode, Show marks the pane as used and picks index 1 when this equals timeId.
	/// </summary>
	public int entryTimeId;

	public UnitDetailPane (DetailShowMode mode) : base(path) 
	{
		// Indexed directly by the unit's sub_type, so the empty entries keep the indexes aligned.
		// For example, sub_type 10 maps to CharType_LiLiang, and 6 through 9 show an empty label.
		// The array has 34 entries, so a sub_type of 34 or more throws.
		charSubType_txt = new string[] {
			Localization.instance.Get("CharType_WuFang"),
			Localization.instance.Get("CharType_MoFang"),
			Localization.instance.Get("CharType_MinJie"),
			Localization.instance.Get("CharType_KuangBao"),
			Localization.instance.Get("CharType_GongCheng"),
			Localization.instance.Get("CharType_QiangXi"),
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			Localization.instance.Get("CharType_LiLiang"),
			Localization.instance.Get("CharType_XianShou"),
			Localization.instance.Get("CharType_JuJi"),
			Localization.instance.Get("CharType_YouJi"),
			Localization.instance.Get("CharType_JiQi"),
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			Localization.instance.Get("CharType_JiQiao"),
			Localization.instance.Get("CharType_SuNeng"),
			Localization.instance.Get("CharType_KongChang"),
			Localization.instance.Get("CharType_ZhiYuan"),
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			Localization.instance.Get("CharType_ZhiYu"),
			Localization.instance.Get("CharType_ChengJie"),
			Localization.instance.Get("CharType_ShouWang"),
			Localization.instance.Get("CharType_ZhuFu")
		};

		// Must be set before SetBottomRightBtnFunc, which switches on it.
		showMode = mode;
		buttonCom = bottomRightTweenTf.FindChild("Button1").GetComponent<ButtonControl>();
		mButtonTextSwitcher = bottomRightTweenTf.FindChild("Button1").GetComponent<ButtonTextSwitcher>();
		SetBottomRightBtnFunc ();
		FindComs ();
	}

	/// <summary>
	/// Base data id used for the level-1 view, for the lock call and for loading or downloading the
	/// avatar.
	/// </summary>
	public int baseId { private get; set; }

	/// <summary>
	/// Each mode gives the switcher a texts array and an actions array. Show later sets the
	/// switcher index that chooses between them.
	/// </summary>
	private void SetBottomRightBtnFunc()
	{
		switch (showMode)
		{
			case DetailShowMode.CARDSTORE:
				mButtonTextSwitcher.texts = new string[]
				{
					Localization.instance.Get("Lock"),
					Localization.instance.Get("Unlock"),
				};

				mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[]
				{
				delegate (GameObject go)
					{
						// Records the lock in the local id list and through LockCard, then shows
						// the lock badge.
						CardsInfo.AddLockedCard(timeId);
						CardsInfo.LockCard(true, timeId, baseId);
						locked = true;
					},
				delegate (GameObject go)
					{
						CardsInfo.RemoveLockedCard(timeId);
						CardsInfo.LockCard(false, timeId, baseId);
						locked = false;
					}
				};
				break;
			case DetailShowMode.COMBATSET:
				this.mButtonTextSwitcher.texts = new string[]{
					Localization.instance.Get("GoToFight"),
					Localization.instance.Get("Unload"),
				};
				// Combat mode hides the bottom-left Info widget by scaling it to almost zero.
				bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
				mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] {
					delegate (GameObject go)
					{
						SoundManager.Instance().PlaySound("OnBoard");
						// Hides first, which releases the preview texture, and only then runs the
						// caller's load callback with the clicked object.
						Hide();
						loadCallback(go);
					},
					delegate
					{
						Hide();
						SoundManager.Instance().PlaySound("DownBoard");
						// Unlike loadCallback, this callback receives null rather than the button
						// object.
						unloadCallback(null);
					}
				};
				break;
			case DetailShowMode.COMPOSE:
				// Compose mode hides the button and gives a single no-op entry, so index 0, which
				// Show sets in the default case, still has text and an action.
				mButtonTextSwitcher.transform.localScale = UIInfo.closeToZero;
				bottomLeftTweenTf.FindChild("Info").localScale = UIInfo.closeToZero;
				mButtonTextSwitcher.texts = new string[]{ string.Empty };
				mButtonTextSwitcher.actions = new UIEventListener.VoidDelegate[] { UIEventListenerExtension.NullVoidDelegate };
				break;
			default:
				Debug.LogError("error");
				break;
		}
	}

	public UIEventListener.VoidDelegate unloadCallback;

	/// <summary>
	/// Invoked only by the COMBATSET "GoToFight" action. It must be set before that button is
	/// clicked.
	/// </summary>
	public UIEventListener.VoidDelegate loadCallback { private get; set; }

	public UIEventListener.VoidDelegate composeCallback { private get; set; }

	/// <summary>
	/// Caches the widgets that the starLevel, cardType, locked and used setters and InitValues
	/// write to. The constructor runs it, so those setters work only after construction.
	/// </summary>
	public void FindComs ()
	{
		this.mAttriLabel1 = centerTweenTf.FindChild("Label1").GetComponent<UILabel>();
		this.mAttriLabel2 = centerTweenTf.FindChild("Label2").GetComponent<UILabel>();
		var card = centerTweenTf.FindChild("Card");
		this.mNameLabel = card.FindChild("Label1").GetComponent<UILabel>();
		mExpSlider = card.FindChild("Slider").GetComponent<UISlider>();
		mSubTypeLabel = card.FindChild("SubTypeLabel").GetComponent<UILabel>();
		mStarsTf = card.FindChild("Stars");
		mCardTypeSprite = card.FindChild("Sprite2").GetComponent<UISprite>();
		mLevelLabel = card.FindChild("LevelLabel").GetComponent<UILabel>();
		mLockedOrUsedSprite = centerTweenTf.FindChild("UsedOrLockedSprite").GetComponent<UISprite>();
	}

	#region 		---------------界面显示

	string[] charSubType_txt;

	/// <summary>
	/// Expects the Stars transform to have seven children (0–6). Children from 6 down to value are
	/// hidden, then 0 to value-1 are shown. For example, value 3 hides 6, 5, 4 and 3 and shows 0, 1
	/// and 2; value 0 hides all seven; a value above 7 would ask for a child that does not exist.
	/// </summary>
	int starLevel {
		set { 
			Vector3 scale = UIInfo.closeToZero;
			for (int i = 6; i >= value; --i)
			{
				mStarsTf.GetChild(i).transform.localScale = scale;
			}
			for (int i = 0; i < value; ++i)
			{
				mStarsTf.GetChild(i).transform.localScale = Vector3.one;
			}
		}
	}

	/// <summary>
	/// Only 0–3 map to a sprite. Any other value logs an error and keeps the previous sprite, which
	/// is still made pixel perfect.
	/// </summary>
	int cardType {
		set{
			switch(value)
			{
				case 0: mCardTypeSprite.spriteName = "deco_sword1"; break;
				case 1: mCardTypeSprite.spriteName = "deco_bow1"; break;
				case 2: mCardTypeSprite.spriteName = "deco_staff1"; break;
				case 3: mCardTypeSprite.spriteName = "deco_book1"; break;
				default: Debug.LogError("error"); break;
			}
			mCardTypeSprite.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Shares one sprite with used. Setting either one to false hides the badge, whichever one was
	/// showing.
	/// </summary>
	public bool locked { set {
			if(value == true)	{
				mLockedOrUsedSprite.color = new Color32(0, 212, 255, 255);			
				mLockedOrUsedSprite.spriteName = "font_locked";		
				mLockedOrUsedSprite.transform.localScale = LockedOrUsedSpriteScale;
			}else{
				mLockedOrUsedSprite.transform.localScale = UIInfo.closeToZero;
			}
		}
	}

	public bool used { set{ 
			if(value == true) 	{
				mLockedOrUsedSprite.color = new Color32(255, 52, 5, 255);
				mLockedOrUsedSprite.spriteName = "font_used";		
				mLockedOrUsedSprite.transform.localScale = LockedOrUsedSpriteScale;
			}else{
				mLockedOrUsedSprite.transform.localScale = UIInfo.closeToZero;
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the skill list, then fills the widgets either from base data (timeId 0) or from the
	/// owned card. Skills are listed in order: default, then morale, then passive.
	/// </summary>
	public void InitValues() 
	{	
		//首先销毁技能列表
		Transform tTf = this.centerTweenTf.FindChild("Panel1");
		// Runs backwards because reparenting removes each child from tTf. Moving it to tempNode
		// first matters because Destroy only takes effect at the end of the frame, and the table
		// would otherwise still count it when repositioning.
		for (int i = tTf.childCount; i > 0; --i)
		{
			GameObject go = tTf.GetChild(i-1).gameObject;
			go.transform.parent = UIInfo.Instance().tempNode.transform;
			GameObject.Destroy(go);
		}
		
		if(timeId == 0)
		{		
			UnitModel.UnitDataView u = UnitModel.getUnitDataView(this.baseId, 1);
			
			starLevel = u.starLevel;
			cardType = u.udata.char_type;
			// This is a float division, so a maxExp of 0 gives NaN or infinity instead of
			// throwing.
			mExpSlider.sliderValue = (float)u.exp / (float)u.maxExp;
			mNameLabel.text = u.udata.char_name;
			mSubTypeLabel.text = string.Format("{0}", charSubType_txt[u.udata.sub_type]);
			// A card that is not owned shows 0 for the first two format values.
			mAttriLabel1.text = string.Format(Localization.instance.Get("_BreakLimit_Enchant"), 0, 0, 999);
			mAttriLabel2.text = string.Format("HP  {0}\nPower  {1}", u.hp, u.power);
			mLevelLabel.text = "Lv.1";
			if(u.defSkill != null)
			{
				// All four cases add the same item. A skill type outside 0–3 adds nothing.
				switch(u.defSkill.type)
				{
					case 0: AddSkillItem(Localization.instance.Get("m_Default") + u.defSkill.name, u.defSkill.desc); break;
					case 1: AddSkillItem(Localization.instance.Get("m_Default") + u.defSkill.name, u.defSkill.desc); break;
					case 2: AddSkillItem(Localization.instance.Get("m_Default") + u.defSkill.name, u.defSkill.desc); break;
					case 3: AddSkillItem(Localization.instance.Get("m_Default") + u.defSkill.name, u.defSkill.desc); break;
				}
			}
			if(u.actSkill != null)
			{
				AddSkillItem(Localization.instance.Get("m_Morale")+u.actSkill.name, u.actSkill.desc);
			}
			if(u.pasSkill.Count!=0)
			{
				foreach(DB_Skill s in u.pasSkill)
				{
					AddSkillItem(Localization.instance.Get("m_Passive")+s.name, s.desc);
				}
			}
		}
		else 
		{
			UnitModel f = PlayerController.Instance.GetUnitCard(timeId);
			UnitModel.UnitView v = f.getUnitView();
		
			starLevel = v.starLevel;
			cardType = f.CardType;
			mExpSlider.sliderValue = (float)v.exp / (float)v.maxExp;
			mNameLabel.text = f.Name;
			mSubTypeLabel.text = string.Format("{0}", charSubType_txt[f.SubType]);
			// Promotion is shown one lower, so promotion level 1 shows 0, matching the base view.
			mAttriLabel1.text = string.Format(Localization.instance.Get("_BreakLimit_Enchant"), f.PromotionLev -1, v.magicLevel, 999);
			mAttriLabel2.text = string.Format("HP  {0}\nPower  {1}", v.hp, v.power);
			mLevelLabel.text = "Lv."+ f.Level;
			if(v.defSkill != null)
			{
				switch(v.defSkill.DefSkillCardType)
				{
					case 0: AddSkillItem(Localization.instance.Get("m_Default") + v.defSkill.GetSkillData().name, v.defSkill.GetSkillData().desc); break;
					case 1: AddSkillItem(Localization.instance.Get("m_Default") + v.defSkill.GetSkillData().name, v.defSkill.GetSkillData().desc); break;
					case 2: AddSkillItem(Localization.instance.Get("m_Default") + v.defSkill.GetSkillData().name, v.defSkill.GetSkillData().desc); break;
					case 3: AddSkillItem(Localization.instance.Get("m_Default") + v.defSkill.GetSkillData().name, v.defSkill.GetSkillData().desc); break;
				}
			}
			if(v.actSkill != null)
			{
				AddSkillItem(Localization.instance.Get("m_Morale")+v.actSkill.GetSkillData().name, v.actSkill.GetSkillData().desc);
			}
			if(v.pasSkill.Count!=0)
			{
				foreach(KeyValuePair<int, SkillModel> s in v.pasSkill)
				{
					AddSkillItem(Localization.instance.Get("m_Passive")+s.Value.GetSkillData().name, s.Value.GetSkillData().desc);
				}
			}
		}
		
		// Must run after every AddSkillItem call, so the table lays out and the scroll restriction
		// covers the finished list.
		Transform t = this.centerTweenTf.FindChild("Panel1");
		NGUITools.SetActive(t.gameObject, true);
		t.GetComponent<UITable>().ForceReposition();
		t.GetComponent<RestrictControl>().ReCalRestrictRange();
	}
	
	/// <summary>
	/// Sets the button index and the badge before filling the values. In CARDSTORE, a locked card
	/// shows index 1 (Unlock). Other modes, COMPOSE included, use index 0 and show the lock badge
	/// if the card is locked.
	/// </summary>
	public override void Show ()
	{
		switch(showMode)
		{
			case DetailShowMode.CARDSTORE:
			if(CardsInfo.lockedCardIds.Contains(timeId))
			{
				this.mButtonTextSwitcher.index = 1;
				locked = true;
			}
			else
			{
				this.mButtonTextSwitcher.index = 0;
				locked = false;
			}
			break;
			case DetailShowMode.COMBATSET:
			if(entryTimeId == timeId)
			{
				used = true;
				mButtonTextSwitcher.index =1;
			}
			else
			{
				used = false;
				mButtonTextSwitcher.index = 0;
			}
			break;
			default:mButtonTextSwitcher.index = 0;
			if(CardsInfo.lockedCardIds.Contains(timeId))
			{
				locked = true;
			}else{
				locked = false;
			}
			break;
		}

		InitValues ();

		PreShow ();
		// Runs on the shared coroutine manager rather than on the pane itself.
		UICoroutineManager.Instance ().StartCoroutine (DelayShowAvatar ());
	}

	public override void Hide ()
	{
		NGUITools.SetActive (centerTweenTf.FindChild ("Mesh1").gameObject, false);
		// Frees the preview camera's render texture, whose contents the next avatar load replaces.
		MenuState.Instance.PerviewCamera.targetTexture.DiscardContents ();
		MenuState.Instance.PerviewCamera.targetTexture.Release();
		base.Hide ();
	}

	/// <summary>
	/// Hides the download button and clears the previous avatar at once, then waits 0.5 s before
	/// loading.
	/// </summary>
	IEnumerator DelayShowAvatar ()
	{
		UIUtil.HideWidgets (centerTweenTf.FindChild ("Button1"));
		MenuState.Instance.ClearPreviewAvatar ();
		yield return new WaitForSeconds (0.5f);
		LoadAvatar ();
	}

	void LoadAvatar ()
	{
		// When the avatar asset still has to be downloaded, the button stays visible. Clicking it
		// opens an OK/Cancel box showing a count of 1, the asset size and the network type.
		// Confirm loads the avatar and hides the button; Cancel leaves the button shown.
		if(ResourceManager.Instance.IsAssetNeedDownload(AssetType.avatar,baseId))
		{
			UIUtil.ShowWidgets(centerTweenTf.FindChild("Button1"));
			MenuState.Instance.ClearPreviewAvatar ();
			// Assigning onClick replaces any earlier handler, so showing the pane again does not
			// stack handlers.
			UIEventListener.Get(centerTweenTf.FindChild("Button1").gameObject).onClick = delegate(GameObject go) {
				MessageBox mesbox = new MessageBox(MessageBox.DialogResult.OKCancel);
		        mesbox.ColorMode = MessageBox.COLORMODE.YELLOW;
				mesbox.SetTitle(Localization.instance.Get("Warn"));
				mesbox.SetMessage(string.Format(Localization.instance.Get("_DownloadConfirm"),
					                                1,
					                                ResourceManager.Instance.GetAssetSizeStr(AssetType.avatar,baseId),
					                                NetworkManager.Instance().NetTypeNameString));
			mesbox.SetRightButton(Localization.instance.Get("Confirm"), MessageBox.Btn_bg.normal, 
					delegate(GameObject btn) {
						MenuState.Instance.LoadPreviewAvatar(this.baseId);
						UIUtil.HideWidgets(centerTweenTf.FindChild("Button1"));
					}); 
				mesbox.SetLeftButton(Localization.instance.Get("Cancel"), MessageBox.Btn_bg.normal, 
					delegate(GameObject btn) {
					       	UIUtil.ShowWidgets(centerTweenTf.FindChild("Button1"));
					     });
		        mesbox.Show();
			};
		}
		else
		{
			UIUtil.HideWidgets(centerTweenTf.FindChild("Button1"));
			MenuState.Instance.LoadPreviewAvatar(this.baseId);
		}
	}

	/// <summary>
	/// Takes a pooled skill item, parents it under Panel1 and fills its two labels. InitValues
	/// repositions the table afterwards.
	/// </summary>
	void AddSkillItem (string name, string description)
	{
		Transform table = centerTweenTf.FindChild ("Panel1");
		GameObject go = UIPrototypeManager.Instance ().GetGameObject (E_PrototypeType.Item_Skill);
		go.transform.parent = table;
		UIUtil.SetLabel (go.transform.FindChild ("Label1"), name);
		UIUtil.SetLabel (go.transform.FindChild ("Label2"), description);
		NGUIToolsExt.AddWidgetCollider (go, 0);
	}

	public override void Destroy ()
	{
		Transform table = centerTweenTf.FindChild ("Panel1");
		// Returns the current skill items to the pool, walking backwards. Items removed earlier by
		// InitValues were destroyed, not returned.
		for (int i =  table.childCount; i>0; --i)
		{
			UIPrototypeManager.Instance ().ReturnGameObject (E_PrototypeType.Item_Skill, table.GetChild (i-1).gameObject);
		}
		base.Destroy ();
	}

	#endregion

	#region	 		---------------处理UI
	private DetailShowMode showMode;
	private ButtonControl buttonCom;
	private ButtonTextSwitcher mButtonTextSwitcher;
	private UILabel mAttriLabel1;
	private UILabel mAttriLabel2;		
	private UILabel mNameLabel;
	private UISlider mExpSlider;
	private Transform mStarsTf;
	private UILabel mSubTypeLabel;
	private UISprite mCardTypeSprite;
	private UISprite mLockedOrUsedSprite;
	private UILabel mLevelLabel;
	/// <summary>
	/// Size the lock or used badge is scaled to when shown. Hiding it scales it to almost zero.
	/// </summary>
	private readonly Vector3 LockedOrUsedSpriteScale = new Vector3(100f, 40f, 1f);



	#endregion
}
