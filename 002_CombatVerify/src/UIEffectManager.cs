/*
 * Plays three short card effects on the 2D UI. Each coroutine instantiates a prefab that is loaded
 * lazily and cached, and parents the copy under UIInfo's tempNode. It places the copy at the
 * on-screen spot of a given Transform, shows it, waits a fixed time and then destroys it. The
 * class is a plain singleton rather than a MonoBehaviour, so callers must drive the returned
 * IEnumerators themselves, for example with StartCoroutine. Clear drops the cached prefabs, so the
 * next property read loads them again from Resources.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIEffectManager
{
	private static UIEffectManager sInstance;
	
	private UIEffectManager() {}
	public static UIEffectManager Instance
	{
		get
		{
			if (sInstance == null) {
				sInstance = new UIEffectManager();
			}
			return sInstance;
		}
	}
	
	/// <summary>
	/// Nulling the three cached references before UnloadUnusedAssets removes this class's hold on
	/// the prefabs. Effect instances that are still alive are not touched.
	/// </summary>
	public void Clear() 
	{
		mDispearPrefab = null;
		mFlyPrefab = null;
		mBaokaiPrefab = null;
		Resources.UnloadUnusedAssets();
	}
	
	// 消散
	private UnityEngine.Object mDispearPrefab;
	private UnityEngine.Object DispearPrefab 
	{
		get {
			if (mDispearPrefab == null) {
				mDispearPrefab = Resources.Load("GUI2.0/Effect/compose/jm_jg");
			}
			return mDispearPrefab;
		}
	}
	
	public IEnumerator CardDispear(Transform PlayPos, Vector3 offSet)
	{
		// The copy stays inactive until it has been reparented and positioned, and is switched on
		// only at its final spot.
		GameObject dispear = MonoBehaviour.Instantiate(DispearPrefab) as GameObject;
		NGUITools.SetActive(dispear, false);
		dispear.transform.parent = UIInfo.Instance().tempNode.transform;
		dispear.transform.localPosition = Vector3.zero;

		// The target's local position goes through its parent to world space, then into tempNode's
		// local space, so PlayPos must have a parent. offSet is added in tempNode local units.
		Vector3 pos = PlayPos.parent.TransformPoint(PlayPos.localPosition);
		dispear.transform.localPosition = dispear.transform.parent.InverseTransformPoint(pos) + offSet;
		NGUITools.SetActive(dispear, true);
		yield return new WaitForSeconds(1.0f);
		UnityEngine.Object.Destroy(dispear);
		
	}
	
	// 飞行
	private UnityEngine.Object mFlyPrefab;
	private UnityEngine.Object FlyPrefab 
	{
		get {
			if (mFlyPrefab == null) {
				mFlyPrefab = Resources.Load("GUI2.0/Effect/compose/fei");
			}
			return mFlyPrefab;
		}
	}
	/// <summary>
	/// Sets the prefab's PositionControl to run from the start point plus fromOffset to the end
	/// point, both in tempNode local space. The prefab must carry that component. The object is
	/// destroyed 0.5 seconds after Play is called.
	/// </summary>
	public IEnumerator CardFly(Transform from, Transform to, Vector3 fromOffset)
	{
		GameObject fei = MonoBehaviour.Instantiate(FlyPrefab) as GameObject;
		NGUITools.SetActive(fei, false);
		fei.transform.parent = UIInfo.Instance().tempNode.transform;
		fei.transform.localPosition = Vector3.zero;
		PositionControl posCtrl = fei.GetComponent<PositionControl>();
		
		Vector3 fromPos = from.parent.TransformPoint(from.localPosition);
		posCtrl.from = fei.transform.parent.InverseTransformPoint(fromPos) + fromOffset;
		
		Vector3 toPos = to.parent.TransformPoint(to.localPosition);
		posCtrl.to = fei.transform.parent.InverseTransformPoint(toPos);
		NGUITools.SetActive(fei, true);
		posCtrl.Play();
		yield return new WaitForSeconds(0.5f);
		UnityEngine.Object.Destroy(fei);
		
	}
	
	// 爆开
	private UnityEngine.Object mBaokaiPrefab;
	private UnityEngine.Object BaokaiPrefab 
	{
		get {
			if (mBaokaiPrefab == null) {
				mBaokaiPrefab = Resources.Load("GUI2.0/Effect/compose/baokai");
			}
			return mBaokaiPrefab;
		}
	}
	
	public IEnumerator BaoKai(Transform playPos)
	{
		GameObject baokai = MonoBehaviour.Instantiate(BaokaiPrefab) as GameObject;
		NGUITools.SetActive(baokai, false);
		baokai.transform.parent = UIInfo.Instance().tempNode.transform;
		baokai.transform.localPosition = Vector3.zero;
		
		Vector3 pos = playPos.parent.TransformPoint(playPos.localPosition);
		baokai.transform.localPosition = baokai.transform.parent.InverseTransformPoint(pos);
		NGUITools.SetActive(baokai, true);
		yield return new WaitForSeconds(1.0f);
		UnityEngine.Object.Destroy(baokai);
	}
}
