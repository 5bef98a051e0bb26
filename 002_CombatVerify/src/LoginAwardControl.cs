/*
 * Fills one day cell of the login reward list. The reward is either a currency (gold, crystal,
 * reputation) or a card, and a claimed mark shows when it has already been drawn. day and
 * haveDrawed are write-only properties that update the day label and the mark's scale.
 */
using UnityEngine;
using System.Collections;

public class LoginAwardControl : MonoBehaviour {

	public UISprite haveDrawSprite;
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel numLabel;
	public UILabel dayLabel;
	
	public ScaleControl checkSymbCom;

	//已领处理
	public bool haveDrawed{
		set{
			// The claimed mark is shown by scaling it to a fixed size and hidden by scaling it to
			// closeToZero.
			if(value)
				haveDrawSprite.transform.localScale=new Vector3(77f,70f,1f);
			else
				haveDrawSprite.transform.localScale=UIInfo.closeToZero;
		}
	}

	public int day{
		set{
			dayLabel.text=string.Format("第{0}天",value);
		}
	}

	/// 奖励是类型
	public void Init( DropType dropType, int num,int day,bool haveDrawed){
		// These numbers are icon ids for SetIconSprite. Any other drop type keeps 0 and leaves
		// nameLabel unchanged.
		int spriteId=0;
		switch(dropType) {
		case DropType.GOLD:
			spriteId=10;
			nameLabel.text="金币";
			break;
		case DropType.CRYSTAL:	
			spriteId=13;
			nameLabel.text="水晶";
			break;
		case DropType.REPUTATION:
			spriteId=11;
			nameLabel.text="好友点数";
			break;
		}
		UIAtlasManager.Instance().SetIconSprite(iconSprite,spriteId);	//设置显示哪种奖品
		numLabel.text=num.ToString();
	
		this.day=day;
		this.haveDrawed=haveDrawed;
	}
	/// 奖励是卡牌对象
	public void Init(int baseCardId,int Lev,int day,bool haveDrawed){		
		// The card's base id serves directly as its icon id.
		UIAtlasManager.Instance().SetIconSprite(iconSprite,baseCardId);	//将显示的盒盖设置成相应卡牌的图片

		numLabel.text=string.Format("Lv.{0}",Lev);
		this.day=day;
		this.haveDrawed=haveDrawed;
		// The name comes from the database record for the card's type. Other types, or a failed
		// lookup, keep the old label text.
		CardType cardType=PlayerController.GetCardTypeByBaseId(baseCardId);
		switch(cardType){
			case CardType.UNIT:
				DB_BaseUnit unitData;
				if(DBManager.Instance().FindBaseUnitData(baseCardId,out unitData)){
					nameLabel.text=unitData.char_name;
				}
				break;
			case CardType.EQUIP:
			//如果是装备卡牌
				DB_BaseEquip euquipData;
				if(DBManager.Instance().FindBaseEquipData(baseCardId,out euquipData)){
					nameLabel.text=euquipData.name;
				}
				break;
			case CardType.MATERIAL:
			//如果是材料卡牌
				DB_BaseMaterial matData;
				if(DBManager.Instance().FindBaseMaterialData(baseCardId,out matData)){
					nameLabel.text=matData.name;
				}
				break;
		}
	}

    /// <summary>
    /// Coroutine that plays the check mark and then waits 0.5 seconds, so a caller yielding on it
    /// waits for the animation.
    /// </summary>
    public IEnumerator drawAni() {
        checkSymbCom.Play();
        yield return new WaitForSeconds(0.5f);
    }
}
