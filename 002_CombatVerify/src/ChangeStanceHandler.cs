/*
 * Drives one unit icon in a six-slot combat formation. Init fills in the icon, border, ring and
 * star sprites and decides whether the icon can be dragged. Play and Stop run its walk or drop
 * animation, and the press and drag callbacks let a player move the icon onto another slot. The
 * static gos array maps each slot index to an icon GameObject for all instances. Each instance's
 * posID must match its own index in that array, because a drop swaps both the array entries and
 * both posID values.
 */
using UnityEngine;
using GoKitLiteEasing;
using Prime31.GoKitLite;

public class ChangeStanceHandler : MonoBehaviour
{	
	/// <summary>
	/// Length in seconds of the walk clip that Play starts.
	/// </summary>
	public const float PlayTime = 3.0f;
	
	Vector3 prePosition;
	public int posID;
	
	public int originPosIndex; 
	
	int baseID;
	public UISprite iconSprite;
	public UISprite borderSprite;
	public UISprite bgSprite;
	public Transform btnTf;
	public UISprite ringSprite;	
	public UISprite starLevelSprite;
	public UIButton btnCom;	
	
	public AnimationControl animCom;
	/// <summary>
	/// Shared by every instance and indexed by slot in RoleStanceInfo.combatPlayerPos; its six
	/// entries match the six slots that the drop test scans.
	/// </summary>
	public static GameObject[] gos = new GameObject[6];
	
	public bool debugMode;
	
	public void Stop()
	{
		animCom.Stop();
	}
	
	public bool isPlayer;
	/// <summary>
	/// A player icon whose originPosIndex is 0 or less plays nothing. Every other icon starts after
	/// its own random delay of 0 to 0.5 seconds.
	/// </summary>
	public void Play()
	{
		if(isPlayer)
		{
			if(originPosIndex>0)
			{
				animCom.delay = Random.value*0.5f;
				animCom.clipName = "walk";
				animCom.duration = PlayTime;
				animCom.Play();	
			}
		}
		else
		{
			animCom.delay = Random.value*0.5f;
			animCom.clipName = "drop";
			animCom.duration = 0.5f;
			animCom.Play();
		}
	}
	
	public void WalkSound()
	{
		SoundManager.Instance().PlaySound("ArmyMarch");
	}
	
	public void DropSound()
	{
		SoundManager.Instance().PlaySound("MeetEnemy");
	}
	
	void OnGUI()
	{
		// Draws a 50x50 test button in the bottom-right corner only when debugMode is set;
		// pressing it plays a one-second walk.
		if(!debugMode)return;
		
		if (GUI.Button(new Rect(Screen.width-50, Screen.height-50, 50, 50), "Test")) {
			animCom.delay = Random.value*0.5f;
			animCom.clipName = "walk";
			animCom.duration = 1f;
			animCom.Play();	
		}
	}
	
	public void Init(bool isPlayer, int baseId, int promotionLevel)
	{		
		this.isPlayer = isPlayer;
		// Only a player icon holding a real unit (baseId nonzero) gets the press and drag
		// callbacks. Every other icon gets the null delegates, which overwrite any handlers
		// assigned by an earlier Init on the same listener.
		if(isPlayer && baseId != 0)
		{
			btnTf.localPosition = Vector3.zero;
			
			ringSprite.color = new Color32(0x00,0xa9,0xff,255);
			
			UIEventListener.Get(this.gameObject).onPress = PressCallBack;
			UIEventListener.Get(this.gameObject).onDrag = DragCallBack;
		}
		else
		{
			btnTf.localPosition = Vector3.zero;
			
			borderSprite.spriteName = "border_21";
			ringSprite.color = Color.black;
			
			UIEventListener.Get(this.gameObject).onPress = UIEventListenerExtension.NullBoolDelegate;
			UIEventListener.Get(this.gameObject).onDrag = UIEventListenerExtension.NullVectorDelegate;
		}
		
		if(baseId != 0)
		{
			transform.localScale = Vector3.one;
			
			UIAtlasManager.Instance().SetIconSprite(iconSprite, baseId);
			iconSprite.MakePixelPerfect();
			
			btnCom.enabled = true;
			bgSprite.alpha = 1f;
			borderSprite.alpha = 1f;
		}
		else
		{
			// An empty slot (baseId 0) shrinks the whole icon to UIInfo.closeToZero, disables the
			// button and dims the background and border to half alpha.
			transform.localScale = UIInfo.closeToZero;
			
			UIAtlasManager.Instance().SetIconSprite(iconSprite, 0);
			iconSprite.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
			
			btnCom.enabled = false;
			bgSprite.alpha = 0.5f;
			borderSprite.alpha = 0.5f;
		}
		
		// This runs after the branch above, so promotion levels 2 to 5 replace the border_21 set
		// there for non-player icons.
		this.promotionLevel = promotionLevel;
		
		DB_BaseUnit baseData;
		// When no base unit row is found, starLevel 0 hides the star sprite.
		if(DBManager.Instance().FindBaseUnitData(baseId, out baseData))
		{
			starLevel = baseData.star_level;
		}
		else
		{
			starLevel = 0;
		}
	}
	
