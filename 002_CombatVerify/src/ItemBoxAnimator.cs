/*
 * Plays the opening of a dropped-item box and shows each item in turn. CreateAndShowItemBox spawns
 * the prefab and hands it the items. Start scales the open animation to battle speed, and Update
 * launches the first flight once that time has passed. DeActiveEffect shows the current item
 * through DropPlayManager. Its callback, GetReward, either flies the next item or, after the last
 * one, destroys the box and notifies CombatState.
 */
using UnityEngine;
using System.Collections;
using Prime31.GoKitLite;
using System.Collections.Generic;

public class ItemBoxAnimator : MonoBehaviour
{
    public GameObject FlyEffectGo;
    public float ZPos = 50.0f;
    public float HeightOffset = 12.5f;
    public float FlyUpTime = 0.3f;
    public float FlyCenterTime = 0.4f;

    private float mBoxAnimDelay;
    private bool mBoxAnimEnd = false;
    private bool mFlyAnimEnd = false;

    private List<DropItem> mItemList = new List<DropItem>();
    /// <summary>
    /// Starts at -1 so the first PlayDropAnim moves it to 0. It then advances by one per flight, so
    /// items are shown in array order.
    /// </summary>
    private int mCurIndex = -1;

    public static void CreateAndShowItemBox(Vector3 pos, DropItem[] items)
    {
        Object prefab = Resources.Load("Misc/Prefab_ItemDropBox");
        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.position = pos;

        ItemBoxAnimator ibAnim = go.GetComponent<ItemBoxAnimator>();
        ibAnim.mItemList.AddRange(items);
    }

    void PlayDropAnim()
    {
        // mFlyAnimEnd is cleared for the length of a flight, so a call while a flight is running
        // does nothing.
        if (mFlyAnimEnd)
        {
            FlyEffectGo.transform.localPosition = Vector3.zero;
            ParticleSystem[] parSys = FlyEffectGo.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ps in parSys)
            {
                ps.Play();
            }
            Camera cam = Camera.main;
            Vector3 endPos = FlyEffectGo.transform.position + new Vector3(0, HeightOffset, 0);
            // The tween first rises by HeightOffset, then heads to the screen centre projected
            // ZPos units in front of the main camera.
            Vector3 targetPos = cam.ScreenToWorldPoint(new Vector3(cam.pixelWidth / 2, cam.pixelHeight / 2, ZPos));

            GoKitLite.instance.positionTo(FlyEffectGo.transform, FlyUpTime, endPos, 0.0f, GoKitLiteEasing.Linear.EaseNone, false)
                               .next(FlyCenterTime, targetPos);

            mFlyAnimEnd = false;
            mCurIndex++;
            StartCoroutine(DeActiveEffect(FlyUpTime + FlyCenterTime + 0.5f));
        }
    }

	// Use this for initialization
	void Start ()
    {
        animation["open"].speed = BattleController.Instance.BatSpeed;
        // The delay is the open clip's length at battle speed. A 1.5 s clip at speed 2 waits 0.75
        // s, and the sound plays at two thirds of that, 0.5 s.
        mBoxAnimDelay += animation["open"].length / BattleController.Instance.BatSpeed;

        //effect
        ParticleSystem[] parSys = FlyEffectGo.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in parSys)
        {
            ps.Stop();
        }
        mFlyAnimEnd = true;
        SoundManager.Instance().PlaySound("BoxOpen", mBoxAnimDelay / 3f * 2, true);
    }

    // Update is called once per frame
    void Update()
    {
        if (!mBoxAnimEnd && mBoxAnimDelay <= 0)
        {
            PlayDropAnim();
            mBoxAnimEnd = true;
        }
        mBoxAnimDelay -= Time.deltaTime;
    }

    IEnumerator DeActiveEffect(float delay)
    {
        yield return new WaitForSeconds(delay);
        ParticleSystem[] parSys = FlyEffectGo.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in parSys)
        {
            ps.Stop();
        }
        mFlyAnimEnd = true;

        ShowDropItem(mItemList[mCurIndex]);
    }

    void ShowDropItem(DropItem item)
    {
        DropPlayManager.Instance().ReceiveReward(item, null, 0.0f, GetReward);
    }

    void GetReward(GameObject go)
    {
        if (mCurIndex == mItemList.Count - 1)
        {
            Destroy(gameObject, 0.5f);
            mCurIndex++;
            // The box is destroyed after 0.5 s, which would stop its own coroutines, so the final
            // wait runs on UICoroutineManager. Pushing the index past the end makes any later
            // GetReward call do nothing.
            UICoroutineManager.Instance().StartCoroutine(CoGetLastReward());
        }
        else if (mCurIndex < mItemList.Count)
        {
            PlayDropAnim();
        }
    }

    IEnumerator CoGetLastReward()
    {
        yield return new WaitForSeconds(0.5f);
        CombatState.Instance.OnItemDropAnimEnd();
    }
}
