/*
 * Monthly login-reward pane. Init lays the month's reward list over four pages of five slots,
 * marks days before haveloginDay as collected and remembers today's slot. Show then plays an intro
 * that syncs the page dots, runs today's slot animation and only afterwards enables the enter
 * button. The background collider stays enabled for the length of the intro.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LoginRewardPane : UIPane {
		private const string path = "GUI2.0/Prefabs/Gadgets/LoginRewardPane";
		private UIPagePanel mPagePanel;
		private NavigateDotControl mNavigateDotCom;
		private Transform[] pageTfs = new Transform[4];
		private Collider mCollider;
		private ButtonControl EnterGameBtnCtrl;
		private LoginAwardControl curAwardItemCom;
		private mc_continual_login_award curAwardItemData;

		public LoginRewardPane() : base(path) {
				mPagePanel = centerTweenTf.FindChild("Content/Panel1").GetComponent<UIPagePanel>();
				// Keeps the navigation dots in step with the page the user dragged to.
				mPagePanel.onDragFinished = delegate() {
						mNavigateDotCom.lightIndex = mPagePanel.currentPageIndex;
				};
				pageTfs[0] = mPagePanel.transform.FindChild("Pages/Page1");
				pageTfs[1] = mPagePanel.transform.FindChild("Pages/Page2");
				pageTfs[2] = mPagePanel.transform.FindChild("Pages/Page3");
				pageTfs[3] = mPagePanel.transform.FindChild("Pages/Page4");

				mNavigateDotCom = centerTweenTf.FindChild("NavigateDot").GetComponent<NavigateDotControl>();
				mNavigateDotCom.Init(4);

				EnterGameBtnCtrl = centerTweenTf.FindChild("Button").GetComponent<ButtonControl>();
				EnterGameBtnCtrl.Deactivate();
				mCollider = go_pane.transform.FindChild("Bg").GetComponent<BoxCollider>();
		}
	
		public void Init(int curMonth, int haveloginDay){
				List<mc_continual_login_award> loginRewardList = DBManager.Instance().GetLoginRewardList(curMonth);
				for(int i=1; i<=loginRewardList.Count; i++){
						// Day i maps to page (i-1)/5, slot (i-1)%5, so day 7 lands in the second
						// slot of the second page. With four pages of five slots, the list can
						// hold at most 20 days.
						LoginAwardControl awardItemCom = pageTfs[(i-1)/5].GetChild((i-1)%5).GetComponent<LoginAwardControl>();
						mc_continual_login_award awardItemData = loginRewardList[i-1];

						if(i == haveloginDay){
								curAwardItemCom = awardItemCom;
								curAwardItemData = awardItemData;
						}
						// Days strictly before haveloginDay are shown as collected; day
						// haveloginDay itself is not, and it is the one animated on Show.
						bool isGet = i < haveloginDay ? true : false;
						// Only the first non-zero reward kind is shown, checked in the order
						// crystal, gold, reputation, then cards.
						if(awardItemData.giftCash>0){
								awardItemCom.Init(DropType.CRYSTAL, awardItemData.giftCash, i, isGet);
						}else if(awardItemData.gold>0){
								awardItemCom.Init(DropType.GOLD, awardItemData.gold, i, isGet);
						}else if(awardItemData.reputation > 0){
								awardItemCom.Init(DropType.REPUTATION, awardItemData.reputation, i, isGet);
						}else if(awardItemData.cards.Length > 0){
								// Cards are stored as id_count pairs joined by ';'. Only the first
								// pair is shown, and a pair that fails to parse leaves the slot
								// uninitialised.
								string[] cardStrList = awardItemData.cards.Split(';');
								string[] cardInfo = cardStrList[0].Split('_');
								int cardId, cardNum;
								if(int.TryParse(cardInfo[0], out cardId) && int.TryParse(cardInfo[1], out cardNum)){
										awardItemCom.Init(cardId, cardNum, i, isGet);
								}
						}
				}
				// Opens on today's page; day 6 opens the second page.
				mPagePanel.currentPageIndex = (haveloginDay-1)/5;
		}
		IEnumerator ShowAni(){
				mCollider.enabled = true;
				yield return new WaitForSeconds(0.5f);
				// Called directly so the dots match the page set in Init, since no drag has
				// happened yet.
				if(mPagePanel.onDragFinished != null)
						mPagePanel.onDragFinished();
				if(curAwardItemCom != null)
						yield return UICoroutineManager.Instance().StartCoroutine(curAwardItemCom.drawAni());
				yield return new WaitForSeconds(0.5f);
				EnterGameBtnCtrl.Activate ();
				mCollider.enabled = false;
		}

		public override void Show ()
		{
				base.Show ();
				UICoroutineManager.Instance().StartCoroutine(ShowAni());
		}
}
