/*
 * Shows one cultivation slot that trains a card over time for an experience reward. Setting cardId
 * splits the id string and cascades through two setters. baseCardId loads the icon, the name and
 * the required cultivation time from the card database, then timeId reads the owned card's level
 * and promotion level. remainTime feeds the progress slider and a CountDownControl, whose finish
 * callback, wired in Awake, moves the slot to trainingFinish and notifies finishCallBack. The
 * state setter rearranges the layout for training, finished, empty and locked slots.
 */
using UnityEngine;

class Item_MagicBox : MonoBehaviour
{
	public enum State
	{
		training,
		trainingFinish,
		empty,
		notOpen
	}
	
	//控制时间消耗进度条,经验上涨按钮,经验值标签,兽魂名字标签,兽魂等级标签,点击框
	public Transform btnTf;
	public UISprite backGround, iconSprite;
	public UILabel remainTimeLabel, expLabel, titleLabel, cardLevLabel;
	public UISprite cardLevBg;
	public Transform chainTf;
	public AlphaControl timeUpAniCom;

	public UISlider timeSliderCom;
	public UISprite borderSprite;
	public Transform timeTf;
	
	/// <summary>
	/// Prefab scales captured in Awake; the training states restore the level label to
	/// levLabelScale.
	/// </summary>
	private Vector3 timeLabelScale, expLabelScale, levLabelScale;
	
	
	private string mCardId; //卡牌id
	private int mCardBaseId = 0;
	private int mTimeId = 0;
	private int mLevel = -1;
	
