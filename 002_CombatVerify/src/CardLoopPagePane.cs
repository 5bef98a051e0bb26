/*
 * Shows a list of card ids as a looping pager of three page slots, with eight cards per page;
 * subclasses choose the ids and build, fill and pool the card objects. Show runs Init, which
 * resets the panel and recycles old cards. Init then lets the subclass refill mCardIds through
 * FilterCards, works out the page count, and fills the three slots around mPageIndex. With three
 * or more pages only three pages of objects exist, so PressUpCallback refills an outer slot with
 * the page it now stands for. Hide stores the page being viewed for the next Show.
 */
using UnityEngine;
using System.Collections.Generic;

class CardLoopPagePane : UIPane{
	
	/// <summary>
	/// Prefab path handed to the UIPane base constructor.
	/// </summary>
	private const string path = "GUI2.0/Prefabs/CardSystem/CardStoreContentPane";
	
	public UIEventListener.VoidDelegate cardClickCallback;
	protected UIEventListener.VoidDelegate mCallback;
	
	protected UILoopPagePanel mLoopPagePanel;
	
	/// <summary>
	/// Equals the card count divided by eight, rounded up; set by InitPageNum.
	/// </summary>
	protected int mPageNum;	//页数
	
	protected Transform mPage0Tf;
	protected Transform mPage1Tf;
	protected Transform mPage2Tf;

	/// <summary>
	/// Page the pane opens on; saved by Hide and clamped to the last page in InstantiateCards.
	/// </summary>
	protected int mPageIndex;
	/// <summary>
	/// Card ids in display order; id i belongs to page i / 8.
	/// </summary>
	protected List<int> mCardIds = new List<int>();
	