	public int promotionLevel{
		set{
			// Levels 0 and 1 use border_21, and levels 2 to 5 append the level, so 3 gives
			// "border_23". Any other value leaves the border unchanged.
			switch(value)
			{
			case 0://NoPrmotion
			case 1://NoPrmotion
				borderSprite.spriteName = "border_21";
				break;
			case 2://promotionLevelLv1
			case 3://promotionLevelLv2
			case 4://promotionLevelLv3
			case 5://promotionLevelLv4
				borderSprite.spriteName = string.Format("border_2{0}", value);
				break;
			}
		}
	}
	
	public int starLevel{
		set{
			// A value of 0 hides the star by scaling it to 0.01, and 1 to 7 select "star_n", so 4
			// gives "star_4". Other values change nothing.
			switch(value)
			{
			case 0:
				starLevelSprite.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
				break;
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
				starLevelSprite.spriteName = string.Format("star_{0}", value);
				starLevelSprite.MakePixelPerfect();
				break;
			}
		}
	}
	
	public void PressCallBack(GameObject go, bool state)
	{
		// A press stores the position to restore; a release either snaps the icon to a slot or
		// sends it back.
		if(state)
		{
			prePosition = gameObject.transform.localPosition;
		}
		else
		{
			int i = 0;
			for(;i<6;i++)
			{
				// Each slot accepts a drop inside a 160 by 160 square centred on its coordinates,
				// that is up to 80 units off on either axis. The first slot in index order whose
				// square contains the icon wins.
				Rect rect = new Rect(RoleStanceInfo.combatPlayerPos[i,0]-80, RoleStanceInfo.combatPlayerPos[i,1]-80
					,160,160);
				if(rect.Contains(gameObject.transform.localPosition))
				{				
					gameObject.transform.localPosition = new Vector3(RoleStanceInfo.combatPlayerPos[i,0],RoleStanceInfo.combatPlayerPos[i,1],-20);
										
					// This swaps the icon with the slot's occupant. For example, this icon at slot
					// 2 dropped on slot 4 puts the other icon in gos[2] with posID 2 and this one
					// in gos[4] with posID 4, then tweens the other icon to slot 2 over 0.3
					// seconds. Dropping an icon on its own slot only snaps it into place.
					if(gos[i]!=null && i!=posID)
					{
						int prePosID = posID;
						
						GameObject tempGo = gos[posID];
						
						gos[posID] = gos[i];
						gos[posID].GetComponent<ChangeStanceHandler>().posID = posID;
						
						gos[i] = tempGo;
						gos[i].GetComponent<ChangeStanceHandler>().posID = i;
						
						GoKitLite.instance.localPositionTo(gos[prePosID].transform,0.3f,new Vector3(RoleStanceInfo.combatPlayerPos[prePosID,0],RoleStanceInfo.combatPlayerPos[prePosID,1],0),0f,Exponential.EaseOut);
					
						GameObject portraitSwapTemp = RoleStanceInfo.Instance().EditingPortaits[posID];
						if(RoleStanceInfo.Instance().EditingPortaits[i] != null)
						{
							RoleStanceInfo.Instance().EditingPortaits[posID] = RoleStanceInfo.Instance().EditingPortaits[i];
							RoleStanceInfo.Instance().EditingPortaits[i] = portraitSwapTemp;
						}
						else
						{
							RoleStanceInfo.Instance().EditingPortaits[posID] = null;
							RoleStanceInfo.Instance().EditingPortaits[i] = portraitSwapTemp;
						}
					}
					else if(gos[i] == null)
					{
						Debug.LogError("error");
					}
					break;
				}
			}
			// i reaches 6 only when no slot square contained the icon, so the icon returns to
			// where the press began.
			if(i==6)
			{
				gameObject.transform.localPosition = prePosition;						
			}
			
			draged = false;
		}
	}
	
	bool draged;
	public void DragCallBack(GameObject go, Vector2 delta)
	{
		// The icon follows the pointer, converted to UI local coordinates, and then steps 20 units
		// toward negative z, the same depth a snapped icon gets.
		gameObject.transform.localPosition = UIUtil.ScreenPosConvert(Input.mousePosition);
		
		gameObject.transform.Translate(0,0,-20);
		
		draged = true;
	}
}
