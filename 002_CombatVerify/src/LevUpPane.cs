/*
 * Shows the level-up screen after combat, with the new level, the old and new energy limits, and
 * the old and new card storage limits. Call InitUIInfo to fill the labels, SetCallback to supply
 * the close handler, then Show. Show places both change rows off screen and starts ShowAni.
 * ShowAni plays the effects, slides the rows in, and after a fixed wait closes the pane on its
 * own. Closing runs HideAni, which slides the rows out, calls the supplied handler, and then
 * cleans up the pane.
 */
using UnityEngine;
using System.Collections;

///升级界面
public class LevUpPane : UIPane
{
    const string path = "GUI2.0/Prefabs/CombatUI/LevUpPane";
    
    UILabel mUpLvToLabel;
    UILabel mEnergyFromLabel;
    UILabel mEnergyToLabel;
    UILabel mStoreFromLabel;
    UILabel mStoreToLabel;
    Transform mEnergyTf;
    Transform mStoreTf;
    
    ScaleControl LevUpAniCom;
    
    PositionControl mEnergyPosCom;
    PositionControl mStorePosCom;
    
    GameObject mGuangShuGo;
    ParticlesAnimationControl mGuangXiaoCom;
    ParticlesAnimationControl mShouGuangCom;
    
    BoxCollider mCollider;
    
    /// <summary>
    /// Set only by SetCallback. ShowAni calls it with no null check, so SetCallback must be called
    /// before Show.
    /// </summary>
    UIEventListener.VoidDelegate screenClickCallback;
    public LevUpPane()
        : base(path)
    {
        // Every child is found by path under the prefab, so these paths must match the LevUpPane
        // prefab hierarchy. The energy and store rows each hold From and To labels and a
        // PositionControl.
        mUpLvToLabel = centerTweenTf.FindChild("LevUp/LevNum").GetComponent<UILabel>();
        
        mEnergyTf = centerTweenTf.FindChild("Change/Energy").transform;
        mStoreTf = centerTweenTf.FindChild("Change/Store").transform;
        
        mEnergyFromLabel = mEnergyTf.FindChild("From").GetComponent<UILabel>();
        mEnergyToLabel = mEnergyTf.FindChild("To").GetComponent<UILabel>();
        mStoreFromLabel = mStoreTf.FindChild("From").GetComponent<UILabel>();
        mStoreToLabel = mStoreTf.FindChild("To").GetComponent<UILabel>();
        
        mEnergyPosCom = mEnergyTf.GetComponent<PositionControl>();
        mStorePosCom = mStoreTf.GetComponent<PositionControl>();
        
        mGuangShuGo = centerTweenTf.FindChild("Effect/guangshu").gameObject;
        mGuangXiaoCom = centerTweenTf.FindChild("Effect/guangxiao").GetComponent<ParticlesAnimationControl>();
        mShouGuangCom = centerTweenTf.FindChild("Effect/shou_guang").GetComponent<ParticlesAnimationControl>();
        mCollider = go_pane.transform.FindChild("Bg").GetComponent<BoxCollider>();

        LevUpAniCom = centerTweenTf.FindChild("LevUp").GetComponent<ScaleControl>();

		UIEventListener.Get(go_pane.transform.FindChild("Bg").gameObject).onClick = delegate(GameObject go)
		{
		};
    }
    ///初始化界面
    public void InitUIInfo()
    {
        mUpLvToLabel.text = string.Format(Localization.instance.Get("_LevNum"), PlayerController.Instance.UserLevel);
        
        // The energy limit is the level plus 24, taken from the level before the level-up. For
        // example, previous level 10 shows 34 and new level 11 shows 35.
        mEnergyFromLabel.text = string.Format(Localization.instance.Get("_EnergyLimitNum"), UIInfo.Instance().preUserLev-1+25);
        mEnergyToLabel.text = (PlayerController.Instance.UserLevel - 1 + 25).ToString();
        
        mc_user_level_defined_data data;
        int StoreFrom = 0;
        int StoreTo = 0;
        // If either lookup fails, its capacity stays 0 and its label keeps its previous text.
        if (DBManager.Instance().FindUsrLevDefineData(UIInfo.Instance().preUserLev, out data))
        {
            StoreFrom = data.card_capacity;
            mStoreFromLabel.text = string.Format(Localization.instance.Get("_CardStoreLimit"), data.card_capacity);
        }
        if (DBManager.Instance().FindUsrLevDefineData(PlayerController.Instance.UserLevel, out data))
        {
            StoreTo = data.card_capacity;
            mStoreToLabel.text = data.card_capacity.ToString();
        }
        // The storage row is shown only when capacity grew. An equal capacity, or a failed lookup
        // of the new level, shrinks the row to closeToZero.
        if (StoreTo > StoreFrom)
        {
            mStoreTf.localScale = Vector3.one;
        }
        else
        {
            mStoreTf.localScale = UIInfo.closeToZero;
        }
        
        SoundManager.Instance().PlaySound("UserLevelup");
    }
    //设置界面消失的回调
    public void SetCallback(UIEventListener.VoidDelegate returnFunc)
    {
		// Wraps returnFunc so the hide animation plays before the caller is notified. The
		// coroutine is started through UICoroutineManager.
		screenClickCallback = delegate(GameObject go) {
			UICoroutineManager.Instance().StartCoroutine(HideAni(returnFunc, go));
        };
    }
    public override void Show()
    {
        // Both rows start at x = -900 and the level label starts fully transparent, so ShowAni can
        // bring them in.
        Vector3 v3 = new Vector3(-900, 0, 0);
        mStoreTf.localPosition = v3;
        mEnergyTf.localPosition = v3;
        mUpLvToLabel.alpha = 0;
        UICoroutineManager.Instance().StartCoroutine(ShowAni());
        base.Show();
    }
    //出现动画
    IEnumerator ShowAni()
    {
        // The timeline is 1.5 s, then effect, 0.5 s, then slide-in, 0.5 s plus 3 s. The pane
        // therefore closes itself 5.5 s after Show.
        yield return new WaitForSeconds(1.5f);
        mGuangXiaoCom.Play();
        yield return new WaitForSeconds(0.5f);
        mEnergyPosCom.Play();
        mStorePosCom.Play();
        yield return new WaitForSeconds(0.5f);
        yield return new WaitForSeconds(3f);
        // The automatic close passes the Bg collider's object, which is the same object a click on
        // the background would give.
        screenClickCallback(mCollider.gameObject);
    }
    //消失动画
    IEnumerator HideAni(UIEventListener.VoidDelegate returnFunc, GameObject go)
    {
        NGUITools.SetActive(mGuangShuGo, false);
        LevUpAniCom.Play();
        mShouGuangCom.Play();
        yield return new WaitForSeconds(0.5f);
        // The from and to values are overwritten so the same PositionControls now move the rows
        // from their resting place out to x = 900.
        mEnergyPosCom.from = Vector3.zero;
        mEnergyPosCom.to = new Vector3(900,0,0);
        mEnergyPosCom.Play();
        mStorePosCom.from = Vector3.zero;
        mStorePosCom.to = new Vector3(900, 0, 0);
        mStorePosCom.Play();
        yield return new WaitForSeconds(1f);
        // returnFunc runs before HideAndClean, while the pane still exists.
        returnFunc(go);
        HideAndClean();
    }
}