	public string cardId
	{
		get
		{
			return mCardId;
		}
		set
		{
			mCardId = value;
			int baseId, timeId;
			// The fields are assigned only when parsing succeeds. baseCardId is set before timeId
			// because the timeId setter picks its lookup by baseCardId's card type.
			if (PlayerController.ParseIDStr(mCardId, out baseId, out timeId))
			{
				baseCardId = baseId;
				this.timeId = timeId;
			}
		}
	}
	public int baseCardId
	{
		get
		{
			return mCardBaseId;
		}
		set
		{
			mCardBaseId = value;
			
			UIAtlasManager.Instance().SetIconSprite(iconSprite, mCardBaseId);
			iconSprite.MakePixelPerfect();
			
			// Each card type has its own table. A missing row or an unknown type only logs,
			// leaving the name label and needCulTime at their earlier values.
			CardType type = IDUtil.GetCardType(mCardBaseId);
			switch (type)
			{
				case CardType.UNIT:
					DB_BaseUnit baseUnitData;
					if (DBManager.Instance().FindBaseUnitData(mCardBaseId, out baseUnitData))
					{
						cardName = baseUnitData.char_name;
						needCulTime = DBManager.Instance().GetCardCultivateTime(baseUnitData.star_level);
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				case CardType.EQUIP:
					DB_BaseEquip baseEquipData;
					if (DBManager.Instance().FindBaseEquipData(mCardBaseId, out baseEquipData))
					{
						cardName = baseEquipData.name;
						needCulTime = DBManager.Instance().GetCardCultivateTime(baseEquipData.star_level);
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				case CardType.TREASURE:
					DB_BaseTreasure treasureEquipData;
					if (DBManager.Instance().FindBaseTreasureData(mCardBaseId, out treasureEquipData))
					{
						cardName = treasureEquipData.name;
						needCulTime = DBManager.Instance().GetCardCultivateTime(treasureEquipData.star_level);
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				case CardType.MATERIAL:
					DB_BaseMaterial materialData;
					if (DBManager.Instance().FindBaseMaterialData(mCardBaseId, out materialData))
					{
						cardName = materialData.name;
						needCulTime = DBManager.Instance().GetCardCultivateTime(materialData.star_level);
					}
					else
					{
						Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					}
					break;
				default:
					Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					break;
			}
		}
	}
	public int timeId
	{
		get
		{
			return mTimeId;
		}
		set
		{
			mTimeId = value;
			CardType type = IDUtil.GetCardType(baseCardId);
			// Only unit, equip and treasure cards are looked up here; material and other types log
			// an error and keep the previous level.
			switch (type)
			{
				case CardType.UNIT:
					UnitModel unit = PlayerController.Instance.GetUnitCard(mTimeId);
					level = unit.Level;
					promotionLevel = unit.PromotionLev;
					break;
				case CardType.EQUIP:
					EquipCard equip = PlayerController.Instance.GetEquipCard(mTimeId);
					level = equip.Level;
					promotionLevel = equip.PromotionLev;
					break;
				case CardType.TREASURE:
					TreasureCard treasure = PlayerController.Instance.GetTreasureCard(mTimeId);
					level = treasure.Level;
					promotionLevel = treasure.PromotionLev;
					break;
				default:
					Debug.LogError(string.Format("baseId:{0} is not exist", mCardBaseId));
					break;
			}
		}
	}
		
	private string cardName
	{
		set
		{
			titleLabel.text = value;
		}
	}
	
	private int level
	{
		get
		{
			return mLevel;
		}
		set
		{
			mLevel =  value;
			cardLevLabel.text = string.Format ("Lv.{0}", mLevel);
		}
	}
	
	public int promotionLevel
	{
		set
		{			
			if (borderSprite != null)
			{
				// Promotion levels 0 and 1 share the white border; any value outside 0 to 5 logs
				// and keeps the current border.
				switch (value)
				{
				case 0: case 1: borderSprite.spriteName = "border_white"; break;
				case 2: borderSprite.spriteName = "border_green"; break;
				case 3: borderSprite.spriteName = "border_blue"; break;
				case 4: borderSprite.spriteName = "border_purple"; break;
				case 5: borderSprite.spriteName = "border_gold"; break;
				default: Debug.LogError("error"); break;
				}
			}
		}
	}
	
	private int mRemainTime = 0;
	private CountDownControl remainTimeCom;
	public int remainTime
	{
		get
       { 
			return mRemainTime; 
		}
		private set
		{
			// Negative remaining time becomes 0. A value less than 15 seconds past a whole minute
			// is rounded down to that minute, so 125 becomes 120 while 150 stays 150.
			if (value < 0)
			{
				value = 0;
			}
			int backUpValue = value % 60;
			if (backUpValue < 15)
			{
				value = value - backUpValue;
			}
			
			mRemainTime = value;
			// Progress is the elapsed share of needCulTime: with 3600 needed and 900 left the
			// slider shows 0.75. needCulTime therefore has to be set through baseCardId before
			// this runs.
			timeSliderCom.sliderValue = 1 - (float)mRemainTime / needCulTime;			
			remainTimeCom.format = Localization.instance.Get("_CulCardTime");
			// The countdown restarts from the new value while time remains and is stopped at 0.
			remainTimeCom.from = remainTimeCom.remainTimeValue = mRemainTime;
			
			if(mRemainTime>0)
			{
                remainTimeCom.StartCounting();
			}
			else
			{
                remainTimeCom.StopCounting();
			}
		}
	}
	
	private int mGetExp = 0; //培养完成获得的经验
	public int getExp
	{
		get
		{
			return mGetExp;
		}
		set
		{
			mGetExp = value;
			expLabel.text = string.Format(Localization.instance.Get("_CulCardExp"), mGetExp);
		}
	}
	
	public int pos{get;set;}
	
	private State mState;
	public State state
	{
		get
		{
			return mState;
		}
		set
		{
			mState = value;
			switch (value)
			{
				case State.training:
					backGround.spriteName = "item_shop";
					chainTf.localScale = UIInfo.closeToZero;
					titleLabel.transform.localScale = new Vector3(32f, 32f, 1f);
					cardLevLabel.transform.localScale = levLabelScale;
					cardLevBg.transform.localScale = new Vector3(106f, 32f, 1f);
					timeTf.localScale = Vector3.one;
					expLabel.transform.localScale = new Vector3(30f, 30f, 1f);
					expLabel.transform.localPosition = new Vector3(45f, -30f, -20f);
					timeUpAniCom.Stop();
					break;
				case State.trainingFinish:
					backGround.spriteName = "item_shop";
					titleLabel.transform.localScale = new Vector3(32f, 32f, 1f);
					// The title is replaced by a claim prompt, so the card name is not shown in
					// this state.
					titleLabel.text = Localization.instance.Get("_ClickGetExp");
					chainTf.localScale = UIInfo.closeToZero;
					timeTf.localScale = Vector3.one;
					cardLevLabel.transform.localScale = levLabelScale;
					cardLevBg.transform.localScale = new Vector3(106f, 32f, 1f);
					expLabel.transform.localScale = new Vector3(30f, 30f, 1f);
					expLabel.transform.localPosition = new Vector3(45f, -30f, -20f);
					timeSliderCom.sliderValue = 1f;
					// Going through the remainTime setter stops the countdown, and with 0 left the
					// slider stays full.
					remainTime = 0;
					timeUpAniCom.Play();
					break;
				case State.empty:
					backGround.spriteName = "item_shop_";
					UIAtlasManager.Instance().SetIconSprite(iconSprite, 16);
					iconSprite.MakePixelPerfect();
					titleLabel.transform.localScale = UIInfo.closeToZero;
					cardLevLabel.transform.localScale = UIInfo.closeToZero;
					cardLevBg.transform.localScale = UIInfo.closeToZero;
					chainTf.localScale = UIInfo.closeToZero;
					timeTf.localScale = UIInfo.closeToZero;
					expLabel.text = Localization.instance.Get("_ClickAddCard");
					expLabel.transform.localScale = new Vector3(35f, 35f, 1f);
					expLabel.transform.localPosition = new Vector3(45f, 2f, -39f);
					// An empty slot holds no card, so any running countdown is stopped.
					remainTimeCom.StopCounting();
					timeUpAniCom.Stop();
					break;
				case State.notOpen:
					backGround.spriteName = "item_shop_";
					titleLabel.transform.localScale = UIInfo.closeToZero;
					timeTf.localScale = UIInfo.closeToZero;
					cardLevLabel.transform.localScale = UIInfo.closeToZero;
					cardLevBg.transform.localScale = UIInfo.closeToZero;
					UIAtlasManager.Instance().SetIconSprite(iconSprite, 13);
					iconSprite.MakePixelPerfect();
					chainTf.localScale = Vector3.one;
					expLabel.transform.localScale = new Vector3(35f, 35f, 1f);
					expLabel.transform.localPosition = new Vector3(45f, 2f, -39f);
					expLabel.text = Localization.instance.Get("_ClickToOpen");
					timeUpAniCom.Stop();
					break;
				default:
					break;
			}
		}
	}
	
	public void Init(Ret_CardsGetCulCards.nest_data.nest_cardInfo data)
	{
		// cardId must come first because it sets needCulTime, which the remainTime setter divides
		// by.
		cardId = data.id;
		getExp = data.getExp;
		remainTime = (int)(data.finishTime - CardGame.ToSrvTimeStamp(System.DateTime.Now));
		// This reads back the clamped and rounded value, so a finish time 10 seconds away rounds
		// to 0 and the slot opens already finished.
		if (remainTime <= 0)
		{
			state = State.trainingFinish;
		}
		else
		{
			state = State.training;
		}
	}
	
	public void Init(Ret_CardsStartCulCard.nest_data data)
	{
		cardId = data.cardId;
		getExp = data.getExp;
		// Same flow as the other card overload, for the reply that starts a cultivation.
		remainTime = (int)(data.finishTime - CardGame.ToSrvTimeStamp(System.DateTime.Now));
		if (remainTime <= 0)
		{
			state = State.trainingFinish;
		}
		else
		{
			state = State.training;
		}
	}
	
	public void Init(State state)
	{
		this.state = state;
	}
	
	void Awake()
	{
		// Awake must run before any Init or state change, since remainTime and the state setter
		// both use remainTimeCom.
		timeLabelScale = remainTimeLabel.transform.localScale;
		expLabelScale = expLabel.transform.localScale;
		levLabelScale = cardLevLabel.transform.localScale;
		remainTimeCom = remainTimeLabel.GetComponent<CountDownControl>();
		// When the countdown ends the slot switches itself to trainingFinish, then tells the owner
		// through finishCallBack if one is set.
		remainTimeCom.Callback = delegate {
			this.state = State.trainingFinish;
			if (finishCallBack != null)
			{	
				finishCallBack(gameObject);
			}
		};
	}
	
	void OnEnable()
	{
		// Restarts the finished-state animation when a finished slot is shown again.
		if (state == State.trainingFinish)
		{
			timeUpAniCom.Play();
		}
	}
	
	private int needCulTime;
	
	#region 选中效果
	private bool mSelected = false;
	public bool selected
	{
		get
		{
			return mSelected;
		}
		set
		{
			mSelected = value;
			if (selectEffectSprite != null)
			{
				// When deselected, the effect sprite is both disabled and scaled to near zero.
				if (value)
				{
				selectEffectSprite.enabled = true;
				selectEffectSprite.transform.localScale = new Vector3(522f, 177f, 1f);
				}
				else
				{
				selectEffectSprite.enabled = false;
				selectEffectSprite.transform.localScale = UIInfo.closeToZero;
				}
			}
		}
	}
	public UISprite selectEffectSprite;
	#endregion
	
	public UIEventListener.VoidDelegate callback
	{
		set
		{
			UIEventListener.Get(btnTf.gameObject).onClick = delegate(GameObject go){
				// Empty slots play a different sound from filled or locked ones, then the owner's
				// handler runs with the clicked object.
				if (state == State.empty)
				{
					SoundManager.Instance().PlaySound("PaneShow");
				}
				else
				{
					SoundManager.Instance().PlaySound("BtnClick");
				}
				value(go);
			};
		}
	}
	
	public UIEventListener.VoidDelegate finishCallBack
	{
		// Write-only from outside; only the countdown callback set in Awake reads it.
		private get;
		set;
	}
}
