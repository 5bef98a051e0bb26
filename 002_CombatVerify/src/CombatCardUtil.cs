/*
 * Computes horizontal card centers in view coordinates with 80-unit slots. CalCardXPos puts slot
 * id at 40 + 80·id from the left edge. CalShrinkCardXPos packs cards at half spacing back from
 * slot 11. CalThrowedCardXpos centers sum cards across the view.
 */
using UnityEngine;

internal class CombatCardUtil  {

	public static float CalCardXPos(int id) {
		if(id == 0) {
			return -UIInfo.ViewWidth/2 + (id+1) * 80f/2f;
		}
		return -UIInfo.ViewWidth/2 + (id * 80f) + 40f ;
	}
	
	// 伸出手牌
	public static float CalShrinkCardXPos(int id) {
		if(id == 11) {
			return UIInfo.ViewWidth/2 - 40f;
		}
		return CalCardXPos(11) - (11-id) * 80f/2f;
	}
	
	// 一个个扔出去的牌
	public static float CalThrowedCardXpos(int order, int sum) {
		float contentWidth = 80f * (sum-1) + 80f;
		float leftMarign = UIInfo.ViewWidth - contentWidth;
		float x = -UIInfo.ViewWidth/2f + leftMarign/2f;
		return x + 40f + 80f*order;
	}


}