	public CardLoopPagePane() : base(path){
		// LoopPanel is found under centerTweenTf; the slot transforms cached below are fetched
		// again in InitLoopPagePanel and read fresh in PressUpCallback.
		mLoopPagePanel = centerTweenTf.FindChild("LoopPanel").GetComponent<UILoopPagePanel>();
		
		mPage0Tf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE0);
		mPage1Tf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE1);
		mPage2Tf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE2);
		
		mLoopPagePanel.pressUpCallback = PressUpCallback;
	}

	/// <summary>
	/// Runs only with at least three pages. A true direction refills the PAGE2 slot and false
	/// refills the PAGE0 slot, using the page index that slot's UILoopPageContent now holds. An
	/// index past the last page or below zero leaves the slot as it is. This depends on every slot
	/// holding eight children, which InstantiateCards ensures in this case.
	/// </summary>
	private void PressUpCallback(GameObject go,bool direction){
		if(mPageNum >= 3){
			Transform pageTf;
			UILoopPageContent loopPageContent;
			int pageIndex;
			if(direction == true){
				pageTf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE2);
				loopPageContent = pageTf.GetComponent<UILoopPageContent>();
				pageIndex = loopPageContent.pageIndex;
				if(pageIndex > mPageNum -1)
					return;
			}else{
				pageTf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE0);
				loopPageContent = pageTf.GetComponent<UILoopPageContent>();
				pageIndex = loopPageContent.pageIndex;
				if(pageIndex < 0)
					return;				
			}
			// Example with 20 cards and three pages: pageIndex 2 gives begin 16 and end 20, so
			// four children are filled and j ends at 4; pageIndex 1 gives 8 to 16.
			int begin = 8 * pageIndex;
			int end = (pageIndex == mPageNum -1) ? mCardIds.Count : 8 *(pageIndex+1);
			int j = 0;
			for(int i = begin; i < end; i++){
				GameObject curGo = pageTf.GetChild(j).gameObject;
				InitCard(curGo,mCardIds[i]);
				j++;
			}
		
			for(int i = j; i < 8; i++){	//让多余的佣兵本质显示空卡牌对象，否则的话会导致错位		
				GameObject curGo = pageTf.GetChild(i).gameObject;
				// In the example, children 4 to 7 are shrunk and made unclickable; InitCard
				// restores their scale when the slot is refilled.
				curGo.transform.localScale = UIInfo.closeToZero;
				UIEventListener.Get(curGo).onClick = UIEventListenerExtension.NullVoidDelegate;
			}
		}
	}
	

	
	
	
	/// <summary>
	/// Subclass hooks: InitCard refills an existing object, FilterCards rebuilds mCardIds,
	/// CreateCard(id) returns a filled pooled card, CreateCard() returns a blank placeholder, and
	/// RecycleCardGameobject pools an object. The base versions do nothing or return null.
	/// </summary>
	protected virtual void InitCard(GameObject go,int timeId){
		
	}
	
	protected virtual void FilterCards(){
		
	}
	
	protected virtual GameObject CreateCard(int timeId){
		return null;
	}
	
	protected virtual GameObject CreateCard(){
		return null;
	}
	
	protected virtual void RecycleCardGameobject(GameObject go){
	}


	/// <summary>
	/// Parents card objects into the three slots according to mPageNum and mPageIndex, then calls
	/// InitPages with the page index held by slot 0.
	/// </summary>
	protected void InstantiateCards(){
		switch(mPageNum){
		case 0:
			break;
		// One page: every card goes into the middle slot with no placeholders, and -1 puts slot 0
		// before page 0.
		case 1:	
			//只需要实例化一页
			foreach(int timeId in mCardIds){
				GameObject go = CreateCard(timeId);
				go.transform.parent = mPage1Tf;
			}
			mLoopPagePanel.InitPages(-1);
			break;
			
		// Two pages: mPageIndex is clamped to 1. Page 0 fills slots 1 and 2; page 1 fills slots 0
		// and 1, with InitPages(0). The second page holds only the leftover cards, not padding.
		case 2:
			//需要实例化两页
			if(mPageIndex > 1)
				mPageIndex = 1;
			switch(mPageIndex){
			case 0:
				for(int i = 0; i < 8 ; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage1Tf;
				}
				for(int i = 8; i < mCardIds.Count; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage2Tf;
				}
				mLoopPagePanel.InitPages(-1);
				break;
			case 1:
				for(int i = 0; i < 8 ; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage0Tf;
				}
				for(int i = 8; i < mCardIds.Count; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage1Tf;
				}
				mLoopPagePanel.InitPages(0);
				break;				
			}


			break;
		// Three or more pages: each slot gets exactly eight children, padded with blanks.
		default:
			if(mPageIndex > mPageNum - 1)
				mPageIndex = mPageNum - 1;
			// First page: slot 0 gets eight blanks standing for page -1, then ids 0 to 15 fill
			// slots 1 and 2; three pages mean at least 17 ids, so this stays in range.
			if(mPageIndex == 0){
				for(int i = 0; i < 8 ; i++){
					GameObject go = CreateCard();
					go.transform.parent = mPage0Tf;
				}
				for(int i = 0; i < 8; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage1Tf;
				}
				for(int i = 8; i < 16; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage2Tf;
				}				
			}else if(mPageIndex == mPageNum -1){
				for(int i = (mPageIndex-1)*8 ; i < mPageIndex*8 ; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage0Tf;					
				}
				int left = mCardIds.Count % 8;
				if(left == 0)
					left = 8;	//刚好是整数
				for(int i = mPageIndex*8 ; i < mPageIndex*8+left ; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage1Tf;					
				}
				for(int i = mPageIndex*8+left; i < (mPageIndex+1)*8; i++){
					GameObject go = CreateCard();
					go.transform.parent = mPage1Tf;
				}
				for(int i = 0; i < 8; i++){
					GameObject go = CreateCard();
					go.transform.parent = mPage2Tf;
				}
			}else{
				for(int i = (mPageIndex-1)*8 ; i < mPageIndex*8 ; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage0Tf;					
				}
				
				for(int i = mPageIndex*8 ; i < (mPageIndex+1)*8 ; i++){
					GameObject go = CreateCard(mCardIds[i]);
					go.transform.parent = mPage1Tf;					
				}
				// When the next page is the last one, slot 2 is padded the same way; otherwise it
				// is another full page.
				if(mPageIndex+1 == mPageNum -1){
					int left = mCardIds.Count % 8;
					if(left == 0)
						left = 8;	//刚好是整数
					for(int i = (mPageIndex+1)*8 ; i < (mPageIndex+1)*8+left ; i++){
						GameObject go = CreateCard(mCardIds[i]);
						go.transform.parent = mPage2Tf;					
					}
					for(int i = (mPageIndex+1)*8+left; i < (mPageIndex+2)*8; i++){
						GameObject go = CreateCard();
						go.transform.parent = mPage2Tf;
					}
				}else{
					for(int i = (mPageIndex+1) * 8; i < (mPageIndex+2)*8; i++){
						GameObject go = CreateCard(mCardIds[i]);
						go.transform.parent = mPage2Tf;					
					}		
				}
			}
			// Slot 0 holds page mPageIndex - 1.
			mLoopPagePanel.InitPages(mPageIndex-1);
			break;
		}
	}
	
	//这里的ClearPages只是回收卡牌，不会回收pane
	public void ClearPages(){
		// Children are walked from last to first so the remaining indexes stay valid if pooling
		// detaches a card from its page.
		NGUITools.SetActive(mPage0Tf.gameObject,false);
		NGUITools.SetActive(mPage1Tf.gameObject,false);
		NGUITools.SetActive(mPage2Tf.gameObject,false);
		
		int count=mPage0Tf.childCount;
		for(int i = count; i > 0; i--){
			Transform t = mPage0Tf.GetChild(i-1);
			RecycleCardGameobject(t.gameObject);
		}
		
		count=mPage1Tf.childCount;
		for(int i = count; i > 0; i--){
			Transform t = mPage1Tf.GetChild(i-1);
			RecycleCardGameobject(t.gameObject);
		}	
		
		count=mPage2Tf.childCount;
		for(int i = count; i > 0; i--){
			Transform t = mPage2Tf.GetChild(i-1);
			RecycleCardGameobject(t.gameObject);
		}
	}
	
		
	/// <summary>
	/// After InitPosition the cached slot fields are re-read so they match what the panel now
	/// returns for each slot.
	/// </summary>
	private void InitLoopPagePanel(){
		mLoopPagePanel.InitPosition();
		mPage0Tf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE0);
		mPage1Tf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE1);
		mPage2Tf = mLoopPagePanel.GetPageTransform((int)E_NewPageIndex.PAGE2);
	}
	
	/// <summary>
	/// Rounds up: 16 ids give 2 pages, 17 give 3, and none give 0 with maxPageIndex -1.
	/// </summary>
	protected void InitPageNum(){
		if(mCardIds.Count % 8 == 0)
			mPageNum = mCardIds.Count/8;
		else
			mPageNum = mCardIds.Count/8 + 1;
		mLoopPagePanel.maxPageIndex = mPageNum -1;
	}	
	
	private void Init(){
		
		// Order matters: cards are recycled before FilterCards replaces mCardIds, and the page
		// count must exist before InstantiateCards.
		InitLoopPagePanel();
		
		ClearPages();
		
		FilterCards();
		InitPageNum();		
		InstantiateCards();
	}
	
	public override void Show(){	

		Init();		
		base.Show();
		// The grids are repositioned only after Init has parented the new cards.
		mPage0Tf.GetComponent<UIGrid>().ForceReposition();
		mPage1Tf.GetComponent<UIGrid>().ForceReposition();
		mPage2Tf.GetComponent<UIGrid>().ForceReposition();
	}
	
	public override void Hide(){
		// Saved so the next InstantiateCards starts from the page last viewed, unless FilterCards
		// resets it.
		mPageIndex = mLoopPagePanel.currentPageIndex;
		base.Hide();
	}
	
	public override void HideAndClean(){
		base.HideAndClean();
	}
}
