/*
 * Drives one combat card in the hand and the selection gestures shared by all cards. Static lists
 * link the cards. A press greys the pressed card, dragging greys the sibling cards swept under the
 * pointer, and release toggles the selection of every greyed card, up to five. Dragging a selected
 * card upward past the threshold with exactly five selected calls playAction. Init leaves a card
 * deactivated, so Activate must be called before it reacts to input. The thrown cards go back to
 * the prototype pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CombatCardControl : MonoBehaviour {

	public enum State {
		Noraml,
		Grey,
		HighLight,
	}
	
	/// <summary>
	/// A play needs exactly this many selected cards. A card beyond it is refused with a shake and
	/// a warning.
	/// </summary>
	public const int MaxSelectedNum = 5;
	public const float AnimTime = 0.5f;

	const int CardWidth = 101;
	const int CardHeight = 128;

	const int PositionTweenFrom =60;
	const int PositionTweenTo = 90;

	const int SampleNum = 6;

	const int RestrictX = 420;
	const int RestrictY = 120;

	public UISprite bgSprite;

	public UISprite typeSprite;
	public UISprite valueSprite1;
	public UISprite valueSprite2;

	public PositionControl positionControl;
	public RotationControl rotationControl;
	public bool isPlayer;

	public int mType;
	public int mValue;
	public int mIndex;

	/// <summary>
	/// These lists are static, so every card sees the same lists. selectedCardList persists across
	/// gestures, while greyCardList covers only one press, drag and release.
	/// </summary>
	public static List<CombatCardControl> selectedCardList = new List<CombatCardControl>();
	public static List<CombatCardControl> greyCardList = new List<CombatCardControl>();

	/// <summary>
	/// These are shared by every card. clickAction fires after each release, and playAction fires
	/// when the selected cards are dragged up to be played.
	/// </summary>
	public static UIEventListener.VoidDelegate clickAction;
	public static UIEventListener.VoidDelegate playAction;

	public bool active;
	public bool mSelected;

	Vector3 mPrePosition;
	Vector3 mPrevMousePosition;
	bool mPressed = false;
	/// <summary>
	/// dragOffset sums the vertical drag deltas of the current gesture. A play or refusal triggers
	/// once it exceeds dragThreshold.
	/// </summary>
	public float dragOffset = 0f;
	public float dragThreshold = 200f;	

	State mPreState;
	State mState;

	public bool enableDrag = false;

	public void Shake() {
		rotationControl.Play(true);
	}
	
	/// <summary>
	/// The type and value setters pick the sprites and colors. Deactivate leaves the card ignoring
	/// presses and drags until Activate.
	/// </summary>
	public void Init(bool isPlayer,Poker data) {
		this.isPlayer = isPlayer;
		type = data.CardType;
		value = data.CardValue;
		Deactivate();
	}

	/// <summary>
	/// Types 0 to 4 pick a sprite and a pair of colors. Any other type keeps the previous sprite
	/// and colors, though MakePixelPerfect still runs.
	/// </summary>
	public int type {
		set { 
			mType = value;
			switch(mType) {
			case 0:
				typeSprite.spriteName = "sword";
				typeSprite.color = new Color32(84,150,155,255);
				valueSprite1.GetComponent<UISprite>().color = new Color32(46,96,98,255);
				valueSprite2.GetComponent<UISprite>().color = new Color32(46,96,98,255);
				break;
			case 1:
				typeSprite.spriteName = "bow";
				typeSprite.color = new Color32(220,142,30,255);				
				valueSprite1.GetComponent<UISprite>().color = new Color32(156,92,1,255);
				valueSprite2.GetComponent<UISprite>().color = new Color32(156,92,1,255);
				break;
			case 2:
				typeSprite.spriteName = "staff";
				typeSprite.color = new Color32(182,95,139,255);
				valueSprite1.GetComponent<UISprite>().color = new Color32(170,43,110,255);
				valueSprite2.GetComponent<UISprite>().color = new Color32(170,43,110,255);
				break;
			case 3:
				typeSprite.spriteName = "book";
				typeSprite.color = new Color32(100,161,44,255);
				valueSprite1.GetComponent<UISprite>().color = new Color32(65,115,20,255);
				valueSprite2.GetComponent<UISprite>().color = new Color32(65,115,20,255);
				break;
			case 4:
				typeSprite.spriteName = "dragon";
				typeSprite.color = Color.white;
				valueSprite1.GetComponent<UISprite>().color = new Color32(114,11,0,255);
				valueSprite2.GetComponent<UISprite>().color = new Color32(114,11,0,255);
				break;
			}
			typeSprite.MakePixelPerfect();
		}
		get {
			return mType;
		}
	}
	
	public int value {
		set { 
			mValue = value;
			// A value of 1 is only logged. Values 11 to 14 use the J, Q, K and A sprites, and any
			// other value uses its decimal text as the sprite name.
			if(mValue == 1) {
				Debug.LogError("error");
			}
			if(mValue == 11) {
				valueSprite1.spriteName = "J";
				valueSprite2.spriteName = "J";
			}
			else if(mValue == 12) {
				valueSprite1.spriteName = "Q";
				valueSprite2.spriteName = "Q";
			}
			else if(mValue == 13) {
				valueSprite1.spriteName = "K";
				valueSprite2.spriteName = "K";
			}
			else if(mValue == 14){
				valueSprite1.spriteName = "A";
				valueSprite2.spriteName = "A";
			}
			else{
				valueSprite1.spriteName = mValue.ToString();
				valueSprite2.spriteName = mValue.ToString();
			}
			valueSprite1.MakePixelPerfect();
			valueSprite2.MakePixelPerfect();
		}
		get {
			return mValue;
		}
	}

	// 设置几张牌，决定位置動畫
	public int index {
		// Each card takes two depth layers. Index 3 draws its background at 6 and its symbols at
		// 7, which is above index 2's symbols at 5. FindChild also relies on index to map a
		// pointer x to a card.
		set { // 实际图层 = 2* value +1
			mIndex = value;
			bgSprite.depth = value * 2;
			valueSprite1.depth = value * 2 +1;
			valueSprite2.depth = value * 2 +1;
			typeSprite.depth = value * 2 + 1;
		}
		get {
			return mIndex;
		}
	}

	/// <summary>
	/// The target is x = 40 + 80·index at y 60, so index 2 lands at x 200. The card starts 130
	/// units lower, at y -70, and eases up over 0.5 s.
	/// </summary>
	public void PlayAppearAnimation() {
		Vector3 v = new Vector3(40f, PositionTweenFrom);
		Vector3 realV = v;
		realV.x = 40 + index * 80;
		Vector3 originV = realV;
		originV.y -= 130f;
		transform.localPosition = originV;

		Prime31.GoKitLite.GoKitLite.instance.localPositionTo(transform, 0.5f, realV, 0f, GoKitLiteEasing.Exponential.EaseOut);
	}

	// 牌的动画
	public void PlayMoveAnimation() {
		// This uses the same target as the appear animation but tweens from wherever the card
		// currently is.
		Vector3 v = new Vector3(40f, PositionTweenFrom);
		Vector3 realV = v;
		realV.x = 40 + index * 80;
		Prime31.GoKitLite.GoKitLite.instance.localPositionTo(transform, 0.5f, realV, 0f, GoKitLiteEasing.Exponential.EaseOut);
	}
	
	/// <summary>
	/// The collider is disabled so the card no longer takes input. The num cards are centered with
	/// a width of 101 each, so the first left edge is -101·num/2. With num 5 the edge is -252.5,
	/// index 0 centers at -202 and index 4 at 202. The card moves to y 0 and then chains a scale
	/// tween toward UIInfo.closeToZero.
	/// </summary>
	public void PlayThrowOutAnimation(int index, int num) {
		collider.enabled = false;
		float contentWidth = CardWidth * (num-1) + CardWidth;
		float leftMarign = UIInfo.ViewWidth - contentWidth;
		float x = -UIInfo.ViewWidth/2f + leftMarign/2;
		float fromXpos = x + 50.5f + CardWidth*index;

		Vector3 to;
		to = new Vector3();
		to.x = fromXpos;
		transform.parent = UIInfo.Instance().tempNode.transform;
		Prime31.GoKitLite.GoKitLite.instance.localPositionTo(transform, 0.5f, to, 0f, GoKitLiteEasing.Exponential.EaseOut).next(
			Prime31.GoKitLite.GoKitLite.TweenType.scaleTo, 1f, UIInfo.closeToZero, 0.2f, GoKitLiteEasing.Exponential.EaseOut				
			);
		UICoroutineManager.Instance().StartCoroutine(PutBackToCache(1.8f));		
	}
	
	/// <summary>
	/// This undoes what the throw changed before the card is pooled. It hides the card, deselects
	/// it (which also runs the lowering tween), re-enables the collider and restores the scale.
	/// </summary>
	IEnumerator PutBackToCache(float delay) {
		yield return new WaitForSeconds(delay);
		NGUITools.SetActive(gameObject, false);
		selected = false;
		gameObject.GetComponent<Collider>().enabled = true;
		gameObject.transform.localScale = Vector3.one;
		UIPrototypeManager.Instance().ReturnGameObject(E_PrototypeType.Combat_Card, gameObject);
		yield break;
	}
	
	public void Activate() {
		active = true;
		UIEventListener.Get(gameObject).onDrag = DragAction;
		UIEventListener.Get(gameObject).onPress = PressAction;
	}

	public void Deactivate() {
		active = false;
		// The handlers are replaced with do-nothing delegates rather than removed.
		UIEventListener.Get(gameObject).onPress = UIEventListenerExtension.NullBoolDelegate;
		UIEventListener.Get(gameObject).onDrag = UIEventListenerExtension.NullVectorDelegate;
	}
	
	/// <summary>
	/// The setter only moves the card between y 60 and y 90 and does not touch selectedCardList.
	/// Callers keep the list in step.
	/// </summary>
	public bool selected {
		set { 
			mSelected = value;
			if(value) {
				positionControl.from = new Vector3(0f, PositionTweenFrom);
				positionControl.to = new Vector3(0f, PositionTweenTo);
				positionControl.Play(true);
			}
			else {
				positionControl.from = new Vector3(0f, PositionTweenTo);
				positionControl.to = new Vector3(0f, PositionTweenFrom);
				positionControl.Play(true);
			}
		}
		get {
			return mSelected;
		}
	}

	/// <summary>
	/// The gameObject parameter is the object that raised the event. enabled is this component's
	/// own flag.
	/// </summary>
	public void PressAction(GameObject gameObject, bool pressed) {
		if(enabled && NGUITools.GetActive(gameObject)) {
			if(pressed) {
				dragOffset = 0f;
				enableDrag = true;
				greyCardList.Clear();
				greyCardList.Add(this);
				state = State.Grey;
				// The pointer position is taken relative to this card. The drag sweep interpolates
				// from this position.
				mPrePosition = NGUIToolsExt.GetRelativeMousePosition(UIInfo.Instance().D2UICamera, transform);
			}
			else {
				// Already selected cards are deselected and removed. Unselected cards are added
				// while there is room. For example, with four selected and three more greyed, the
				// first fills the hand and all five shake, and the other two each cause a shake
				// and a warning.
				foreach(CombatCardControl cardCom in greyCardList) {
					cardCom.state = State.Noraml;
					if(cardCom.selected) {
						cardCom.selected = false;
						selectedCardList.Remove(cardCom);
					}
					else {
						if(selectedCardList.Count < MaxSelectedNum) {
							cardCom.selected = true;
							selectedCardList.Add(cardCom);
							if(selectedCardList.Count == MaxSelectedNum) {
								foreach(CombatCardControl ccc in selectedCardList) {
									ccc.Shake();
								}
							}
						}
						else {
							Shake();
							MessageBox.ShowWarningMessage(Localization.instance.Get("m_CanPickCardNum"));
						}
					}
				}	
				// clickAction runs after the gesture's grey list is emptied, whether or not the
				// selection changed.
				greyCardList.Clear();
				if(clickAction != null) {
					clickAction(gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// mPreState stores the state just before this change. DragAction reapplies it to the grey
	/// cards when a play happens.
	/// </summary>
	public State state {
		get {
			return mState;
		}
		set {
			mPreState = state;
			mState = value;
			switch(value) {
			case State.Noraml:
				bgSprite.color = Color.white;
				// Reassigning type to itself reruns its setter. This restores the type colors that
				// HighLight overrode.
				type = type;
				break;
			case State.Grey:
				bgSprite.color = Color.grey;
				type = type;
				break;
			case State.HighLight:
				bgSprite.color = Color.black;
				// Only types 0 to 3 get highlight colors. Type 4 keeps its current colors against
				// the black background.
				switch(type) {
				case 0:
					typeSprite.color = new Color32(0,237,255,255);
					valueSprite1.GetComponent<UISprite>().color = new Color32(0,237,255,255);
					valueSprite2.GetComponent<UISprite>().color = new Color32(0,237,255,255);
					break;
				case 1:
					typeSprite.color = new Color32(255,150,0,255);			
					valueSprite1.GetComponent<UISprite>().color = new Color32(255,150,0,255);
					valueSprite2.GetComponent<UISprite>().color = new Color32(255,150,0,255);
					break;
				case 2:
					typeSprite.color = new Color32(255,0,129,255);
					valueSprite1.GetComponent<UISprite>().color = new Color32(255,0,129,255);
					valueSprite2.GetComponent<UISprite>().color = new Color32(255,0,129,255);
					break;
				case 3:
					typeSprite.color = new Color32(113,255,0,255);
					valueSprite1.GetComponent<UISprite>().color = new Color32(113,255,0,255);
					valueSprite2.GetComponent<UISprite>().color = new Color32(113,255,0,255);
					break;
				}
				break;
			}
		}
	}
	
	/// <summary>
	/// Drags are ignored entirely while the combat guide is active.
	/// </summary>
	public void DragAction(GameObject gameObject, Vector2 delta) {
		if(GuideRouter.isActive && GuideRouter.Instance().guider is Guider_Combat) {
			return;
		}
		if(enabled &&
		   enableDrag &&
		   NGUITools.GetActive(gameObject)
		   ) {			
			if(selected) {
				if(selectedCardList.Count == MaxSelectedNum) {
					// Positive y deltas push the offset toward the threshold and negative ones
					// pull it back. Only a net upward drag of more than 200 units counts.
					dragOffset += delta.y;
					if(dragOffset > dragThreshold) {
						if(GuideRouter.isActive && GuideRouter.Instance().guider is Guider_Combat) {
							return;
						}
						if(playAction != null) {
							foreach(CombatCardControl cardCom in greyCardList) {
								// Every grey card gets this card's previous state, not its own.
								cardCom.state = mPreState;
							}
							greyCardList.Clear();
							playAction(this.gameObject);
							Deactivate();
							dragOffset = 0f;
							enableDrag = false;
							// Only the list is cleared here. The cards keep their selected flag,
							// and only this card is deactivated.
							selectedCardList.Clear();
							return;
						}
					}
				}
				else if(selectedCardList.Count < MaxSelectedNum)  {
					dragOffset += delta.y;
					if(dragOffset > dragThreshold) {
						foreach(CombatCardControl ccc in selectedCardList) {
							ccc.Shake();
						}
						// Turning off enableDrag stops further checks until the next press resets
						// it.
						enableDrag = false;
						dragOffset = 0f;
						MessageBox.ShowWarningMessage(Localization.instance.Get("m_CannotThrowCards"));
					}
				}
				else {
					Debug.LogError(Localization.instance.Get("m_CannotPickCardMore"));
				}
			}	

			Vector3 mouseV = NGUIToolsExt.GetRelativeMousePosition(UIInfo.Instance().D2UICamera, transform);
			// The pointer must be inside the card row, between 0 and 420 in x and between 0 and
			// 120 in y relative to this card.
			if(mouseV.x < RestrictX && mouseV.x > 0 && mouseV.y < RestrictY && mouseV.y > 0f) {
				Vector3 gap = mouseV - mPrePosition;
				// Five evenly spaced points between the previous and current pointer positions
				// catch cards that a fast drag would skip. For example, x moving from 30 to 280
				// gives points 80, 130, 180, 230 and 280, which map to indices 1, 1, 2, 2 and 3.
				Vector3 step = gap/(SampleNum-1);
				for(int i=0;i<SampleNum-1;i++) {
					Vector3 mi = mPrePosition + step*(i+1);
					CombatCardControl ccc = FindChild((int)(mi.x/80));
					// Cards that are already grey are skipped, so each card enters greyCardList
					// once. This card was added at press time.
					if(ccc != null && ccc != this) {
						if(ccc.state != State.Grey) {
							ccc.state = State.Grey;
							greyCardList.Add(ccc);
						}
					}
				}
			}
			// This is updated even when the pointer is outside the row, so the next sweep starts
			// from the real position.
			mPrePosition = mouseV;
		}
	}

	/// <summary>
	/// This is a linear search of the siblings by index and returns null when none matches. Every
	/// sibling must carry a CombatCardControl.
	/// </summary>
	CombatCardControl FindChild(int index) {
		for(int i=0;i<transform.parent.childCount;i++) {
			GameObject go = transform.parent.GetChild(i).gameObject;
			CombatCardControl childCom = go.GetComponent<CombatCardControl>();
			if(childCom.index == index) {
				return childCom;
			}
		}
		return null;
	}
}
